/*
 * Evaluates one trigonometric, inverse trigonometric, hyperbolic or inverse hyperbolic function of
 * its first term group's sum, chosen by the TrigType given at construction.
 */
using System;
using Acoustics.Charting;
using MathNet.Numerics;

namespace Experiments
{
    /// <summary>   三角(反三角)函数.   </summary>
    partial class TrigFunction : ExpressionNode
    {
        public TrigFunction(Scientific.TrigType trigType)
        {
            // Every instance has order 1.
            order = 1;
            this.trigType = trigType;
        }

        public override double Evaluate()
        {
            // Only Terms[0] is read, and angles are in radians as System.Math expects; Math.Asin
            // and Math.Acos return NaN outside −1 to 1.
            double value = Terms[0].Sum();
            switch (trigType)
            {
                case Scientific.TrigType.Sin:
                    return Math.Sin(value);
                case Scientific.TrigType.Cos:
                    return Math.Cos(value);
                case Scientific.TrigType.Tan:
                    return Math.Tan(value);
                case Scientific.TrigType.ASin:
                    return Math.Asin(value);
                case Scientific.TrigType.ACos:
                    return Math.Acos(value);
                case Scientific.TrigType.ATan:
                    return Math.Atan(value);
                case Scientific.TrigType.Sinh:
                    return Math.Sinh(value);
                case Scientific.TrigType.Cosh:
                    return Math.Cosh(value);
                case Scientific.TrigType.Tanh:
                    return Math.Tanh(value);
                case Scientific.TrigType.ASinh:
                    // The inverse hyperbolic cases use MathNet.Numerics Trig; a type not listed
                    // here returns 1.
                    return Trig.Asinh(value);
                case Scientific.TrigType.ACosh:
                    return Trig.Acosh(value);
                case Scientific.TrigType.ATanh:
                    return Trig.Atanh(value);
                default:
                    return 1;
            }
        }
    }
}
