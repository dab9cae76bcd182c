using System;
using Acoustics.Charting;
using MathNet.Numerics;

namespace Experiments
{
    /// <summary>   Powers, roots, logarithms and counts: Terms[0] the value or the first operand as keyed (x of xʸ, y of ʸ√x, n of nCr), Terms[1] the second.   </summary>
    class ScientificFunction : ExpressionNode
    {
        private Scientific.FunctionType functionType;

        public ScientificFunction(Scientific.FunctionType functionType)
        {
            this.functionType = functionType;
            // Only these three read Terms[1]; for the rest second stays 0.
            order = functionType == Scientific.FunctionType.Power || functionType == Scientific.FunctionType.Root
                || functionType == Scientific.FunctionType.Combination ? 2 : 1;
        }

        public override double Evaluate()
        {
            double value = Terms[0].Sum();
            double second = order == 2 ? Terms[1].Sum() : 0;
            switch (functionType)
            {
                case Scientific.FunctionType.Square:
                    return value * value;
                case Scientific.FunctionType.SquareRoot:
                    return Math.Sqrt(value);
                case Scientific.FunctionType.CubeRoot:
                    return Root(value, 3);
                case Scientific.FunctionType.Power:
                    return Math.Pow(value, second);
                case Scientific.FunctionType.Root:
                    // Terms[0] is the degree here, so it is passed second: degree 3 with operand
                    // −8 gives −2.
                    return Root(second, value);
                case Scientific.FunctionType.Reciprocal:
                    return 1 / value;
                case Scientific.FunctionType.Factorial:
                    // The cap keeps the int cast in range; 171! already exceeds the double range.
                    return IsCount(value) ? SpecialFunctions.Factorial((int)Math.Min(value, 171)) : double.NaN;
                case Scientific.FunctionType.Combination:
                    // Non-whole or negative operands give NaN rather than being truncated.
                    return IsCount(value) && IsCount(second) ? SpecialFunctions.Binomial((int)value, (int)second) : double.NaN;
                case Scientific.FunctionType.Ln:
                    return Math.Log(value);
                case Scientific.FunctionType.Log:
                    return Math.Log10(value);
                case Scientific.FunctionType.Exp:
                    return Math.Exp(value);
                case Scientific.FunctionType.TenPower:
                    return Math.Pow(10, value);
                default:
                    return 1;
            }
        }

        /// <summary>   The n-th root, negative for a negative value and an odd n.   </summary>
        private static double Root(double value, double n)
        {
            // Only an odd whole n flips the sign. A negative value with any other n goes to
            // Math.Pow, which gives NaN.
            return value < 0 && Math.Abs(n % 2) == 1 ? -Math.Pow(-value, 1 / n) : Math.Pow(value, 1 / n);
        }

        /// <summary>   Whether the value counts things: a whole number, not negative.   </summary>
        private static bool IsCount(double value)
        {
            return value >= 0 && value == Math.Floor(value);
        }
    }
}
