/*
 * Base for fitting a curve y = f(x) to paired readings; a subclass supplies Fit and Evaluate. The
 * constructors normalise lists and double arrays to float arrays and drop unread pairs before
 * calling Fit, so Evaluate, Predict and GeneratePoints only use the fitted state.
 */
using Controls;
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace App.Controls
{
    abstract class CurveFit
    {
        public static VectorBuilder<float> Vectors
        {
            get { return Vector<float>.Build; }
        }

        public float MinX { get; set; }

        public float MaxX { get; set; }

        public CurveFit()
        {
        }

        // Fits the pairs where both values are read (a missing reading is float.MaxValue, see SweepTable.GetValues)
        public CurveFit(float[] tp, float[] no)
        {
            List<float> x = new List<float>();
            List<float> y = new List<float>();
            // Walks only as far as the shorter array.
            for (int i = 0; i < tp.Length && i < no.Length; i++)
            {
                // Example: tp {1, MaxValue, 3} and no {2, 5, MaxValue} keep only the pair (1, 2).
                if (tp[i] != float.MaxValue && no[i] != float.MaxValue)
                {
                    x.Add(tp[i]);
                    y.Add(no[i]);
                }
            }
            Fit(x.ToArray(), y.ToArray());
        }

        public CurveFit(List<float> tp, List<float> no) : this(tp.ToArray(), no.ToArray())
        {
        }

        public CurveFit(List<double> tp, List<double> no) : this(tp.Select(v => (float)v).ToArray(), no.Select(v => (float)v).ToArray())
        {
        }

        public CurveFit(double[] tp, double[] no) : this(tp.Select(v => (float)v).ToArray(), no.Select(v => (float)v).ToArray())
        {
        }

        public abstract void Fit(float[] abf, float[] abg);

        public abstract float Evaluate(float zm);

        public void FitPoints(List<PointF> points)
        {
            // The points are split into an array of x values and an array of y values, passed to
            // Fit in that order.
            float[][] xy = CurveGeometry.ToCoordinateArrays(points);
            Fit(xy[0], xy[1]);
        }

        public float Predict(float zm)
        {
            // No missing-value check here, unlike the array overload.
            return Evaluate(zm);
        }

        // A missing value (float.MaxValue) stays missing
        public float[] Predict(float[] zm)
        {
            return zm.Select(v => v == float.MaxValue ? float.MaxValue : Evaluate(v)).ToArray();
        }

        public List<PointF> GeneratePoints(float from, float to, int count)
        {
            List<PointF> points = new List<PointF>();
            for (int i = 0; i < count; i++)
            {
                // Spaces count points evenly from from to to, both ends included: 0 to 10 with
                // count 3 gives 0, 5 and 10; count 1 gives only from; 0 or less gives an empty
                // list.
                float x = count > 1 ? from + (to - from) * i / (count - 1) : from;
                points.Add(new PointF(x, Evaluate(x)));
            }
            return points;
        }
    }
}
