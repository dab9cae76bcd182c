/*
 * Fits a straight line y = slope * x + intercept to x/y samples by least squares, or takes the
 * line directly from the slope/intercept constructor, and keeps its x-intercept and sampled x
 * range. Evaluate and Invert convert between x and y, while LowerBound and UpperBound turn the
 * range, the origin and the x-intercept into padded axis limits.
 */
using App.Text;
using Controls;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Controls
{
    class LinearFit : CurveFit
    {
        private float slope;
        private float xIntercept;
        private float intercept;

        public float Slope()
        {
            return slope;
        }

        public float XIntercept()
        {
            return xIntercept;
        }

        public float Intercept()
        {
            return intercept;
        }

        public LinearFit()
        {
        }

        public LinearFit(float slope, float intercept, float minX, float maxX)
        {
            this.slope = slope;
            this.intercept = intercept;
            // The x-intercept is where the line reaches y = 0 and is kept in step with slope and
            // intercept.
            xIntercept = -intercept / slope;
            MinX = minX;
            MaxX = maxX;
        }

        public LinearFit(float[] tp, float[] no) : base(tp, no)
        {
        }

        public LinearFit(List<float> tp, List<float> no) : base(tp, no)
        {
        }

        public LinearFit(List<double> tp, List<double> no) : base(tp, no)
        {
        }

        public LinearFit(double[] tp, double[] no) : base(tp, no)
        {
        }

        public override void Fit(float[] abf, float[] abg)
        {
            Vector<float> v_1 = CurveFit.Vectors.DenseOfArray(abf);
            Vector<float> v_2 = CurveFit.Vectors.DenseOfArray(abg);
            int n = v_1.Count;
            float sumX = v_1.Sum();
            float sumY = v_2.Sum();
            float sumX2 = v_1.PointwisePower(2f).Sum();
            float sumXY = v_1.PointwiseMultiply(v_2).Sum();
            // Least-squares slope from the running sums: for points (0,1), (1,3), (2,5), n=3,
            // sumX=3, sumY=9, sumX2=5 and sumXY=13 give (13 - 9) / (5 - 3) = 2, then intercept 3 -
            // 2 = 1 and x-intercept -0.5.
            slope = (sumXY - sumX * sumY / n) / (sumX2 - sumX * sumX / n);
            intercept = sumY / n - slope * sumX / n;
            xIntercept = -intercept / slope;
            MinX = abf.Min();
            MaxX = abf.Max();
        }

        public override float Evaluate(float zm)
        {
            return slope * zm + intercept;
        }

        public float Invert(float zm)
        {
            return (zm - intercept) / slope;
        }

        /// <summary>
        /// The lower limit drops to 0 or the x-intercept when either lies below MinX, then is
        /// padded by zm times the x span; with MinX 0, MaxX 2 and x-intercept -0.5 it gives -0.5 -
        /// 0.1 = -0.6.
        /// </summary>
        public float LowerBound(float zm = 0.05f)
        {
            float lsv = Math.Min(0f, xIntercept);
            lsv = Math.Min(MinX, lsv);
            return lsv - (MaxX - MinX) * zm;
        }


        public float UpperBound(float zm = 0.05f)
        {
            float lsv = Math.Max(0f, xIntercept);
            lsv = Math.Max(MaxX, lsv);
            return lsv + (MaxX - MinX) * zm;
        }



        public override string ToString()
        {
            // Only a strictly positive intercept selects GetString92; zero or negative selects
            // GetString56, followed by the intercept's absolute value.
            return String.Format(StringTable.GetLinearFitFormat(), slope,
            Math.Sign(intercept) == 1 ? StringTable.GetString92() : StringTable.GetString56(),
            Math.Abs(intercept));
        }
    }
}
