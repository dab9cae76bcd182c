using Acoustics.Charting;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Controls
{
    static class CurveGeometry
    {
        // Points → { xs, ys }
        public static float[][] ToCoordinateArrays(List<PointF> points)
        {
            // Both arrays have one entry per point, in point order.
            return new float[][] { points.Select(p => p.X).ToArray(), points.Select(p => p.Y).ToArray() };
        }

        public static List<PointF> ToPoints(float[] xs, float[] ys)
        {
            List<PointF> points = new List<PointF>();
            // Extra entries in the longer array are ignored.
            for (int i = 0; i < xs.Length && i < ys.Length; i++)
            {
                points.Add(new PointF(xs[i], ys[i]));
            }
            return points;
        }

        // Score 0..1 of two value lists, place by place (ApproximationScore, 10 %); a place only one list has scores 0
        public static float CompareValues(float[] first, float[] second)
        {
            int count = System.Math.Max(first.Length, second.Length);
            if (count == 0)
            {
                return 0;
            }
            float score = 0;
            for (int i = 0; i < first.Length && i < second.Length; i++)
            {
                score += AcousticMath.ApproximationScore(first[i], second[i], 0.1);
            }
            // The divisor is the longer length, so unmatched places pull the score down. For
            // example, lengths 4 and 2 that match fully give 2 / 4 = 0.5.
            return score / count;
        }

        // The parabola through 3 points, as count points from the smallest to the largest x
        public static List<PointF> QuadraticCurve(List<PointF> points, int count)
        {
            float[][] xy = ToCoordinateArrays(points);
            // The fit uses the given points and is sampled evenly between their smallest and
            // largest x.
            return new App.Controls.QuadraticFit(xy[0], xy[1]).GeneratePoints(xy[0].Min(), xy[0].Max(), count);
        }

        // Least-squares polynomial, coefficients from the highest power down
        public static float[] PolynomialFit(float[] xs, float[] ys, int order)
        {
            double[] p = MathNet.Numerics.Fit.Polynomial(xs.Select(v => (double)v).ToArray(), ys.Select(v => (double)v).ToArray(), order);
            // Fit.Polynomial returns the constant term first, so the array is reversed. Order n
            // gives n + 1 coefficients.
            return p.Reverse().Select(v => (float)v).ToArray();
        }
    }
}
