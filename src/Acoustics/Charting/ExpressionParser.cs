/*
 * Turns a list of key symbols into a tree of sums (Addend), signed products (Monomial) and factors
 * (Factor) by recursive descent. Parse resets the shared index and calls ParseSum. ParseSum splits
 * the input into products of units, ParseUnit adds negation, postfix and infix operators around a
 * value, and ParseValue reads numbers, brackets, constants and prefix or trigonometric functions.
 * Each step advances the one index field, so every method reads from where the previous one
 * stopped, and the static helpers only build nodes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using App.Text;
using Experiments;

namespace Acoustics.Charting
{
    /**
     * Parses the symbols the calculator's keys enter, one a key, into a sum of products
     * */
    internal class ExpressionParser {
        /// <summary>
        /// Symbol-to-function tables. Prefixes are consumed in ParseValue, postfixes and infixes in
        /// ParseUnit. If two StringTable entries in one table were equal, the collection
        /// initializer would throw when the type initializes.
        /// </summary>
        private static readonly Dictionary<string, Scientific.FunctionType> prefixes = new Dictionary<string, Scientific.FunctionType>() {
            { StringTable.GetString887(), Scientific.FunctionType.SquareRoot },
            { StringTable.GetString901(), Scientific.FunctionType.CubeRoot },
            { StringTable.GetString891(), Scientific.FunctionType.Ln },
            { StringTable.GetString894(), Scientific.FunctionType.Log },
            { StringTable.GetExpSymbol(), Scientific.FunctionType.Exp },
            { StringTable.GetTenPowerSymbol(), Scientific.FunctionType.TenPower } };
        private static readonly Dictionary<string, Scientific.FunctionType> postfixes = new Dictionary<string, Scientific.FunctionType>() {
            { StringTable.GetSquareSymbol(), Scientific.FunctionType.Square },
            { StringTable.GetReciprocalSymbol(), Scientific.FunctionType.Reciprocal },
            { StringTable.GetFactorialSymbol(), Scientific.FunctionType.Factorial } };
        private static readonly Dictionary<string, Scientific.FunctionType> infixes = new Dictionary<string, Scientific.FunctionType>() {
            { StringTable.GetPowerSymbol(), Scientific.FunctionType.Power },
            { StringTable.GetRootSymbol(), Scientific.FunctionType.Root },
            { StringTable.GetCombinationSymbol(), Scientific.FunctionType.Combination } };
        private static readonly Dictionary<string, Scientific.TrigType> trigs = new Dictionary<string, Scientific.TrigType>() {
            { StringTable.GetString882(), Scientific.TrigType.Sin },
            { StringTable.GetString883(), Scientific.TrigType.Cos },
            { StringTable.GetString884(), Scientific.TrigType.Tan },
            { StringTable.GetString898(), Scientific.TrigType.ASin },
            { StringTable.GetString899(), Scientific.TrigType.ACos },
            { StringTable.GetString900(), Scientific.TrigType.ATan } };

        /// <summary>
        /// Position of the next unread symbol, shared and advanced by all parse methods.
        /// </summary>
        private IList<string> symbols;
        /// <summary>
        /// When true, Trig scales angles into radians and inverse results back into degrees.
        /// </summary>
        private bool degrees;
        private int index;

        /**
         * Sets the symbols and whether angles are read (and inverse functions give them) in degrees
         * */
        public ExpressionParser(IList<string> symbols, bool degrees) {
            this.symbols = symbols;
            this.degrees = degrees;
        }

        /**
         * Returns the parsed expression; a FormatException if the symbols are malformed
         * */
        public Addend Parse() {
            // Resetting the index lets the same parser be parsed again.
            index = 0;
            Addend sum = ParseSum();
            // Symbols left after a full sum mean nothing could continue it, such as a closing
            // bracket with no opening one.
            if (index < symbols.Count) {
                throw new FormatException();
            }
            return sum;
        }

        private string Next {
            // Past the end this yields the GetString0 sentinel, so lookups and comparisons need no
            // bounds check.
            get { return index < symbols.Count ? symbols[index] : StringTable.GetString0(); }
        }

        /// <summary>
        /// Consumes the symbol only on a match and otherwise leaves the index unchanged, so callers
        /// can probe alternatives in turn.
        /// </summary>
        private bool Take(string symbol) {
            if (!Next.Equals(symbol)) {
                return false;
            }
            index++;
            return true;
        }

        /**
         * Products joined by + and −; a product is a unit, then units after ×, ÷ or none (2π)
         * */
        private Addend ParseSum() {
            Addend sum = new Addend();
            do {
                Monomial term = new Monomial();
                // A leading GetString56 makes the whole product negative, and a GetString92 is
                // skipped. These are taken here before ParseUnit can read GetString56 as a
                // negation.
                term.Sign = Take(StringTable.GetString56()) ? Scientific.Operator.Minus : Scientific.Operator.Plus;
                Take(StringTable.GetString92());
                term.Factors.Add(ParseUnit());
                while (true) {
                    // Implicit multiplication: any symbol that could begin a unit joins this
                    // product, so 3 followed by a bracket gives 3×(…).
                    if (Take(StringTable.GetString890()) || StartsUnit(Next)) {
                        term.Factors.Add(ParseUnit());
                    } else if (Take(StringTable.GetString885())) {
                        Factor divisor = ParseUnit();
                        // Division is marked on the factor itself, so a÷b÷c is stored as the
                        // factors a, b and c, with the last two dividing.
                        divisor.Operator = Scientific.Operator.Divide;
                        term.Factors.Add(divisor);
                    } else {
                        break;
                    }
                }
                sum.Products.Add(term);
            } while (Next.Equals(StringTable.GetString56()) || Next.Equals(StringTable.GetString92()));
            return sum;
        }

        /**
         * A value with a sign before it, x², 1/x, x! or % after it, then xʸ, ʸ√x or nCr with the next unit
         * */
        private Factor ParseUnit() {
            if (Take(StringTable.GetString56())) {
                // The negated operand is a full unit including its infix, so a negated 2 raised to
                // 2 becomes −(2 raised to 2) = −4.
                return Make(Scientific.TermItemType.Expression, Product(Scientific.Operator.Minus, ParseUnit()));
            }

            Factor unit = ParseValue();
            while (true) {
                if (postfixes.ContainsKey(Next)) {
                    unit = Function(postfixes[symbols[index++]], unit);
                } else if (Take(StringTable.GetString180())) {
                    // The percent suffix becomes unit×100 with the 100 dividing, so 50 then the
                    // suffix gives 0.5. Postfixes may repeat, each wrapping the last.
                    Factor hundred = Number(100);
                    hundred.Operator = Scientific.Operator.Divide;
                    unit = Make(Scientific.TermItemType.Expression, Product(Scientific.Operator.Plus, unit, hundred));
                } else {
                    break;
                }
            }

            if (infixes.ContainsKey(Next)) {
                // The right operand is parsed by recursion, so chained infixes group to the right:
                // a^b^c is a^(b^c).
                return Function(infixes[symbols[index++]], unit, ParseUnit());
            }
            return unit;
        }

        /**
         * A number (its digits joined), a bracket, π, e or a function of the next unit
         * */
        private Factor ParseValue() {
            string symbol = Next;
            index++;
            if (IsNumber(symbol)) {
                // Only single-character symbols are joined, so keyed digits 1, 2, 5 become 125. A
                // longer symbol such as 3.5 stands alone, and a following 2 multiplies it instead.
                bool typed = symbol.Length == 1;
                while (typed && Next.Length == 1 && IsNumber(Next)) {
                    symbol += symbols[index++];
                }
                return Number(double.Parse(symbol, NumberStyles.Float, CultureInfo.InvariantCulture));
            }
            if (symbol.Equals(StringTable.GetString181())) {
                Addend inner = ParseSum();
                if (!Take(StringTable.GetString81())) {
                    throw new FormatException();
                }
                return Make(Scientific.TermItemType.Expression, inner);
            }
            if (symbol.Equals(StringTable.GetString892())) {
                return Make(Scientific.TermItemType.Constant, new ConstantNode(Scientific.ConstantType.PI));
            }
            if (symbol.Equals(StringTable.GetString905())) {
                return Make(Scientific.TermItemType.Constant, new ConstantNode(Scientific.ConstantType.Euler));
            }
            if (prefixes.ContainsKey(symbol)) {
                // The operand is a whole unit with its postfixes, so a root of 9 followed by the
                // square postfix is the root of 81, giving 9.
                return Function(prefixes[symbol], ParseUnit());
            }
            if (trigs.ContainsKey(symbol)) {
                return Trig(trigs[symbol], ParseUnit());
            }
            throw new FormatException();
        }

        /**
         * The trigonometric function; in degrees its angle is turned into radians, an inverse's into degrees
         * */
        private Factor Trig(Scientific.TrigType type, Factor angle) {
            bool inverse = type == Scientific.TrigType.ASin || type == Scientific.TrigType.ACos || type == Scientific.TrigType.ATan;
            TrigFunction trig = new TrigFunction(type);
            // In degrees, 90 becomes 90×π/180 = π/2 before the function is applied.
            trig.Terms.Add(degrees && !inverse ? Product(Scientific.Operator.Plus, angle, Number(Math.PI / 180)) : Product(Scientific.Operator.Plus, angle));
            Factor value = Make(Scientific.TermItemType.Function, trig);
            // In degrees, an inverse result is scaled by 180/π, so asin(1) = π/2 becomes 90.
            return degrees && inverse ? Make(Scientific.TermItemType.Expression, Product(Scientific.Operator.Plus, value, Number(180 / Math.PI))) : value;
        }

        /// <summary>
        /// Each operand becomes its own one-product sum, in order, so an infix gets left then
        /// right.
        /// </summary>
        private static Factor Function(Scientific.FunctionType type, params Factor[] operands) {
            ScientificFunction function = new ScientificFunction(type);
            foreach (Factor operand in operands) {
                function.Terms.Add(Product(Scientific.Operator.Plus, operand));
            }
            return Make(Scientific.TermItemType.Function, function);
        }

        /// <summary>
        /// Wraps the factors, in order, as the single product of a new sum with the given sign.
        /// </summary>
        private static Addend Product(Scientific.Operator sign, params Factor[] factors) {
            Monomial term = new Monomial();
            term.Sign = sign;
            term.Factors.AddRange(factors);
            Addend sum = new Addend();
            sum.Products.Add(term);
            return sum;
        }

        private static Factor Make(Scientific.TermItemType kind, object value) {
            Factor factor = new Factor();
            factor.Kind = kind;
            factor.Value = value;
            return factor;
        }

        private static Factor Number(double value) {
            return Make(Scientific.TermItemType.Number, value);
        }

        private static bool IsNumber(string symbol) {
            double value;
            // Float style with the invariant culture accepts forms such as 3.5 and 1e3 whatever
            // the user's locale. GetString51 is also counted as a number.
            return symbol.Equals(StringTable.GetString51())
                || double.TryParse(symbol, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// These tests match the symbols ParseValue accepts without throwing, apart from the
        /// sentinel. A new kind of value added there must be added here, or implicit multiplication
        /// will not see it.
        /// </summary>
        private static bool StartsUnit(string symbol) {
            return IsNumber(symbol) || symbol.Equals(StringTable.GetString181()) || symbol.Equals(StringTable.GetString892())
                || symbol.Equals(StringTable.GetString905()) || prefixes.ContainsKey(symbol) || trigs.ContainsKey(symbol);
        }
    }
}
