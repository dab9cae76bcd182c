/*
 * Animates a pendulum whose rope length follows the first session variable, and tabulates period
 * against length. BuildLayout creates an instrument in a hidden placeholder's area and clips the
 * rope to its drawn bounds. UpdateView shifts the rope and bob by an amount set from the length
 * ratio and stores the drawn length in pendulumLength, which UpdatePendulum reads. The render
 * hooks advance Count, and UpdatePendulum rotates the arm about the pivot by a cosine of elapsed
 * time. CloneTable computes the period for each swept length, and GetExtraValues derives two
 * values from the fitted line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Experiment;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;

namespace Experiments
{
    class SpringPendulumLab : ExperimentBase
    {
        public SpringPendulumLab(string name) : base(name)
        {
            // Length is multiplied by this factor in both period formulas, so a length of 20
            // counts as 0.2.
            lengthScale = 0.01f;
            IsReady = true;
        }
        float lengthScale;
        ScaleBase apparatus;
        RectangleF pivotBounds;
        RectangleF apparatusBounds;
        /// <summary>
        /// Drawn rope length in pixels, set by UpdateView.
        /// </summary>
        float pendulumLength;

        public override void BuildLayout()
        {
            apparatus = ApparatusDefinition.CreateInstrument(StringTable.GetString918());
            pivotBounds = Document.GetElementById(StringTable.GetString1100()).GetBounds2();
            apparatusBounds = Document.GetElementById(StringTable.GetString918()).GetBounds2();
            SvgElement rope = Document.GetElementById(StringTable.GetString1101());
            Document.GetElementById(StringTable.GetString918()).SetVisibility(false);
            RectangleF ropeBounds = rope.GetBounds2();
            // The clip stays at the rope's untransformed bounds, whichever way the rope is shifted
            // later.
            GraphicsPath clip = new GraphicsPath();
            clip.AddRectangle(ropeBounds);
            rope.ClipPath = clip;
            Annotations.Clear();
            Annotations.Add(apparatus.Canvas.GetRootElement());
            apparatus.RenderInBounds(apparatusBounds, ContentAlignment.MiddleCenter);
        }
        public override void UpdateView()
        {
            Document.GetRootElement().ResetComputedStyles();
            apparatus.Canvas.GetRootElement().ResetComputedStyles();
            // The first variable's value over its Max; the default 20/100 gives 0.2.
            float ratio = Graph.GetValueAt(0) / Graph.GetVariableAt(0).Max;
            SvgElement rope = Document.GetElementById(StringTable.GetString1101());
            rope.Attributes.Transform = null;
            rope.ResetComputedStyles();
            rope.GetBounds2();
            float height = rope.GetBounds2().Height;
            // The drawn length ranges from half the rope's height up to the full height. With
            // ratio 0.2 and height 200, length is 120 and both rope and bob move up by the offset
            // of 80.
            float length = ratio * height / 2f + height / 2f;
            float offset = height - length;
            Matrix ropeTransform = new Matrix();
            ropeTransform.Translate(0f, -offset);
            rope.Attributes.Transform = ropeTransform;
            Matrix bobTransform = new Matrix();
            bobTransform.Translate(0f, -offset);
            Document.GetElementById(StringTable.GetString1102()).Attributes.Transform = bobTransform;
            apparatus.RefreshDefault();
            pendulumLength = length;
        }
        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            List<LineShape> shapes = new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            pairs.Add(new KeyValuePair<string, string>(StringTable.GetString54(), StringTable.GetString1103()));
            Chart2 chart = new Chart2(pairs, shapes);
            chart.Items[0].DrawLine = false;
            chart.Items[0].ShowIntercepts = false;
            return chart;
        }
        public override SweepTable CloneTable()
        {
            SweepTable table = Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            // Reads gravity and the oscillation count from the session.
            float gravity = Graph.GetVariable(StringTable.GetString194()).Value;
            float oscillations = Graph.GetVariable(StringTable.GetString1104()).Value;
            for (int i = 0; i < steps; i++)
            {
                float length = table.GetResults()[StringTable.GetString54()][i];
                // For L = 20, 20·0.01/10 = 0.02 and 2π·√0.02 ≈ 0.889. The period is rounded before
                // use, so the squared column is the square of the rounded value.
                float period = AcousticMath.RoundSignificant(6.283185307179586 * Math.Sqrt((double)(length * lengthScale / gravity)));
                float total = period * oscillations;
                float squared = period * period;
                table.GetResults()[StringTable.GetString1105()][i] = total;
                // The first three result columns all receive the same total, period ×
                // oscillations.
                table.GetResults()[StringTable.GetString1106()][i] = total;
                table.GetResults()[StringTable.GetString724()][i] = total;
                table.GetResults()[StringTable.GetString1057()][i] = period;
                table.GetResults()[StringTable.GetString1103()][i] = squared;
            }
            return table;
        }
        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            // CloneTable reads the first column as its input length. The other five columns start
            // at zero and CloneTable fills them in.
            table.AddVariable(new ReadingItem(StringTable.GetString54(), StringTable.GetString1107(), StringTable.GetString1108(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1105(), StringTable.GetString1109(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1106(), StringTable.GetString1110(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString724(), StringTable.GetString1111(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1057(), StringTable.GetString1112(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1103(), StringTable.GetString1113(), StringTable.GetString1114(), 0f, ConstantGroup.None, false));
            table.SetMinValue(20f);
            table.SetMaxValue(100f);
            table.SetStepValue(20f);
            return table;
        }
        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // Length runs from 20 to 100 in steps of 1 and is the only variable added to
            // VariableNames. Amplitude defaults to 30, gravity to 10 and oscillations to 10.
            ReadingItem length = new ReadingItem(StringTable.GetString54(), StringTable.GetString1115(), StringTable.GetString1108(), 20f, ConstantGroup.None, false);
            length.Max = 100f;
            length.Min = 20f;
            length.Step = 1f;
            session.AddVariable(length);
            session.VariableNames.Add(length.Key);
            ReadingItem amplitude = new ReadingItem(StringTable.GetString728(), StringTable.GetString1116(), StringTable.GetString1117(), 30f, ConstantGroup.None, true);
            ReadingItem gravity = new ReadingItem(StringTable.GetString194(), StringTable.GetString1118(), StringTable.GetString1119(), 10f, ConstantGroup.Gravity, false);
            ReadingItem oscillations = new ReadingItem(StringTable.GetString1104(), StringTable.GetString1120(), StringTable.GetString0(), 10f, ConstantGroup.None, true);
            session.AddVariable(amplitude);
            session.AddVariable(gravity);
            session.AddVariable(oscillations);
            return session;
        }
        public override void OnBeforeRender()
        {
            Count = 0;
            UpdatePendulum();
        }
        public override void OnAfterRender()
        {
            Count += Scale;
            UpdatePendulum();
        }
        public override void OnResetting()
        {
            Count = 0;
            // Clears the arm's rotation so it is drawn without any swing.
            Document.GetElementById(StringTable.GetString1121()).Attributes.Transform = null;
        }
        private void UpdatePendulum()
        {
            // The instrument shows elapsed seconds.
            apparatus.CurrentValue = Count / 1000f;
            float amplitude = Graph.GetVariable(StringTable.GetString728()).Value;
            float gravity = Graph.GetVariable(StringTable.GetString194()).Value;
            float complement = 90f - amplitude;
            // pendulumLength·cos(90° − A) is pendulumLength·sin A. It is divided by pendulumLength
            // again below, so the drawn length cancels out of the angle.
            double horizontal = pendulumLength * Math.Cos(complement / 180f * 3.141592653589793);
            double period = 6.283185307179586 * Math.Sqrt((double)(Graph.GetValueAt(0) * lengthScale / gravity));
            double seconds = Count / 1000f;
            // At t = 0 this is acos(sin A) − 90 = −A. At a quarter period it is 0, and at half a
            // period it is +A. With amplitude 30 the arm swings between −30° and +30°.
            double angle = Math.Acos(horizontal * Math.Cos(6.283185307179586 * seconds / period) / pendulumLength) * 180d / 3.141592653589793 - 90d;
            SvgElement arm = Document.GetElementById(StringTable.GetString1121());
            Matrix rotation = new Matrix();
            // Rotates about the top-left corner of the pivot's bounds.
            rotation.RotateAt(Convert.ToSingle(angle), new PointF(pivotBounds.X, pivotBounds.Y));
            arm.Attributes.Transform = rotation;
        }
        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            SweepTable table = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(table);
            // The constant 39.478… equals (2π)², the factor that the squared-period column
            // carries. The fitted slope is divided into it, then the result is divided by 100 and
            // rounded.
            results[0] = AcousticMath.RoundSignificant(39.47841760435743 / fit.Slope() / 100d);
            // Key 1 holds fit.Invert(1), rounded.
            float intercept = AcousticMath.RoundSignificant((double)fit.Invert(1f));
            results[1] = intercept;
            return results;
        }
    }
}
