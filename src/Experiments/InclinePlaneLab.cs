/*
 * Animates a block pulled along a track, with an instrument showing the pull, and tabulates
 * friction against normal force. BuildLayout places a rotated instrument over the anchor, measures
 * how far the track may shift and saves the instrument's transform. UpdateView later reapplies
 * that saved transform plus the current shift, so BuildLayout must run first. The render hooks
 * advance Count, and UpdateDisplacement turns it into a distance from the acceleration, which
 * stays zero while static friction holds. CloneTable derives mass, normal force and friction for
 * each swept added mass, and GetExtraValues returns the slope of the line fitted through the
 * chart's columns.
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
    class InclinePlaneLab : ExperimentBase
    {
        public InclinePlaneLab(string name) : base(name)
        {
            IsBusy = true;
        }
        ScaleBase apparatus;
        RectangleF anchorBounds;
        /// <summary>
        /// Largest pixel shift allowed for the track. UpdateView caps the drawn offset here.
        /// </summary>
        float maxOffset;
        /// <summary>
        /// Distance travelled, in the units of the track-length variable. ToPixelOffset maps it to
        /// pixels.
        /// </summary>
        float displacement;
        /// <summary>
        /// Instrument transform captured after it was rotated and aligned. UpdateView clones it
        /// each frame as the base for the shift.
        /// </summary>
        Matrix apparatusTransform;

        public override void BuildLayout()
        {
            SvgElement anchor = Document.GetElementById(StringTable.GetString924());
            SvgElement track = Document.GetElementById(StringTable.GetString1122());
            SvgElement stop = Document.GetElementById(StringTable.GetString1123());
            anchorBounds = anchor.GetBounds2();
            apparatus = ApparatusDefinition.CreateInstrument(StringTable.GetString924());
            Dictionary<string, object> settings = new Dictionary<string, object>();
            // These options are passed once at build time. The second one takes the gravity value
            // current at that moment.
            settings[StringTable.GetString217()] = 10f;
            settings[StringTable.GetString1124()] = Graph.GetValue(StringTable.GetString194());
            apparatus.ApplyOptions(settings);
            SvgElement apparatusRoot = apparatus.Canvas.GetRootElement();
            Annotations.Add(apparatusRoot);
            // The instrument is first fitted to the anchor's width. It is then turned -90° about
            // its own centre and only then aligned, so the final position is set after the turn.
            apparatus.Canvas.RenderFitted(0f, anchorBounds.Width, ContentAlignment.TopLeft);
            RectangleF rootBounds = apparatusRoot.GetTransformedPath().GetBounds();
            PointF center = new PointF(rootBounds.X + rootBounds.Width / 2f, rootBounds.Y + rootBounds.Height / 2f);
            // The target is the anchor's centre nudged 8 px left and 5 px down.
            PointF target = new PointF(anchorBounds.X + anchorBounds.Width / 2f - 8f, anchorBounds.Y + anchorBounds.Height / 2f + 5f);
            apparatusRoot.Rotate(-90f, center, true);
            apparatusRoot.AlignTo(target, ContentAlignment.MiddleCenter, true);
            anchor.SetVisibility(false);
            // The gap between the right edges of the track and the stop bounds the slide.
            maxOffset = (track.GetTransformedPath().GetBounds().Right - stop.GetTransformedPath().GetBounds().Right) * 1f;
            apparatusTransform = apparatusRoot.Attributes.Transform;
        }
        public override void UpdateView()
        {
            Document.GetRootElement().ResetComputedStyles();
            Document.ResetTransform();
            SvgElement weights = Document.GetElementById(StringTable.GetString1125());
            SvgElement track = Document.GetElementById(StringTable.GetString1122());
            float addedMass = Graph.GetValueByName(StringTable.GetString1126());
            // The scale is 0.2 plus 1.3 per unit of normalized value; a normalized value of 0.5
            // gives 0.85. The weights are hidden only when the added mass is exactly zero.
            float weightScale = Graph.GetVariableByName(StringTable.GetString1126()).NormalizedValue() * 1.3f + 0.2f;
            if (addedMass == 0f)
            {
                weights.SetVisibility(false);
            }
            else
            {
                weights.SetVisibility(true);
                weights.Attributes.Transform = null;
                weights.ScaleBy(1f, weightScale, true);
            }
            float gravity = Graph.GetVariable(StringTable.GetString194()).Value;
            // The pull is divided by gravity and the instrument shows it ×1000. A pull of 2 with g
            // 10 gives 200.
            float reading = Graph.GetValueByName(StringTable.GetString1127()) / gravity;
            apparatus.CurrentValue = reading * 1000f;
            apparatus.RefreshDefault();
            // Scales displacement by maxOffset/track length. With track length 200, a displacement
            // of 50 is a quarter of maxOffset, and any larger result is capped at maxOffset.
            float offset = Math.Min(ToPixelOffset(displacement), maxOffset);
            track.Attributes.Transform = null;
            Matrix shift = new Matrix();
            shift.Translate(offset, 0f);
            track.Attributes.PrependTransform(shift);
            // Cloning keeps the saved matrix unchanged. Appending the shift moves the instrument
            // with the track without losing its rotation and placement.
            Matrix apparatusMatrix = apparatusTransform.Clone();
            apparatusMatrix.Multiply(shift, MatrixOrder.Append);
            apparatus.Canvas.GetRootElement().Attributes.Transform = apparatusMatrix;
            shift.Dispose();
        }
        private float ToPixelOffset(float distance)
        {
            float trackLength = Graph.GetVariable(StringTable.GetString54()).Value;
            return distance / trackLength * maxOffset;
        }
        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            List<LineShape> shapes = new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            // Pairs the column CloneTable fills with normal force with the one it fills with
            // friction.
            pairs.Add(new KeyValuePair<string, string>(StringTable.GetString1128(), StringTable.GetString1127()));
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
            float gravity = Graph.GetValue(StringTable.GetString194());
            float blockMass = Graph.GetValue(StringTable.GetString1129());
            float staticCoefficient = Graph.GetValue(StringTable.GetString1130());
            for (int i = 0; i < steps; i++)
            {
                // With block mass 120 and added mass 200, mass is 320 and normal force is
                // 320·10/1000 = 3.2. Friction is then 0.35·3.2 = 1.12.
                float addedMass = table.GetResults()[StringTable.GetString1126()][i];
                float mass = blockMass + addedMass;
                float normalForce = mass * gravity / 1000f;
                float friction = staticCoefficient * normalForce;
                table.GetResults()[StringTable.GetString52()][i] = AcousticMath.RoundSignificant((double)mass);
                table.GetResults()[StringTable.GetString1128()][i] = AcousticMath.RoundSignificant((double)normalForce);
                table.GetResults()[StringTable.GetString1127()][i] = AcousticMath.RoundSignificant((double)friction);
            }
            return table;
        }
        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            // CloneTable reads the first column as its input, added mass. The other three columns
            // start at zero and CloneTable fills them in.
            table.AddVariable(new ReadingItem(StringTable.GetString1126(), StringTable.GetString1131(), StringTable.GetString194(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString52(), StringTable.GetString1132(), StringTable.GetString194(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1128(), StringTable.GetString1133(), StringTable.GetString1134(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1127(), StringTable.GetString1135(), StringTable.GetString1134(), 0f, ConstantGroup.None, false));
            table.SetMinValue(0f);
            table.SetMaxValue(800f);
            table.SetStepValue(200f);
            return table;
        }
        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // Added mass runs from 0 to 1000 in steps of 1, and pull from 0 to 5 in steps of 0.05;
            // both go into VariableNames. The constants default to static 0.35, kinetic 0.2, block
            // mass 120, gravity 10 and track length 200.
            ReadingItem addedMass = new ReadingItem(StringTable.GetString1126(), StringTable.GetString1136(), StringTable.GetString194(), 0f, ConstantGroup.None, false);
            addedMass.Max = 1000f;
            addedMass.Min = 0f;
            addedMass.Step = 1f;
            session.AddVariable(addedMass);
            session.VariableNames.Add(addedMass.Key);
            ReadingItem pullForce = new ReadingItem(StringTable.GetString1127(), StringTable.GetString1135(), StringTable.GetString1134(), 0f, ConstantGroup.None, false);
            pullForce.Max = 5f;
            pullForce.Min = 0f;
            pullForce.Step = 0.05f;
            session.AddVariable(pullForce);
            session.VariableNames.Add(pullForce.Key);
            ReadingItem gravity = new ReadingItem(StringTable.GetString194(), StringTable.GetString1118(), StringTable.GetString1119(), 10f, ConstantGroup.Gravity, false);
            ReadingItem staticFriction = new ReadingItem(StringTable.GetString1130(), StringTable.GetString1137(), StringTable.GetString0(), 0.35f, ConstantGroup.None, false);
            ReadingItem kineticFriction = new ReadingItem(StringTable.GetString1138(), StringTable.GetString1139(), StringTable.GetString0(), 0.2f, ConstantGroup.None, false);
            ReadingItem blockMass = new ReadingItem(StringTable.GetString1129(), StringTable.GetString1140(), StringTable.GetString194(), 120f, ConstantGroup.None, true);
            ReadingItem trackLength = new ReadingItem(StringTable.GetString54(), StringTable.GetString1141(), StringTable.GetString1108(), 200f, ConstantGroup.None, true);
            session.AddVariable(blockMass);
            session.AddVariable(staticFriction);
            session.AddVariable(kineticFriction);
            session.AddVariable(gravity);
            session.AddVariable(trackLength);
            return session;
        }
        /// <summary>
        /// Returns the coefficient times total mass times gravity /1000. With the defaults and no
        /// added mass, the static value is 0.35·120·10/1000 = 0.42.
        /// </summary>
        private float FrictionForce(bool useStatic = true)
        {
            float blockMass = Graph.GetVariable(StringTable.GetString1129()).Value;
            float addedMass = Graph.GetValueByName(StringTable.GetString1126());
            float gravity = Graph.GetVariable(StringTable.GetString194()).Value;
            return (useStatic ? Graph.GetVariable(StringTable.GetString1130()).Value : Graph.GetVariable(StringTable.GetString1138()).Value) * (blockMass + addedMass) * gravity / 1000f;
        }
        private float Acceleration()
        {
            float staticFriction = FrictionForce(true);
            float pullForce = Graph.GetValueByName(StringTable.GetString1127());
            // The block stays put while static friction is at least the pull. Otherwise the net
            // force uses the kinetic coefficient. With the defaults and pull 1, a = (1 −
            // 0.24)/0.12 ≈ 6.33.
            if (staticFriction >= pullForce)
            {
                return 0f;
            }
            float blockMass = Graph.GetVariable(StringTable.GetString1129()).Value;
            float addedMass = Graph.GetValueByName(StringTable.GetString1126());
            float mass = blockMass + addedMass;
            float kineticFriction = FrictionForce(false);
            return (pullForce - kineticFriction) / (mass / 1000f);
        }
        public override void OnBeforeRender()
        {
            Count = 0;
            // Clears the motion before recomputing, so the first frame starts at rest.
            displacement = 0f;
            UpdateDisplacement();
        }
        public override void OnAfterRender()
        {
            Count += Scale;
            UpdateDisplacement();
        }
        public override void OnResetting()
        {
            Count = 0;
            displacement = 0f;
        }
        private void UpdateDisplacement()
        {
            float acceleration = Acceleration();
            float seconds = Count / 1000f;
            // The ×100 puts the distance into track units. With a ≈ 6.33 after 1 s it gives ≈
            // 316.7, more than the 200 track, so UpdateView caps the drawn shift at maxOffset.
            displacement = 0.5f * acceleration * seconds * seconds * 100f;
        }
        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            // The result under key 0 is the slope of a line fitted through a freshly computed
            // table.
            SweepTable table = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(table);
            results[0] = AcousticMath.RoundSignificant((double)fit.Slope());
            return results;
        }
    }
}
