/*
 * Holds the state of one fitted line or quadratic curve drawn over two columns of a SweepTable,
 * and scores that state against fits computed from the table's data. The two variable names select
 * columns through SweepTable.GetValues. Those columns feed the LinearFit and QuadraticFit
 * builders, and the error methods compare stored points, coefficients, bound values and intercept
 * values with those fits through CurveGeometry.CompareValues and AcousticMath.ApproximationScore.
 * Extent and segment methods derive axis limits and a two-point segment from the same data. The
 * text methods turn stored or recomputed values into rounded strings, and ToJson and FromJson
 * write and read the whole state under the same StringTable keys, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;

using App.Text;
using Controls;
using App.Controls;
using Experiment;

namespace Acoustics.Charting {
    /// <summary>
    /// Mutable state object. The list setters copy the incoming list, while the dictionary setters
    /// keep the reference they are given, so a caller that later edits a dictionary it passed in
    /// also changes this instance.
    /// </summary>
    internal class LineFit { // Line class
        // JSON constant
        private const string KeyXVariable = "xnot";
        private const string KeyYVariable = "ynot";
        private const string KeyShape = "shape";
        private const string KeyGraphPoints = "gpoints";
        private const string KeyGraphLine = "gline";
        private const string KeyAddSlope = "addslope";
        private const string KeySlopeBounds = "slopebd";
        private const string KeyGraphSlope = "gslope";
        private const string KeyAddTurning = "addturning";
        private const string KeyTurning = "turning";
        private const string KeyIntercepts = "intercepts";
        private const string KeyAddXIntercept = "addxintercept";
        private const string KeyAddYIntercept = "addyintercept";
        // Point operation constant
        private const string PointX = "x";
        private const string PointY = "y";
        private const string PointX1 = "x1";
        private const string PointX2 = "x2";
        private const string PointY1 = "y1";
        private const string PointY2 = "y2";
        private const string PointDx = "dx";
        private const string PointDy = "dy";
        private const string PointSlope = "slope";
        // Slope operation constant
        private const string SlopeX1Label = "Slope x1";
        private const string SlopeX2Label = "Slope x2";
        private const string SlopeY1Label = "Slope y1";
        private const string SlopeY2Label = "Slope y2";
        private const string SlopeDxLabel = "Slope Δx";
        private const string SlopeDyLabel = "Slope Δy";
        private const string SlopeLabel = "Slope";
        // Intercept operation contant
        private const string XInterceptLabel = "X-Intercept";
        private const string YInterceptLabel = "Y-Intercept";
        private const string X1InterceptLabel = "X1-Intercept";
        private const string X2InterceptLabel = "X2-Intercept";
        // Turning operation constant
        private const string XTurningLabel = "X Turning Point";
        private const string YTurningLabel = "Y Turning Point";
        // Line variables
        private LineShape shape;
        /// <summary>
        /// Column name handed to SweepTable.GetValues by every builder, extent and residual method,
        /// so it must name a column present in the table passed to them.
        /// </summary>
        private string xVariable = StringTable.GetString0();
        private string yVariable = StringTable.GetString0();
        /// <summary>
        /// Split into x and y arrays and compared with the raw columns in ComputeMeanResidual; an
        /// empty list makes that method return 0.
        /// </summary>
        private List<PointF> graphPoints = new List<PointF>();
        /// <summary>
        /// Refitted into a LinearFit or QuadraticFit by ComputeResidualError and
        /// ComputeCombinedError, whose predictions are then compared with the data's own fit.
        /// </summary>
        private List<PointF> secondaryPoints = new List<PointF>();
        /// <summary>
        /// Gates the seven segment entries written by GetTextValues and GetFormattedValues for a
        /// linear fit.
        /// </summary>
        private bool drawLine = true;
        /// <summary>
        /// Keyed by StringTable strings; the Has*Coefficient checks, CollectCoefficients and
        /// GetTextValues all read it by those keys.
        /// </summary>
        private Dictionary<string, float> coefficients = new Dictionary<string, float>();
        /// <summary>
        /// Two endpoints of a drawn segment. OrderSlopePoints may swap them in place, and
        /// GetSegmentPoints adopts them when they span more than a fifth of the data's x range.
        /// </summary>
        private List<PointF> slopePoints = new List<PointF>();
        private bool showIntercepts = true;
        /// <summary>
        /// ComputeInterceptError only scores when this holds exactly two entries, and then reads
        /// both by key.
        /// </summary>
        private Dictionary<string, float> interceptValues = new Dictionary<string, float>();
        /// <summary>
        /// A linear fit reads this under the GetString247 and GetString304 keys; a quadratic fit
        /// also reads the GetString135 and GetString136 keys, which OrderBounds uses to pair roots
        /// with bounds.
        /// </summary>
        private Dictionary<string, float> boundValues = new Dictionary<string, float>();
        /// <summary>
        /// Together with hasSlope, selects which axis crossings ComputeSlopeError scores and which
        /// crossings widen the extents in GetMinimumPoint and GetMaximumPoint.
        /// </summary>
        private bool hasIntercept = false;
        private bool hasSlope = false;
        public LineFit() { }
        /// <summary>
        /// Every field other than the three set here keeps its initializer: empty collections,
        /// drawLine and showIntercepts true, both flags false.
        /// </summary>
        public LineFit(string xName, string yName, LineShape lineShape) {
            this.xVariable = xName;
            this.yVariable = yName;
            this.shape = lineShape;
        }
        public LineShape Shape {
            get { return shape; }
            set { shape = value; }
        }
        public string XVariable {
            get { return this.xVariable; }
            set { this.xVariable = value; }
        }
        public string YVariable {
            get { return this.yVariable; }
            set { this.yVariable = value; }
        }
        /// <summary>
        /// The getter returns the live list, so edits made through it change this instance; the
        /// setter copies, and a null value makes the List constructor throw ArgumentNullException.
        /// </summary>
        public List<PointF> GraphPoints {
            get { return this.graphPoints; }
            set { this.graphPoints = new List<PointF>(value); }
        }
        public List<PointF> SecondaryPoints {
            get { return this.secondaryPoints; }
            set { this.secondaryPoints = new List<PointF>(value); }
        }
        public bool DrawLine {
            get { return this.drawLine; }
            set { this.drawLine = value; }
        }
        public Dictionary<string, float> Coefficients {
            get { return this.coefficients; }
            set { this.coefficients = value; }
        }
        public List<PointF> SlopePoints {
            get { return this.slopePoints; }
            set { this.slopePoints = new List<PointF>(value); }
        }
        public bool ShowIntercepts {
            get { return this.showIntercepts; }
            set { this.showIntercepts = value; }
        }
        public Dictionary<string, float> InterceptValues {
            get { return this.interceptValues; }
            set { this.interceptValues = value; }
        }
        public Dictionary<string, float> BoundValues {
            get { return this.boundValues; }
            set { this.boundValues = value; }
        }
        public bool HasIntercept {
            get { return this.hasIntercept; }
            set { this.hasIntercept = value; }
        }
        public bool HasSlope {
            get { return this.hasSlope; }
            set { this.hasSlope = value; }
        }
        public bool IsLinear() {
            return this.shape.Equals(LineShape.LINEAR);
        }
        public bool IsQuadratic() {
            return this.shape.Equals(LineShape.QUADRATIC);
        }
        /// <summary>
        /// The six coefficient checks test StringTable keys out of numeric order (the third tests
        /// 139 and the fourth 137); GetTextValues reads values with the same pairing, so changing
        /// one mapping means changing both.
        /// </summary>
        public bool HasFirstCoefficient() {
            return this.coefficients.ContainsKey(StringTable.GetString135());
        }
        public bool HasSecondCoefficient() {
            return this.coefficients.ContainsKey(StringTable.GetString136());
        }
        public bool HasThirdCoefficient() {
            return this.coefficients.ContainsKey(StringTable.GetString139());
        }
        public bool HasFourthCoefficient() {
            return this.coefficients.ContainsKey(StringTable.GetString137());
        }
        public bool HasFifthCoefficient() {
            return this.coefficients.ContainsKey(StringTable.GetString138());
        }
        public bool HasSixthCoefficient() {
            return this.coefficients.ContainsKey(StringTable.GetString140());
        }
        public bool HasSlopeCoefficient() {
            return this.coefficients.ContainsKey(StringTable.GetString744());
        }
        /// <summary>
        /// Both of these intercept checks read boundValues; HasFirstInterceptValue and
        /// HasSecondInterceptValue test the same two keys in interceptValues instead.
        /// </summary>
        public bool HasSecondIntercept() {
            return this.boundValues.ContainsKey(StringTable.GetString304());
        }
        public bool HasFirstIntercept() {
            return this.boundValues.ContainsKey(StringTable.GetString247());
        }
        public bool HasFirstBound() {
            return this.boundValues.ContainsKey(StringTable.GetString135());
        }
        public bool HasSecondBound() {
            return this.boundValues.ContainsKey(StringTable.GetString136());
        }
        public bool HasFirstInterceptValue() {
            return this.interceptValues.ContainsKey(StringTable.GetString247());
        }
        public bool HasSecondInterceptValue() {
            return this.interceptValues.ContainsKey(StringTable.GetString304());
        }
        /// <summary>
        /// Returns 0 when hasSlope is false, 1 for a linear fit, and 2 for any other shape. For
        /// example, a quadratic with hasSlope set gives 2, matching the two roots that
        /// ComputeSlopeError scores.
        /// </summary>
        public int CountSlopeTerms() {
            if (!this.hasSlope) {
                return 0;
            }
            return !this.shape.Equals(LineShape.LINEAR) ? 2 : 1;
        }
        /// <summary>
        /// Gathers up to three coefficients in a fixed order: two entries keyed by the prefix plus
        /// a suffix, then one keyed by StringTable string 745 followed by the prefix. Missing keys
        /// are skipped, so the array can be shorter than three, with later values shifted forward.
        /// </summary>
        public float[] CollectCoefficients(string prefix) {
            List<float> li = new List<float>();
            if (this.coefficients.ContainsKey(prefix + StringTable.GetString335())) {
                li.Add(this.coefficients[prefix + 1.ToString()]);
            }
            if (this.coefficients.ContainsKey(prefix + StringTable.GetString361())) {
                li.Add(this.coefficients[prefix + 2.ToString()]);
            }
            if (this.coefficients.ContainsKey(StringTable.GetString745() + prefix)) {
                li.Add(this.coefficients[StringTable.GetString745() + prefix]);
            }
            return li.ToArray();
        }
        /// <summary>
        /// Acts only when there are exactly two slope points and a full three-value coefficient
        /// set; otherwise it returns the list unchanged. It swaps the points when the first X lies
        /// nearer coefs[1] than coefs[0]. Example: coefs[0]=1, coefs[1]=5 and first X 4 give
        /// distances 3 and 1, so the points swap. The swap happens in place on the field.
        /// </summary>
        public List<PointF> OrderSlopePoints() {
            if (this.slopePoints.Count != 2) { return this.slopePoints; }
            float[] coefs = this.CollectCoefficients(StringTable.GetString247());
            if (coefs.Length != 3) { return this.slopePoints; }
            float yInt = coefs[0]; float xInt = coefs[1];
            if (Math.Abs(this.slopePoints[0].X - yInt) > Math.Abs(this.slopePoints[0].X - xInt)) {
                PointF temp = this.slopePoints[0];
                this.slopePoints[0] = this.slopePoints[1]; this.slopePoints[1] = temp;
            }
            return this.slopePoints;
        }
        /// <summary>
        /// Returns coefs itself unless both the GetString135 and GetString136 bounds exist. If they
        /// do and coefs[0] lies nearer the second bound, it returns a new array with the pair
        /// reversed. Example: bounds 2 and 8 with roots {7, 1} give |7-2|=5 &gt; |7-8|=1, so the
        /// result is {1, 7}. At least two entries are expected.
        /// </summary>
        public float[] OrderBounds(float[] coefs) {
            if (!this.boundValues.ContainsKey(StringTable.GetString135()) || !this.boundValues.ContainsKey(StringTable.GetString136())) { return coefs; }
            if (Math.Abs(coefs[0] - this.boundValues[StringTable.GetString135()]) > Math.Abs(coefs[0] - this.boundValues[StringTable.GetString136()])) {
                return new float[] { coefs[1], coefs[0] };
            }
            return coefs;
        }
        /// <summary>
        /// Copies every list and dictionary, so the clone can be edited without touching this
        /// instance; PointF and float are value types, so the element copies are independent too.
        /// </summary>
        public LineFit Clone() {
            LineFit instance = new LineFit(xVariable, yVariable, shape);
            instance.DrawLine = drawLine;
            instance.ShowIntercepts = showIntercepts;
            instance.HasSlope = hasSlope;
            instance.HasIntercept = hasIntercept;
            instance.GraphPoints = new List<PointF>(graphPoints);
            instance.SecondaryPoints = new List<PointF>(secondaryPoints);
            instance.SlopePoints = new List<PointF>(slopePoints);
            instance.Coefficients = new Dictionary<string, float>(coefficients);
            instance.BoundValues = new Dictionary<string, float>(boundValues);
            instance.InterceptValues = new Dictionary<string, float>(interceptValues);
            return instance;
        }
        /// <summary>
        /// Fits the full x and y columns; every GetValues call in this class passes float.MaxValue
        /// as its second argument.
        /// </summary>
        public LinearFit BuildLinearFunction(SweepTable data) {
            return new LinearFit(data.GetValues(this.xVariable, float.MaxValue), data.GetValues(this.yVariable, float.MaxValue));
        }
        public QuadraticFit BuildQuadraticFunction(SweepTable data) {
            return new QuadraticFit(data.GetValues(this.xVariable, float.MaxValue), data.GetValues(this.yVariable, float.MaxValue));
        }
        /// <summary>
        /// Splits graphPoints into x and y arrays, compares each with the matching data column, and
        /// returns the mean of the two comparison results.
        /// </summary>
        public float ComputeMeanResidual(SweepTable data) {
            if (this.graphPoints.Count == 0) { return 0; }
            float[][] reg = CurveGeometry.ToCoordinateArrays(this.graphPoints);
            float errX = CurveGeometry.CompareValues(reg[0], data.GetValues(this.xVariable, float.MaxValue));
            float errY = CurveGeometry.CompareValues(reg[1], data.GetValues(this.yVariable, float.MaxValue));
            return (errX + errY) / 2f;
        }
        /// <summary>
        /// Fits the data and the secondary points separately, predicts both at the observed x
        /// values, and compares the predictions. It returns 0 when there are no secondary points,
        /// when CountMatchingSteps is below 2, when a quadratic has a count below 3, or for any
        /// shape that is neither linear nor quadratic.
        /// </summary>
        public float ComputeResidualError(SweepTable data) {
            if (this.secondaryPoints.Count == 0) { return 0; }
            int numCol = data.CountMatchingSteps(new string[] { this.xVariable, this.yVariable });
            if (numCol < 2) { return 0; }
            float[] obs = data.GetValues(this.xVariable, float.MaxValue);
            if (this.shape.Equals(LineShape.LINEAR)) {
                LinearFit linefit = this.BuildLinearFunction(data);
                LinearFit predline = new LinearFit();
                predline.FitPoints(this.secondaryPoints);
                return CurveGeometry.CompareValues(linefit.Predict(obs), predline.Predict(obs));
            } else if (this.shape.Equals(LineShape.QUADRATIC) && numCol >= 3) {
                QuadraticFit quadfit = this.BuildQuadraticFunction(data);
                QuadraticFit predquad = new QuadraticFit();
                predquad.FitPoints(this.secondaryPoints);
                return CurveGeometry.CompareValues(quadfit.Predict(obs), predquad.Predict(obs));
            }
            return 0;
        }
        public float ComputeCombinedError(SweepTable data) {
            // Scores linear fits only. Fewer than two slope points, an empty coefficient set or a
            // quadratic shape yields 0.
            if (this.slopePoints.Count < 2 || this.coefficients.Count == 0 || this.shape.Equals(LineShape.QUADRATIC)) { return 0; }
            LinearFit predline = new LinearFit();
            predline.FitPoints(this.secondaryPoints);

            // userLine is taken before OrderSlopePoints can swap the list in place; the slope
            // arrays are taken after the reorder.
            float[][] userLine = CurveGeometry.ToCoordinateArrays(this.slopePoints);
            float[][] userSlope = CurveGeometry.ToCoordinateArrays(this.OrderSlopePoints());
            float intercptError = CurveGeometry.CompareValues(userLine[1], predline.Predict(userLine[0]));
            // Each array holds the two coordinates and their difference. Example: ordered points
            // (1,2) and (4,8) give {1,4,3} and {2,8,6}, so the slope term below uses 6/3=2. Equal
            // X values make that float division give infinity or NaN rather than throw.
            float[] userXInt = new float[] { userSlope[0][0], userSlope[0][1], userSlope[0][1] - userSlope[0][0] };
            float[] userYInt = new float[] { userSlope[1][0], userSlope[1][1], userSlope[1][1] - userSlope[1][0] };
            float xpectError = CurveGeometry.CompareValues(userXInt, this.CollectCoefficients(StringTable.GetString247()));
            float yptError = CurveGeometry.CompareValues(userYInt, this.CollectCoefficients(StringTable.GetString304()));
            // Without a slope coefficient, this term and the pureSlope term below are 0, but the
            // divisor below stays 5.
            float slopeErr = this.coefficients.ContainsKey(StringTable.GetString744()) ? AcousticMath.ApproximationScore((userYInt[2] / userXInt[2]), this.coefficients[StringTable.GetString744()], 0.1) : 0;
            LinearFit pureLine = this.BuildLinearFunction(data);
            float pureSlope = this.coefficients.ContainsKey(StringTable.GetString744()) ? AcousticMath.ApproximationScore(pureLine.Slope(), this.coefficients[StringTable.GetString744()], 0.1) : 0;
            // Equal-weight mean of five terms: the points against the refitted secondary line, the
            // x and y triples against the two coefficient sets, the drawn slope, and the data's
            // least-squares slope against the stored slope.
            return (intercptError + xpectError + yptError + slopeErr + pureSlope) / 5;
        }
        public float ComputeSlopeError(SweepTable data) {
            // Returns 0 when neither flag is set or no bound values exist. Otherwise it averages
            // one score per enabled check; a missing key adds 0 but still counts.
            if ((!this.HasSlope && !this.HasIntercept) || this.boundValues.Count <= 0) { return 0; }
            if (this.IsLinear()) {
                LinearFit pureLine = this.BuildLinearFunction(data);
                float axisErr = 0, count = 0;
                if (this.HasIntercept) {
                    axisErr = this.boundValues.ContainsKey(StringTable.GetString304()) ? AcousticMath.ApproximationScore(pureLine.Intercept(), this.boundValues[StringTable.GetString304()], 0.1) : 0;
                    count++;
                }
                if (this.HasSlope) {
                    axisErr += this.boundValues.ContainsKey(StringTable.GetString247()) ? AcousticMath.ApproximationScore(pureLine.XIntercept(), this.boundValues[StringTable.GetString247()], 0.1) : 0;
                    count++;
                }
                // count is at least 1 here, because the guard above requires at least one flag.
                return axisErr / count;
            } else {
                // A quadratic counts 1 for the constant term and 2 for the roots. With both flags
                // set, the divisor is 3.
                QuadraticFit pureQuad = this.BuildQuadraticFunction(data);
                float axisErr = 0, count = 0;
                if (this.HasIntercept) {
                    axisErr = this.boundValues.ContainsKey(StringTable.GetString304()) ? AcousticMath.ApproximationScore(pureQuad.Constant(), this.boundValues[StringTable.GetString304()], 0.1) : 0;
                    count = 1;
                }
                if (this.HasSlope) {
                    // Roots are paired with the stored bounds by nearness through OrderBounds, so
                    // a root order that differs from the bound order is not penalized.
                    float[] pureX = this.OrderBounds(new float[] { pureQuad.Root1(), pureQuad.Root2() });
                    axisErr += this.boundValues.ContainsKey(StringTable.GetString135()) ? AcousticMath.ApproximationScore(pureX[0], this.boundValues[StringTable.GetString135()], 0.1) : 0;
                    axisErr += this.boundValues.ContainsKey(StringTable.GetString136()) ? AcousticMath.ApproximationScore(pureX[1], this.boundValues[StringTable.GetString136()], 0.1) : 0;
                    count += 2;
                }
                return axisErr / count;
            }
        }
        /// <summary>
        /// Needs exactly two intercept entries. It always builds the quadratic fit and averages the
        /// scores of the vertex x against key 247 and the vertex value against key 304. If the two
        /// keys differ from those, the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public float ComputeInterceptError(SweepTable data) {
            if (this.interceptValues.Count != 2) { return 0; }
            QuadraticFit quadtritr = this.BuildQuadraticFunction(data);
            return (AcousticMath.ApproximationScore(quadtritr.VertexPosition(), this.interceptValues[StringTable.GetString247()], 0.1) + AcousticMath.ApproximationScore(quadtritr.ValueAtVertex(), this.interceptValues[StringTable.GetString304()], 0.1)) / 2f;
        }
        /// <summary>
        /// Starts from the column minima; Enumerable.Min throws on an empty column. When prt is
        /// true and a flag is set, it extends the extent to reach the crossing and pulls the other
        /// coordinate down to at most 0 so the axis it lies on is included. Example: x in [2,6]
        /// with a linear x-intercept of 1 gives minX 1 and minY min(0, minY).
        /// </summary>
        public PointF GetMinimumPoint(SweepTable data, bool prt = true) {
            float minX = data.GetValues(this.xVariable, float.MaxValue).Min();
            float minY = data.GetValues(this.yVariable, float.MaxValue).Min();
            if (prt && (this.hasIntercept || this.hasSlope)) {
                if (this.IsLinear()) {
                    LinearFit line = this.BuildLinearFunction(data);
                    if (this.hasSlope) { minX = Math.Min(minX, line.XIntercept()); minY = Math.Min(0, minY); }
                    if (this.hasIntercept) { minY = Math.Min(minY, line.Intercept()); minX = Math.Min(0, minX); }
                } else {
                    QuadraticFit quad = this.BuildQuadraticFunction(data);
                    if (this.hasSlope) { minX = Math.Min(minX, Math.Min(quad.Root1(), quad.Root2())); minY = Math.Min(0, minY); }
                    if (this.hasIntercept) { minY = Math.Min(minY, quad.Constant()); minX = Math.Min(0, minX); }
                }
            }
            return new PointF(minX, minY);
        }
        /// <summary>
        /// Mirror of GetMinimumPoint using Max. Passing prt false gives the bare data extent, which
        /// GetSegmentPoints relies on.
        /// </summary>
        public PointF GetMaximumPoint(SweepTable data, bool prt = true) {
            float maxX = data.GetValues(this.xVariable, float.MaxValue).Max();
            float maxY = data.GetValues(this.yVariable, float.MaxValue).Max();
            if (prt && (this.hasIntercept || this.hasSlope)) {
                if (this.IsLinear()) {
                    LinearFit line = this.BuildLinearFunction(data);
                    if (this.hasSlope) { maxX = Math.Max(maxX, line.XIntercept()); maxY = Math.Max(0, maxY); }
                    if (this.hasIntercept) { maxY = Math.Max(maxY, line.Intercept()); maxX = Math.Max(0, maxX); }
                } else {
                    QuadraticFit quad = this.BuildQuadraticFunction(data);
                    maxX = this.hasSlope ? Math.Max(maxX, Math.Max(quad.Root1(), quad.Root2())) : maxX;
                    maxY = this.hasIntercept ? Math.Max(maxY, quad.Constant()) : maxY;
                    if (this.hasSlope) { maxX = Math.Max(maxX, Math.Max(quad.Root1(), quad.Root2())); maxY = Math.Max(0, maxY); }
                    if (this.hasIntercept) { maxY = Math.Max(maxY, quad.Constant()); maxX = Math.Max(0, maxX); }
                }
            }
            return new PointF(maxX, maxY);
        }
        /// <summary>
        /// Empty for non-linear shapes. By default, the endpoints sit at one quarter and three
        /// quarters of the data's x range, floored to multiples of prev. Example: x from 0 to 20
        /// with prev 2 gives 5→4 and 15→14.
        /// </summary>
        public List<PointF> GetSegmentPoints(SweepTable data, float prev) {
            if (!this.IsLinear()) { return new List<PointF>(); }
            List<PointF> segmentPoints = new List<PointF>();
            PointF mnXY = this.GetMinimumPoint(data, false);
            PointF mxXY = this.GetMaximumPoint(data, false);
            float range = mxXY.X - mnXY.X;
            float x1 = mnXY.X + (range / 4f);
            float x2 = mnXY.X + (3f * range / 4f);
            x1 = (float)Math.Floor(x1 / prev) * prev;
            x2 = (float)Math.Floor(x2 / prev) * prev;
            float range1 = range / 5f;
            // Stored slope points replace the defaults, sorted by X, only when they span more than
            // range/5 and lie strictly inside the data range. With the example above, they must
            // span more than 4.
            if (this.slopePoints.Count > 1) {
                float minusX = this.slopePoints[0].X;
                float maxX = this.slopePoints[1].X;
                if (minusX > maxX) {
                    maxX = minusX; minusX = this.slopePoints[1].X;
                }
                if (maxX - minusX > range1 && minusX > mnXY.X && maxX < mxXY.X) {
                    x1 = minusX; x2 = maxX;
                }
            }
            // The y values always come from the data's own fit, even when the x values were taken
            // from the stored slope points.
            LinearFit line = this.BuildLinearFunction(data);
            float y1 = line.Predict(x1);
            float y2 = line.Predict(x2);
            segmentPoints.Add(new PointF(x1, y1));
            segmentPoints.Add(new PointF(x2, y2));
            return segmentPoints;
        }
        /// <summary>
        /// Formats stored values as rounded strings, writing StringTable.GetString0() for any
        /// missing key. Its output keys match those of GetFormattedValues, so the two dictionaries
        /// line up entry by entry.
        /// </summary>
        public Dictionary<string, string> GetTextValues() {
            Dictionary<string, string> analyticInfo = new Dictionary<string, string>();
            if (this.IsLinear()) {
                if (this.DrawLine) {
                    // Output key 746 reads coefficient 137, 747 reads 138, and 748 reads 140. The
                    // pairing follows the segment order used in GetFormattedValues: first y,
                    // second y, difference, then the same for x, then slope.
                    analyticInfo[StringTable.GetString746()] = this.HasFourthCoefficient() ? (AcousticMath.RoundSignificant(this.Coefficients[StringTable.GetString137()])).ToString() : StringTable.GetString0();
                    analyticInfo[StringTable.GetString747()] = this.HasFifthCoefficient() ? (AcousticMath.RoundSignificant(this.Coefficients[StringTable.GetString138()])).ToString() : StringTable.GetString0();
                    analyticInfo[StringTable.GetString748()] = this.HasSixthCoefficient() ? (AcousticMath.RoundSignificant(this.Coefficients[StringTable.GetString140()])).ToString() : StringTable.GetString0();
                    analyticInfo[StringTable.GetString749()] = this.HasFirstCoefficient() ? (AcousticMath.RoundSignificant(this.Coefficients[StringTable.GetString135()])).ToString() : StringTable.GetString0();
                    analyticInfo[StringTable.GetString750()] = this.HasSecondCoefficient() ? (AcousticMath.RoundSignificant(this.Coefficients[StringTable.GetString136()])).ToString() : StringTable.GetString0();
                    analyticInfo[StringTable.GetString751()] = this.HasThirdCoefficient() ? (AcousticMath.RoundSignificant(this.Coefficients[StringTable.GetString139()])).ToString() : StringTable.GetString0();
                    analyticInfo[StringTable.GetString752()] = this.HasSlopeCoefficient() ? (AcousticMath.RoundSignificant(this.Coefficients[StringTable.GetString744()])).ToString() : StringTable.GetString0();
                }
                if (this.HasSlope) {
                    analyticInfo[StringTable.GetString753()] = this.HasFirstIntercept() ? (AcousticMath.RoundSignificant(this.BoundValues[StringTable.GetString247()])).ToString() : StringTable.GetString0();
                }
                if (this.HasIntercept) {
                    analyticInfo[StringTable.GetString754()] = this.HasSecondIntercept() ? (AcousticMath.RoundSignificant(this.BoundValues[StringTable.GetString304()])).ToString() : StringTable.GetString0();
                }
            } else {
                if (this.HasSlope) {
                    analyticInfo[StringTable.GetString755()] = this.HasFirstBound() ? (AcousticMath.RoundSignificant(this.BoundValues[StringTable.GetString135()])).ToString() : StringTable.GetString0();
                    analyticInfo[StringTable.GetString756()] = this.HasSecondBound() ? (AcousticMath.RoundSignificant(this.BoundValues[StringTable.GetString136()])).ToString() : StringTable.GetString0();
                }
                if (this.HasIntercept) {
                    analyticInfo[StringTable.GetString754()] = this.HasSecondIntercept() ? (AcousticMath.RoundSignificant(this.BoundValues[StringTable.GetString304()])).ToString() : StringTable.GetString0();
                }
                // The vertex entries depend on ShowIntercepts, not on the two flags, and only the
                // quadratic branch writes them.
                if (this.ShowIntercepts) {
                    analyticInfo[StringTable.GetString757()] = this.HasFirstInterceptValue() ? (AcousticMath.RoundSignificant(this.InterceptValues[StringTable.GetString247()])).ToString() : StringTable.GetString0();
                    analyticInfo[StringTable.GetString758()] = this.HasSecondInterceptValue() ? (AcousticMath.RoundSignificant(this.InterceptValues[StringTable.GetString304()])).ToString() : StringTable.GetString0();
                }
            }
            return analyticInfo;
        }
        /// <summary>
        /// Computes the same output keys from the data instead of the stored values, using the axis
        /// step as the grid for the segment endpoints.
        /// </summary>
        public Dictionary<string, string> GetFormattedValues(SweepTable data, AxisScale lm) {
            Dictionary<string, string> coefs = new Dictionary<string, string>();
            if (this.IsLinear()) {
                LinearFit pureLine = this.BuildLinearFunction(data);
                // In this branch GetSegmentPoints always returns two points, so indexing 0 and 1
                // below is in range.
                List<PointF> slopePts = this.GetSegmentPoints(data, lm.Step);
                if (this.DrawLine) {
                    coefs[StringTable.GetString746()] = (AcousticMath.RoundSignificant(slopePts[0].Y)).ToString();
                    coefs[StringTable.GetString747()] = (AcousticMath.RoundSignificant(slopePts[1].Y)).ToString();
                    coefs[StringTable.GetString748()] = (AcousticMath.RoundSignificant(slopePts[1].Y - slopePts[0].Y)).ToString();
                    coefs[StringTable.GetString749()] = (AcousticMath.RoundSignificant(slopePts[0].X)).ToString();
                    coefs[StringTable.GetString750()] = (AcousticMath.RoundSignificant(slopePts[1].X)).ToString();
                    coefs[StringTable.GetString751()] = (AcousticMath.RoundSignificant(slopePts[1].X - slopePts[0].X)).ToString();
                    coefs[StringTable.GetString752()] = (AcousticMath.RoundSignificant(pureLine.Slope())).ToString();
                }
                if (this.HasSlope) {
                    coefs[StringTable.GetString753()] = (AcousticMath.RoundSignificant(pureLine.XIntercept())).ToString();
                }
                if (this.HasIntercept) {
                    coefs[StringTable.GetString754()] = (AcousticMath.RoundSignificant(pureLine.Intercept())).ToString();
                }
            } else {
                QuadraticFit pureQuad = this.BuildQuadraticFunction(data);
                if (this.HasSlope) {
                    // Roots are written in Root1 and Root2 order, without OrderBounds, unlike the
                    // pairing used in ComputeSlopeError.
                    coefs[StringTable.GetString755()] = (AcousticMath.RoundSignificant(pureQuad.Root1())).ToString();
                    coefs[StringTable.GetString756()] = (AcousticMath.RoundSignificant(pureQuad.Root2())).ToString();
                }
                if (this.HasIntercept) {
                    coefs[StringTable.GetString754()] = (AcousticMath.RoundSignificant(pureQuad.Constant())).ToString();
                }
                if (this.ShowIntercepts) {
                    coefs[StringTable.GetString757()] = (AcousticMath.RoundSignificant(pureQuad.VertexPosition())).ToString();
                    coefs[StringTable.GetString758()] = (AcousticMath.RoundSignificant(pureQuad.ValueAtVertex())).ToString();
                }
            }
            return coefs;
        }
        /// <summary>
        /// Point lists are written as coordinate arrays from CurveGeometry.ToCoordinateArrays, the
        /// shape as its enum name, and dictionaries and flags as they are. Every key here must
        /// match one read in FromJson.
        /// </summary>
        public string ToJson() {
            return JsonConvert.SerializeObject(new Dictionary<string, object> {
                {StringTable.GetString759(), this.xVariable},
                {StringTable.GetString760(), this.yVariable},
                {StringTable.GetString761(), this.shape.ToString()},
                {StringTable.GetString762(), CurveGeometry.ToCoordinateArrays(this.graphPoints)},
                {StringTable.GetString763(), CurveGeometry.ToCoordinateArrays(this.secondaryPoints)},
                {StringTable.GetString764(), this.drawLine},
                {StringTable.GetString765(), this.coefficients},
                {StringTable.GetString766(), CurveGeometry.ToCoordinateArrays(this.slopePoints)},
                {StringTable.GetString767(), this.showIntercepts},
                {StringTable.GetString768(), this.interceptValues},
                {StringTable.GetString769(), this.boundValues},
                {StringTable.GetString770(), this.hasSlope},
                {StringTable.GetString771(), this.hasIntercept}
            });
        }
        public void FromJson(string jsonCMI) {
            // Deserializing into Dictionary<string, object> leaves nested JSON arrays and objects
            // as JArray and JObject, which the casts below rely on. Any missing key throws
            // KeyNotFoundException before later fields are set, leaving the instance partly
            // updated.
            Dictionary<string, object> obj = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonCMI);
            this.xVariable = obj[StringTable.GetString759()].ToString(); this.yVariable = obj[StringTable.GetString760()].ToString();
            // The shape name is parsed ignoring case, and an unknown name throws
            // ArgumentException.
            shape = (LineShape)Enum.Parse(typeof(LineShape), obj[StringTable.GetString761()].ToString(), true);
            // Each point array must hold at least two inner arrays, read as the x and y values.
            float[][] ptsArr = ((JArray)obj[StringTable.GetString762()]).ToObject<float[][]>();
            graphPoints = CurveGeometry.ToPoints(ptsArr[0], ptsArr[1]);
            ptsArr = ((JArray)obj[StringTable.GetString763()]).ToObject<float[][]>();
            secondaryPoints = CurveGeometry.ToPoints(ptsArr[0], ptsArr[1]);
            drawLine = Convert.ToBoolean(obj[StringTable.GetString764()]);
            coefficients = ((JObject)obj[StringTable.GetString765()]).ToObject<Dictionary<string, float>>();
            ptsArr = ((JArray)obj[StringTable.GetString766()]).ToObject<float[][]>();
            this.slopePoints = CurveGeometry.ToPoints(ptsArr[0], ptsArr[1]);
            showIntercepts = Convert.ToBoolean(obj[StringTable.GetString767()]);
            interceptValues = ((JObject)obj[StringTable.GetString768()]).ToObject<Dictionary<string, float>>();
            boundValues = ((JObject)obj[StringTable.GetString769()]).ToObject<Dictionary<string, float>>();
            hasSlope = Convert.ToBoolean(obj[StringTable.GetString770()]);
            hasIntercept = Convert.ToBoolean(obj[StringTable.GetString771()]);
        }
    }
}
