/*
 * Animates a weight hanging from a rope wound on a wheel and tabulates its fall. BuildLayout
 * caches the bounds of the weight, wheel and rope, clips the rope and places an instrument in the
 * holder's area; UpdateView reads those cached bounds, so BuildLayout must run first. The render
 * hooks advance Count by Scale, and UpdateMotion turns the elapsed milliseconds into the height
 * left and the wheel angle, which UpdateView then draws. CloneTable computes five results for each
 * swept mass with the same acceleration formula as Acceleration, and GetExtraValues fits a line
 * through the chart's pair of columns.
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
    class DampedOscillatorLab : ExperimentBase
    {
        public DampedOscillatorLab(string name) : base(name)
        {
            IsReady = true;
        }
        ScaleBase apparatus;
        RectangleF wheelBounds;
        RectangleF weightBounds;
        RectangleF ropeBounds;
        PointF wheelCenter;
        /// <summary>
        /// Pixel distance matching the whole height. BuildLayout sets it, and ToPixelOffset scales
        /// by it.
        /// </summary>
        float travel;
        float floorY;
        /// <summary>
        /// Remaining height, in the units of the height variable. ResetMotion sets it to the full
        /// height, and UpdateMotion lowers it but never below zero.
        /// </summary>
        float heightLeft;
        /// <summary>
        /// Wheel rotation in degrees, passed to Rotate about wheelCenter.
        /// </summary>
        float wheelAngle;

        public override void BuildLayout()
        {
            SvgElement weight = Document.GetElementById(StringTable.GetString1125());
            SvgElement wheel = Document.GetElementById(StringTable.GetString1142());
            SvgElement rope = Document.GetElementById(StringTable.GetString1101());
            SvgElement holder = Document.GetElementById(StringTable.GetString918());
            wheelBounds = wheel.GetBounds2();
            wheelCenter = wheel.GetCenter();
            weightBounds = weight.GetBounds2();
            ropeBounds = rope.GetBounds2();
            // The floor line lies below the wheel by the wheel's height plus the weight's height.
            // travel is then the signed distance from the weight's bottom to that line.
            floorY = wheelBounds.Bottom + wheelBounds.Height + weightBounds.Height;
            travel = weightBounds.Bottom - floorY;
            GraphicsPath clip = new GraphicsPath();
            // The clip column is as wide as the weight and starts at the wheel's centre. Rope
            // shifted above the axle is therefore not drawn.
            clip.AddRectangle(new RectangleF(weightBounds.X, wheelCenter.Y, weightBounds.Width, weightBounds.Bottom));
            rope.ClipPath = clip;
            // Starting at the full height lets the first UpdateView draw the weight at its start
            // position.
            ResetMotion();
            RectangleF holderBounds = holder.GetBounds2();
            // The holder's bounds are read before it is hidden, so the instrument can take its
            // place.
            holder.SetVisibility(false);
            apparatus = ApparatusDefinition.CreateInstrument(StringTable.GetString918());
            SvgElement apparatusRoot = apparatus.Canvas.GetRootElement();
            apparatus.RenderInBounds(holderBounds, ContentAlignment.MiddleCenter);
            // Replaces any earlier annotations with a new list holding only the instrument's root.
            Annotations = new List<SvgElement>();
            Annotations.Add(apparatusRoot);
        }
        private void ResetMotion()
        {
            float height = Graph.GetVariable(StringTable.GetString122()).Value;
            heightLeft = height;
            wheelAngle = 0f;
        }
        private float ToPixelOffset(float distance)
        {
            // Maps a distance onto pixels by travel/height. For example, height 280 and travel 140
            // give 0.5 px per unit, so heightLeft 280 maps to 140 px and 0 maps to 0.
            float height = Graph.GetVariable(StringTable.GetString122()).Value;
            return distance / height * travel;
        }
        public override void UpdateView()
        {
            Document.GetRootElement().ResetComputedStyles();
            Document.ResetTransform();
            SvgElement weight = Document.GetElementById(StringTable.GetString1125());
            SvgElement wheel = Document.GetElementById(StringTable.GetString1142());
            SvgElement rope = Document.GetElementById(StringTable.GetString1101());
            // With the full height left, drop equals travel. As heightLeft falls to zero, drop
            // shrinks to zero and the weight returns to its drawn bounds.
            float drop = ToPixelOffset(heightLeft);
            Graph.GetValueByName(StringTable.GetString52());
            // The vertical scale grows by 0.2 per unit of normalized value. A normalized value of
            // 0.5 gives 1.1.
            float weightScale = Graph.GetVariableByName(StringTable.GetString52()).NormalizedValue() * 0.2f + 1f;
            weight.Attributes.Transform = null;
            weight.ScaleBy(1f, weightScale, false);
            // This is negative when the weight is stretched. For height 40 and scale 1.1 it is -4,
            // which raises the top by the extra 4 px.
            float growth = weightBounds.Height - weightScale * weightBounds.Height;
            PointF weightPosition = new PointF(weightBounds.X, weightBounds.Y - drop + growth);
            weight.AlignTo(weightPosition, ContentAlignment.TopLeft, true);
            rope.Attributes.Transform = null;
            // The rope uses the same drop and growth as the weight, so it stays attached to the
            // weight's top.
            PointF ropePosition = new PointF(ropeBounds.X, ropeBounds.Y - drop + growth);
            rope.AlignTo(ropePosition, ContentAlignment.TopLeft, true);
            // Each transform is cleared before it is reapplied, so scales and rotations do not
            // pile up from frame to frame.
            wheel.Attributes.Transform = null;
            wheel.Rotate(wheelAngle, wheelCenter, true);
            apparatus.RefreshDefault();
        }
        protected override Chart2 CreateSeries()
        {
            // Creates a single linear series that shows points only, with no line and no
            // intercepts. GetExtraValues fits a line through the same series.
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            List<LineShape> shapes = new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            pairs.Add(new KeyValuePair<string, string>(StringTable.GetString1057(), StringTable.GetString1143()));
            Chart2 chart = new Chart2(pairs, shapes);
            chart.Items[0].DrawLine = false;
            chart.Items[0].ShowIntercepts = false;
            return chart;
        }
        public override SweepTable CloneTable()
        {
            // Rebuilds every row from the current constants. Masses and the wheel mass are divided
            // by 1000 and the height by 100 before use.
            SweepTable table = Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            float gravity = Graph.GetValue(StringTable.GetString194());
            float wheelMass = Graph.GetValue(StringTable.GetString127()) / 1000f;
            float radius = Graph.GetValue(StringTable.GetString1128());
            float height = Graph.GetValue(StringTable.GetString122()) / 100f;
            for (int i = 0; i < steps; i++)
            {
                float mass = table.GetResults()[StringTable.GetString52()][i] / 1000f;
                // Uses the defaults g 10, wheel mass 2000 → 2 and mass 50 → 0.05. That gives a =
                // 10·0.1/2.1 ≈ 0.476, and with height 2.8, t² ≈ 11.76 and t ≈ 3.43. Tension is
                // 0.05·(10−0.476) ≈ 0.476, and the angular value is 0.476/0.1 = 4.76.
                float acceleration = gravity * (2f * mass / (wheelMass + 2f * mass));
                float timeSquared = 2f * height / acceleration;
                float time = (float)Math.Sqrt((double)timeSquared);
                float angularAcceleration = acceleration / radius;
                float tension = mass * (gravity - acceleration);
                table.GetResults()[StringTable.GetString724()][i] = AcousticMath.RoundSignificant((double)time);
                table.GetResults()[StringTable.GetString1144()][i] = AcousticMath.RoundSignificant((double)timeSquared);
                table.GetResults()[StringTable.GetString728()][i] = AcousticMath.RoundSignificant((double)acceleration);
                table.GetResults()[StringTable.GetString1057()][i] = AcousticMath.RoundSignificant((double)tension);
                table.GetResults()[StringTable.GetString1143()][i] = AcousticMath.RoundSignificant((double)angularAcceleration);
            }
            return table;
        }
        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            // CloneTable reads the first column as its input. The other five columns start at zero
            // and CloneTable fills them in.
            table.AddVariable(new ReadingItem(StringTable.GetString52(), StringTable.GetString1131(), StringTable.GetString194(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString724(), StringTable.GetString1145(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1144(), StringTable.GetString1146(), StringTable.GetString1114(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString728(), StringTable.GetString1147(), StringTable.GetString1119(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1057(), StringTable.GetString1148(), StringTable.GetString1134(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1143(), StringTable.GetString1149(), StringTable.GetString1150(), 0f, ConstantGroup.None, false));
            table.SetMinValue(50f);
            table.SetMaxValue(300f);
            table.SetStepValue(50f);
            return table;
        }
        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // Mass is adjustable from 50 to 500 in steps of 1 and is the only variable added to
            // VariableNames. The other four keep their defaults: gravity 10, height 280, radius
            // 0.1 and wheel mass 2000.
            ReadingItem mass = new ReadingItem(StringTable.GetString52(), StringTable.GetString1136(), StringTable.GetString194(), 50f, ConstantGroup.None, false);
            mass.Max = 500f;
            mass.Min = 50f;
            mass.Step = 1f;
            session.AddVariable(mass);
            session.VariableNames.Add(mass.Key);
            ReadingItem gravity = new ReadingItem(StringTable.GetString194(), StringTable.GetString1118(), StringTable.GetString1119(), 10f, ConstantGroup.Gravity, true);
            ReadingItem height = new ReadingItem(StringTable.GetString122(), StringTable.GetString1151(), StringTable.GetString1108(), 280f, ConstantGroup.None, true);
            ReadingItem radius = new ReadingItem(StringTable.GetString1128(), StringTable.GetString1152(), StringTable.GetString52(), 0.1f, ConstantGroup.None, true);
            ReadingItem wheelMass = new ReadingItem(StringTable.GetString127(), StringTable.GetString1153(), StringTable.GetString194(), 2000f, ConstantGroup.None, true);
            session.AddVariable(height);
            session.AddVariable(radius);
            session.AddVariable(wheelMass);
            session.AddVariable(gravity);
            return session;
        }
        private float Acceleration()
        {
            // Uses the same formula as CloneTable but reads the live mass. With the defaults it
            // returns about 0.476.
            float wheelMass = Graph.GetVariable(StringTable.GetString127()).Value / 1000f;
            float mass = Graph.GetValueByName(StringTable.GetString52()) / 1000f;
            return Graph.GetVariable(StringTable.GetString194()).Value * (2f * mass / (wheelMass + 2f * mass));
        }
        public float ComputeDecayRatio()
        {
            float acceleration = Acceleration();
            float radius = Graph.GetVariable(StringTable.GetString1128()).Value;
            // Acceleration divided by radius, about 4.76 with the defaults. UpdateMotion uses this
            // value for the wheel's spin.
            return acceleration / radius;
        }
        public override void OnBeforeRender()
        {
            // Resets before recomputing, so the first frame matches Count 0.
            Count = 0;
            ResetMotion();
            UpdateMotion();
        }
        public override void OnAfterRender()
        {
            Count += Scale;
            UpdateMotion();
        }
        public override void OnResetting()
        {
            Count = 0;
            ResetMotion();
        }
        private void UpdateMotion()
        {
            float radius = Graph.GetVariable(StringTable.GetString1128()).Value;
            float acceleration = Acceleration();
            float seconds = Count / 1000f;
            // The ×100 puts the fall into height units, matching CloneTable's /100. With a ≈ 0.476
            // and 2 s elapsed, fallen ≈ 95.2, so heightLeft ≈ 184.8 out of 280.
            float fallen = 0.5f * acceleration * seconds * seconds * 100f;
            float height = Graph.GetVariable(StringTable.GetString122()).Value;
            heightLeft = Math.Max(0f, height - fallen);
            float angularAcceleration = ComputeDecayRatio();
            // This is the angle in degrees after unwinding the full height: 280/(0.1·100) = 28 rad
            // ≈ 1604°. The uncapped angle ½αt² reaches it when ½at²·100 equals the height, so the
            // wheel stops at the moment the weight reaches zero height.
            float maxAngle = Convert.ToSingle(height * 180f / 3.141592653589793 / (radius * 100f));
            wheelAngle = Convert.ToSingle(Math.Min((double)maxAngle, 0.5f * angularAcceleration * seconds * seconds * 180f / 3.141592653589793));
            // The instrument shows elapsed seconds.
            apparatus.CurrentValue = Count / 1000f;
        }
        public override Dictionary<int, float> GetExtraValues()
        {
            // Fits a line through a freshly computed table. It returns radius divided by the
            // fitted slope, rounded, under key 0.
            Dictionary<int, float> results = new Dictionary<int, float>();
            SweepTable table = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(table);
            float radius = Graph.GetValue(StringTable.GetString1128());
            results[0] = AcousticMath.RoundSignificant((double)(radius / fit.Slope()));
            return results;
        }
    }
}
