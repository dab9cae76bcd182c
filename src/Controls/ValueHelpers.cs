/*
 * Static helpers for building small text expressions, parsing signs, tokens and comparison
 * operators, and doing integer and rounding arithmetic. The tokens and operators are read once
 * from StringTable into public static fields. The methods compare against or concatenate those
 * fields. The numeric helpers chain together: LeastCommonMultiple calls GreatestCommonDivisor,
 * which intersects GetDivisors lists. CreateSequence rounds each point through RoundToDigits,
 * which relies on CountIntegerDigits.
 */
using App.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Controls
{
    public static class ValueHelpers
    {
        public static int DefaultPrecision = 10;
        public static int DefaultScale = 5;
        /// <summary>
        /// Static initializers run in textual order, so DefaultPrecision is already 10 here and
        /// Epsilon is 1e-10. Reassigning DefaultPrecision later does not recompute it.
        /// </summary>
        public static double Epsilon = Math.Pow(10, -DefaultPrecision);
        public static double TinyEpsilon = Math.Pow(10, -12);
        public static string CloseToken = StringTable.GetString81();
        public static string SeparatorToken = StringTable.GetString82();
        public static string OpenToken = StringTable.GetString83();
        public static string LeftMarker = StringTable.GetString84();
        public static string RightMarker = StringTable.GetString85();
        public static string MiddleMarker = StringTable.GetString86();
        public static string StartMarker = StringTable.GetString87();
        public static string EndMarker = StringTable.GetString88();
        public static string OpenTag = StringTable.GetString89();
        public static string CloseTag = StringTable.GetString90();
        public static string EmptyMarker = StringTable.GetString91();
        public static string PlusSign = StringTable.GetString92();
        public static string MinusSign = StringTable.GetString56();
        public static string AlternateSign = StringTable.GetString30();
        public static string NeutralSign = StringTable.GetString93();
        /// <summary>
        /// These arrays copy the sign strings at initialization, so later reassigning PlusSign or
        /// MinusSign leaves them unchanged.
        /// </summary>
        public static string[] BinarySigns = { PlusSign, MinusSign };
        public static string[] AlternateSigns = { NeutralSign, AlternateSign };
        public static string[] AllSigns = { PlusSign, MinusSign, NeutralSign, AlternateSign };
        public static string PrefixToken = StringTable.GetString94();
        public static string SuffixToken = StringTable.GetString95();
        public static string OpenParen = StringTable.GetString96();
        public static string CloseParen = StringTable.GetString97();
        public static string Ellipsis = StringTable.GetString98();
        /// <summary>
        /// GetEqualityTypes relies on this index order: 0 equal, 1 greater, 2 greater-or-equal, 3
        /// less, 4 less-or-equal. It matches the single operator fields below. RelationalOperators
        /// is the same list without the first entry.
        /// </summary>
        public static string[] ComparisonOperators = { StringTable.GetString80(), StringTable.GetString99(), StringTable.GetString100(), StringTable.GetString101(), StringTable.GetString102() };
        public static string[] RelationalOperators = { StringTable.GetString99(), StringTable.GetString100(), StringTable.GetString101(), StringTable.GetString102() };
        public static string EqualOperator = StringTable.GetString80();
        public static string GreaterOperator = StringTable.GetString99();
        public static string LessOperator = StringTable.GetString101();
        public static string GreaterOrEqualOperator = StringTable.GetString100();
        public static string LessOrEqualOperator = StringTable.GetString102();

        public enum EqualityType { EQUAL, GREATER, GREATER_OR_EQUAL, LESS, LESS_OR_EQUAL, NONE }
        /// <summary>
        /// Each call returns a new dictionary. If two operator strings were equal, the later
        /// indexer assignment would overwrite the earlier one.
        /// </summary>
        public static Dictionary<string, EqualityType> GetEqualityTypes() { return new Dictionary<string, EqualityType>() { [ComparisonOperators[0]] = EqualityType.EQUAL, [ComparisonOperators[1]] = EqualityType.GREATER, [ComparisonOperators[2]] = EqualityType.GREATER_OR_EQUAL, [ComparisonOperators[3]] = EqualityType.LESS, [ComparisonOperators[4]] = EqualityType.LESS_OR_EQUAL }; }
        public static string ReplaceToken(string str) { return str.Replace(StringTable.GetString45(), StringTable.GetString0()); }
        /// <summary>
        /// Entries are trimmed and optionally passed through ReplaceToken. Any entry equal to
        /// StringTable.GetString0() is dropped, and the order is kept. A null entry throws on Trim.
        /// </summary>
        public static string[] CleanEntries(string[] strs, bool replaceTokens = true)
        {
            int n = strs.Length; List<string> X1 = new List<string>();
            for (int i = 0; i < n; i++) { var str = strs[i].Trim(); if (replaceTokens) { str = ReplaceToken(str); } if (!str.Equals(StringTable.GetString0())) { X1.Add(str); } }
            return X1.ToArray();
        }

        public enum Sign { PLUS, MINUS, ZERO }

        /// <summary>
        /// Only a leading digit triggers the prefix, so the first number gets an explicit PlusSign
        /// while already-signed input passes through.
        /// </summary>
        public static string PrefixIfDigit(string str)
        {
            if (str.Length == 0) { return str; }
            if (char.IsDigit(str[0])) { return PlusSign + str; }
            return str;
        }

        /// <summary>
        /// Collects every successive match value in order from left to right.
        /// </summary>
        public static List<string> MatchAll(string str, string pattern)
        {
            List<string> X1 = new List<string>(); Regex regex = new Regex(pattern);
            for (Match match = regex.Match(str); match.Success; match = match.NextMatch()) { X1.Add(match.Value); }
            return X1;
        }

        /// <summary>
        /// The three regexes advance in lockstep, and the loop stops when numbers run out, so the
        /// i-th number is paired with the i-th unit and the i-th operator. For example,
        /// "-3_(m)*4_(s)" gives numbers [3, 4], units [m, s] and operators [-, *]. If units or
        /// operators run out first, the failed Match supplies an empty Value.
        /// </summary>
        public static Dictionary<string, List<string>> ExtractTokens(string str, string numberPattern = "\\d+(?=_\\(\\w+\\))", string unitPattern = "(?<=_\\()\\w+(?=\\))", string operatorPattern = "[+\\-*/]")
        {
            str = PrefixIfDigit(str);
            List<string> numbers = new List<string>(); List<string> units = new List<string>(); List<string> operators = new List<string>();
            Regex numberRegex = new Regex(numberPattern); Regex unitRegex = new Regex(unitPattern); Regex operatorRegex = new Regex(operatorPattern);
            Match numberMatch = numberRegex.Match(str); Match unitMatch = unitRegex.Match(str); Match operatorMatch = operatorRegex.Match(str);
            while (numberMatch.Success)
            {
                numbers.Add(numberMatch.Value); units.Add(unitMatch.Value); operators.Add(operatorMatch.Value);
                numberMatch = numberMatch.NextMatch(); unitMatch = unitMatch.NextMatch(); operatorMatch = operatorMatch.NextMatch();
            }
            return new Dictionary<string, List<string>>() { [StringTable.GetString65()] = numbers, [StringTable.GetString66()] = units, [StringTable.GetString67()] = operators };
        }

        /// <summary>
        /// Any other string, including null, maps to ZERO.
        /// </summary>
        public static Sign ParseSign(string str)
        {
            if (PlusSign.Equals(str)) { return Sign.PLUS; }
            if (MinusSign.Equals(str)) { return Sign.MINUS; }
            return Sign.ZERO;
        }

        /// <summary>
        /// When b is null it defaults to StringTable.GetString68(). A null a throws on ToString.
        /// </summary>
        public static string JoinWithSeparator(this object a, object b = null)
        {
            if (b == null) { b = StringTable.GetString68(); }
            return a.ToString() + OpenToken + b.ToString() + CloseToken;
        }

        public static string JoinWithDelimiter(this object a, object b) { return a.ToString() + SeparatorToken + b.ToString() + CloseToken; }

        /// <summary>
        /// The null-conditional lets a null b add nothing to the concatenation.
        /// </summary>
        public static string ConcatWith(this object a, object b) { return a.ToString() + StringTable.GetString69() + b?.ToString(); }

        /// <summary>
        /// The operator is flanked by the same token that ReplaceToken substitutes.
        /// </summary>
        public static string JoinWithOperator(this object a, object b, string op = "+") { return a.ToString() + StringTable.GetString45() + op + StringTable.GetString45() + b?.ToString(); }

        public static string Quote(this object a) { return StringTable.GetString70() + a.ToString() + StringTable.GetString70(); }

        public static string AppendSuffix(this object a) { return a.ToString() + StringTable.GetString71(); }

        public static string Enclose(this object a) { return StringTable.GetString72() + a.ToString() + StringTable.GetString73(); }

        public static string WrapWithMarkers(this object a) { return StringTable.GetString74() + a.ToString() + StringTable.GetString75(); }

        public static string WrapWithTags(this object a) { return StringTable.GetString76() + a.ToString() + StringTable.GetString77(); }

        public static string WrapWithBrackets(this object a) { return StringTable.GetString78() + a.ToString() + StringTable.GetString79(); }

        /// <summary>
        /// Each term is preceded by the EqualOperator string, and every piece gets AppendSuffix.
        /// The whole string is then wrapped by Enclose and then by WrapWithMarkers.
        /// </summary>
        public static string ConcatTerms(this object a, params object[] terms)
        {
            string str = AppendSuffix(a);
            foreach (object term in terms) { str = str + AppendSuffix(StringTable.GetString80()) + AppendSuffix(term); }
            return WrapWithMarkers(Enclose(str));
        }

        /// <summary>
        /// Only the first occurrence is replaced, and the string IndexOf overload used here is
        /// culture-sensitive. For example, "a-b-c" with "-" replaced by "+" finds index 1, so head
        /// is "a", tail is "b-c", and the result is "a+b-c". An empty or absent oldValue returns
        /// str unchanged.
        /// </summary>
        public static string ReplaceFirst(this string str, string oldValue, string newValue)
        {
            int n = oldValue.Length;
            if (n == 0) { return str; }
            int index = str.IndexOf(oldValue);
            if (index < 0) { return str; }
            string head = StringTable.GetString0(); string tail = StringTable.GetString0();
            if (index > 0) { head = str.Substring(0, index); }
            int end = index + n;
            if (end < str.Length) { tail = str.Substring(end); }
            return head + newValue + tail;
        }

        /// <summary>
        /// A negative value reverses the direction of the inequality, as when both sides are
        /// multiplied by a negative number. For example, with value -2, GreaterOperator becomes
        /// LessOperator. A value of zero or more, or EqualOperator, leaves the condition as is.
        /// LessOrEqualOperator reaches the final return.
        /// </summary>
        public static string NormalizeOperator(string condition, double value = -1)
        {
            if (value >= 0) { return condition; }
            if (condition == EqualOperator) { return condition; }
            if (condition == GreaterOperator) { return LessOperator; }
            if (condition == LessOperator) { return GreaterOperator; }
            if (condition == GreaterOrEqualOperator) { return LessOrEqualOperator; }
            return GreaterOrEqualOperator;
        }

        /// <summary>
        /// Widens each value to double and delegates to the double overload.
        /// </summary>
        public static int GreatestCommonDivisor(this List<int> values)
        {
            List<double> X1 = new List<double>();
            values.ForEach(v => X1.Add(v));
            return GreatestCommonDivisor(X1);
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest even integer. A zero value, or any value that is
        /// not a whole number, returns 1 at once. Otherwise the divisor sets are intersected and
        /// the largest common divisor is returned. For example, {12, 18} gives {1, 12, 2, 6, 3, 4}
        /// and {1, 18, 2, 9, 3, 6}, which intersect to {1, 2, 6, 3}, so the result is 6. An empty
        /// list makes Max throw.
        /// </summary>
        public static int GreatestCommonDivisor(this List<double> values)
        {
            List<int> divisors = new List<int>();
            foreach (double value in values)
            {
                int n = Convert.ToInt32(value);
                if (n == 0) { return 1; }
                if (n != value) { return 1; }
                List<int> current = GetDivisors(n);
                if (divisors.Count == 0) { divisors = current; } else { divisors = divisors.Intersect(current).ToList(); }
            }
            return divisors.Max();
        }

        /// <summary>
        /// Widens each value to double and delegates to the double overload.
        /// </summary>
        public static int LeastCommonMultiple(this List<int> values)
        {
            List<double> X1 = new List<double>();
            values.ForEach(v => X1.Add(v));
            return LeastCommonMultiple(X1);
        }

        /// <summary>
        /// Folds from 1 using lcm = n * result / gcd(n, result). For {4, 6}: 4 * 1 / 1 = 4, then 6
        /// * 4 / 2 = 12. An empty list returns 1, and a zero value drives the result to 0.
        /// </summary>
        public static int LeastCommonMultiple(this List<double> values)
        {
            int result = 1;
            foreach (double value in values) { int n = Convert.ToInt32(value); result = n * result / GreatestCommonDivisor(new List<int> { n, result }); }
            return result;
        }

        /// <summary>
        /// Returns the divisors of |n| unordered, always starting with 1 and |n|. For n of 3 or
        /// less only those two are returned, so 1 gives [1, 1].
        /// </summary>
        public static List<int> GetDivisors(this int n)
        {
            n = Math.Abs(n);
            List<int> X1 = new List<int>();
            X1.Add(1); X1.Add(n);
            if (n <= 3) { return X1; }
            // limit tracks the cofactor n / i, so the loop stops once i meets it, near the square
            // root. Each divisor i is added together with its partner n / i. For 12 this yields
            // [1, 12, 2, 6, 3, 4].
            int end = n / 2 + 1; int limit = end;
            for (int i = 2; i < end; i++)
            {
                if (i >= limit) { break; }
                limit = n / i;
                if (n % i == 0)
                {
                    if (!X1.Contains(i)) { X1.Add(i); }
                    // Skipping the case i == limit avoids adding a square root twice. For 16 this
                    // gives [1, 16, 2, 8, 4].
                    if (i != limit) { X1.Add(n / i); }
                }
            }
            return X1;
        }

        /// <summary>
        /// With keepValues the result is the originals followed by their negatives, so [2, 3] gives
        /// [2, 3, -2, -3]. Without it, only the negatives are returned.
        /// </summary>
        public static List<int> Negate(this List<int> values, bool keepValues = true)
        {
            List<int> X1 = new List<int>();
            if (keepValues) { X1.AddRange(values); }
            for (int n = values.Count, i = 0; i < n; i++) { X1.Add(values[i] * -1); }
            return X1;
        }

        /// <summary>
        /// Uses exact double comparison with no Epsilon tolerance. Any unrecognized condition
        /// yields false.
        /// </summary>
        public static bool Compare(double a, double b, string condition)
        {
            if (condition == EqualOperator)
            {
                return a == b;
            }
            if (condition == LessOperator)
            {
                return a < b;
            }
            if (condition == LessOrEqualOperator)
            {
                return a <= b;
            }
            if (condition == GreaterOperator)
            {
                return a > b;
            }
            if (condition == GreaterOrEqualOperator)
            {
                return a >= b;
            }
            return false;
        }

        /// <summary>
        /// A StringTable.GetString0() value counts as PlusSign. For two signs this gives the sign
        /// of their product: equal inputs give PlusSign and differing inputs give MinusSign.
        /// </summary>
        public static string CompareStrings(string a, string b)
        {
            if (a == StringTable.GetString0()) { a = PlusSign; }
            if (b == StringTable.GetString0()) { b = PlusSign; }
            if (a == b) { return PlusSign; } else { return MinusSign; }
        }

        public static List<double> CreateSequence(double x0, double xEnd, int steps, double deltaX)
        {
            // steps is used only to derive deltaX when deltaX is 0, and is then recomputed from
            // deltaX. For example, 0 to 1 with 5 steps gives deltaX 0.25, steps round(4) + 1 = 5,
            // and [0, 0.25, 0.5, 0.75, 1]. With deltaX 0.3, steps is round(3.33) + 1 = 4 and the
            // sequence is [0, 0.3, 0.6, 0.9].
            List<double> X1 = new List<double>(); if (deltaX == 0) { deltaX = (xEnd - x0)/(steps-1); }
            steps = Convert.ToInt32(Math.Round((xEnd - x0) / deltaX, MidpointRounding.AwayFromZero)) + 1;
            X1.Add(x0); double dx = x0;
            // A positive step on a descending range returns only x0.
            if (deltaX > 0 && xEnd < x0) { return X1; }
            // dx accumulates without rounding, and only the stored copies pass through
            // RoundToDigits.
            for (int i = 0; i < steps - 1; i++) { dx += deltaX; X1.Add(RoundToDigits(dx, DefaultPrecision)); }
            return X1;
        }

        /// <summary>
        /// m is the power of ten just above |x|, and precisionIncrement is the number of
        /// significant digits kept. For example, 1234.5 gives m = 10000, 0.12345 rounds to 0.12,
        /// and the result is 1200. The sign is restored afterward.
        /// </summary>
        public static double RoundSignificant(double x, int precisionIncrement)
        {
            if (x == 0) { return 0; }
            double m = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(x)) + 1));
            return Math.Sign(x)*m*Math.Round(Math.Abs(x)/m, precisionIncrement, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Zero is handled separately because Log10(0) is negative infinity. Otherwise the result
        /// is floor(log10|x|) + 1: 123.4 gives 3, 0.5 gives 0 and 0.05 gives -1.
        /// </summary>
        public static int CountIntegerDigits(double x)
        {
            if (x == 0) { return 0; }
            return Convert.ToInt32(Math.Floor(Math.Log10(Math.Abs(x)) + 1));
        }

        public static double RoundToDigits(double x, int precision)
        {
            int nn = CountIntegerDigits(x);
            // The number of decimals grows with the integer digits and never drops below
            // precision. It is capped at 15, the largest value Math.Round accepts. For example,
            // 123.456 with precision 10 rounds to 13 decimals, while 0.001234 keeps 10.
            return Math.Round(x, Math.Min(15, Math.Max(precision, precision + nn)), MidpointRounding.AwayFromZero);
        }

        public static double[] RoundAll(double[] x, int precision)
        {
            // Writes into a new array, so the input array is left unchanged.
            double[] Y = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                Y[i] = RoundToDigits(x[i],precision);
            }
            return Y;
        }
    }
}
