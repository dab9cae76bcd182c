/*
 * Fits y = a*x^2 + b*x + c to x/y samples through CurveGeometry.PolynomialFit, or takes
 * coefficients and an x range directly, then derives the roots, the vertex and flags describing
 * them. Evaluate, the vertex accessors and ToString read the coefficients as a, b, c at indices 0,
 * 1, 2. LowerBound and UpperBound combine the roots, the origin and the sampled range into padded
 * axis limits that a caller may cap. Fit and the explicit-coefficient constructor both end in
 * ComputeRoots, so roots, vertex and flags are only meaningful after one of them has run.
 */
using App.Text;
using Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Controls
{
    class QuadraticFit : CurveFit
    {
        /// <summary>
        /// Holds a, b, c in that order; the explicit constructor stores the caller's array
        /// reference, so later changes to that array show through here.
        /// </summary>
        private float[] coefficients;
        private float vertexX;
        private float root1;
        private float root2;
        private bool hasRoots;
        private bool isQuadratic;
        private float constant;

        public float[] Coefficients()
        {
            return coefficients;
        }

        public float VertexX()
        {
            return vertexX;
        }

        public float Root1()
        {
            return root1;
        }

        public float Root2()
        {
            return root2;
        }

        public bool HasRoots()
        {
            return hasRoots;
        }

        public bool IsQuadratic()
        {
            return isQuadratic;
        }

        public float Constant()
        {
            return constant;
        }

        public QuadraticFit()
        {
            hasRoots = true;
            isQuadratic = true;
        }

        public QuadraticFit(float[] xn, float minX, float maxX)
        {
            hasRoots = true;
            isQuadratic = true;
            coefficients = xn;
            MinX = minX;
            MaxX = maxX;
            ComputeRoots();
        }

        public QuadraticFit(float[] tp, float[] no) : base(tp, no)
        {
            hasRoots = true;
            isQuadratic = true;
        }

        public QuadraticFit(List<float> tp, List<float> no) : base(tp, no)
        {
            hasRoots = true;
            isQuadratic = true;
        }

        public QuadraticFit(List<double> tp, List<double> no) : base(tp, no)
        {
            hasRoots = true;
            isQuadratic = true;
        }

        public QuadraticFit(double[] tp, double[] no) : base(tp, no)
        {
            hasRoots = true;
            isQuadratic = true;
        }

        public override void Fit(float[] abf, float[] abg)
        {
            coefficients = CurveGeometry.PolynomialFit(abf, abg, 2);
            MinX = abf.Min();
            MaxX = abf.Max();
            ComputeRoots();
        }

        void ComputeRoots()
        {
            // Flags are reset on every call so a refit does not keep results from an earlier fit.
            constant = coefficients[2];
            float a = coefficients[0];
            float b = coefficients[1];
            float c = coefficients[2];
            float disc = b * b - 4f * a * c;
            hasRoots = true;
            isQuadratic = true;
            // With no x^2 term the curve is a line, so its single root -c / b is stored in both
            // roots and vertexX keeps its previous value.
            if (a == 0f)
            {
                root1 = -c / b;
                root2 = root1;
                isQuadratic = false;
                return;
            }

            // A negative discriminant means no real roots: only the vertex is updated and
            // root1/root2 keep whatever they held before.
            if (disc < 0f)
            {
                hasRoots = false;
                vertexX = -b / (2f * a);
                return;
            }

            // root1 takes the + square root: for a=1, b=-3, c=2 the discriminant is 1, giving
            // root1 = 2, root2 = 1 and vertex 1.5.
            root1 = (float)(-b + Math.Sqrt(disc)) / (2f * a);
            root2 = (float)(-b - Math.Sqrt(disc)) / (2f * a);
            vertexX = -b / (2f * a);
        }

        public override float Evaluate(float zm)
        {
            float a = coefficients[0];
            float b = coefficients[1];
            float c = coefficients[2];
            return a * zm * zm + b * zm + c;
        }

        /// <summary>
        /// Takes the smaller root, 0 and MinX, raises the result to at least lts, then pads by zm
        /// times the x span; roots 1 and 2 with MinX -1 and MaxX 3 give -1 - 0.2 = -1.2.
        /// </summary>
        public float LowerBound(float zm = 0.05f, float lts = float.MinValue)
        {
            float ltt = Math.Min(root1, root2);
            ltt = Math.Min(0f, ltt);
            ltt = Math.Min(MinX, ltt);
            ltt = Math.Max(lts, ltt);
            return ltt - (MaxX - MinX) * zm;
        }

        public float UpperBound(float zm = 0.05f, float lts = float.MaxValue)
        {
            // Mirror of LowerBound: the largest of the larger root, 0 and MaxX, capped at lts,
            // then padded upward.
            float ltt = Math.Max(root1, root2);
            ltt = Math.Max(0f, ltt);
            ltt = Math.Max(MaxX, ltt);
            ltt = Math.Min(lts, ltt);
            return ltt + (MaxX - MinX) * zm;
        }

        public float VertexPosition()
        {
            return vertexX;
        }

        public float ValueAtVertex()
        {
            return Evaluate(vertexX);
        }

        public override string ToString()
        {
            float a = coefficients[0];
            float b = coefficients[1];
            float c = coefficients[2];
            // Unlike LinearFit, a zero coefficient here selects GetString92, since the test is
            // Sign >= 0.
            string s_1 = Math.Sign(b) >= 0 ? StringTable.GetString92() : StringTable.GetString56();
            string s_2 = Math.Sign(c) >= 0 ? StringTable.GetString92() : StringTable.GetString56();
            return String.Format(StringTable.GetQuadraticFitFormat(), new object[]
            {
                a,
                s_1,
                Math.Abs(b),
                s_2,
                Math.Abs(c)
            });
        }
    }
}
