/*
 * Animates a block on a tilting incline, tied by a string over a pulley to a hanging weight, and
 * fills a sweep table of balancing masses. BuildLayout measures the SVG elements once and caches
 * bounds, wheel centres, the rotation pivot, the block's travel length and a pixel scale.
 * UpdateView calls ComputeLayout, which turns the current force balance into an acceleration and
 * the current angle and displacement into element positions, then moves the elements. The render
 * hooks call Advance, which steps the displacement forward using that acceleration, so
 * ComputeLayout and Advance share state through the acceleration and displacement fields.
 * CloneTable computes the balancing hanging mass for each swept angle, and GetExtraValues fits a
 * line through it.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Acoustics.Charting;
using Experiment;
using App.Text;
using Controls;
using App.Controls;

namespace Experiments {
    class InclinePlaneExperiment : ExperimentBase {
        /// <summary>
        /// Wheel elements are kept because their centres define where each string leaves the
        /// pulley.
        /// </summary>
        private SvgElement leftWheel;
        private SvgElement rightWheel;
        /// <summary>
        /// Line elements created in BuildLayout and re-ended on each UpdateView; one hangs the
        /// weight, one ties the block.
        /// </summary>
        private SvgElement weightString;
        private SvgElement blockString;
        private RectangleF pulleyBounds;
        private RectangleF weightBounds;
        private RectangleF blockBounds;
        private RectangleF inclineBounds;
        private RectangleF trackStartBounds;
        private RectangleF trackEndBounds;
        private RectangleF baseBounds;
        /// <summary>
        /// Centres of the two wheels in the unrotated drawing; ComputeLayout rotates their offsets
        /// from the pivot by the incline angle.
        /// </summary>
        private PointF leftWheelCenter;
        private PointF rightWheelCenter;
        /// <summary>
        /// Bottom-right corner of the base; the incline is rotated about it, and every rotated
        /// position is measured from it.
        /// </summary>
        private PointF pivot;
        private PointF weightPosition;
        private PointF weightStringEnd;
        private PointF blockStringStart;
        private PointF blockPosition;
        /// <summary>
        /// Horizontal distances from each wheel centre to the pivot, fixed at layout time.
        /// </summary>
        private float leftWheelOffsetX;
        private float rightWheelOffsetX;
        /// <summary>
        /// Pixels the block can slide: the gap between the two track markers minus the block's own
        /// width.
        /// </summary>
        private float travelLength;
        private float inclineHeight;
        /// <summary>
        /// travelLength / trackLength * 100, so ToPixels(d) comes out as d * travelLength /
        /// trackLength.
        /// </summary>
        private float scaleFactor;
        /// <summary>
        /// Signed: negative when the hanging weight pulls the block up the slope, positive when the
        /// block slides down; zero when friction holds it.
        /// </summary>
        private float acceleration;
        /// <summary>
        /// Pixels the block has moved from its start, kept in [0, travelLength] by Advance.
        /// </summary>
        private float displacement;
        /// <summary>
        /// Seconds since motion last started; reset whenever the block is stopped or reaches either
        /// end.
        /// </summary>
        private float elapsedSeconds;

        public InclinePlaneExperiment(string name)
                : base(name) {
            this.IsBusy = true;
        }

        public override void BuildLayout() {
            SvgElement pulley=this.Document.GetElementById(StringTable.GetString1252());
            SvgElement weight=this.Document.GetElementById(StringTable.GetString1154());
            SvgElement block=this.Document.GetElementById(StringTable.GetString1155());
            this.leftWheel=this.Document.GetElementById(StringTable.GetString1253());
            this.rightWheel=this.Document.GetElementById(StringTable.GetString1254());
            SvgElement incline=this.Document.GetElementById(StringTable.GetString1255());
            SvgElement trackStart=this.Document.GetElementById(StringTable.GetString1256());
            SvgElement trackEnd=this.Document.GetElementById(StringTable.GetString1257());
            SvgElement baseElement=this.Document.GetElementById(StringTable.GetString1258());
            // Track markers and base use transformed-path bounds so any transform already on them
            // is included in the measurement.
            this.trackStartBounds=trackStart.GetTransformedPath().GetBounds();
            this.trackEndBounds=trackEnd.GetTransformedPath().GetBounds();
            this.baseBounds=baseElement.GetTransformedPath().GetBounds();

            this.pulleyBounds=pulley.GetBounds2();
            this.weightBounds=weight.GetBounds2();
            this.blockBounds=block.GetBounds2();
            RectangleF leftWheelRect=this.leftWheel.GetTransformedPath().GetBounds();
            RectangleF rightWheelRect=this.rightWheel.GetTransformedPath().GetBounds();
            // Wheel centre is the midpoint of its transformed bounds.
            this.leftWheelCenter=new PointF(leftWheelRect.X + leftWheelRect.Width / 2, leftWheelRect.Y + leftWheelRect.Height / 2);
            this.rightWheelCenter=new PointF(rightWheelRect.X + rightWheelRect.Width / 2, rightWheelRect.Y + rightWheelRect.Height / 2);
            this.inclineBounds=incline.GetTransformedPath().GetBounds();
            // Example: track start right edge 100, track end left edge 460 and block width 60 give
            // a travel length of 300 px.
            this.travelLength=this.trackEndBounds.X - this.trackStartBounds.Right - this.blockBounds.Width;
            this.inclineHeight=this.inclineBounds.Height;
            // Both string elements are added to the document root, so their endpoints are in
            // document coordinates like the other cached points.
            this.weightString=ExperimentBase.AddOptionalBold(this.Document.GetRootElement(), false, StringTable.GetString823());
            this.blockString=ExperimentBase.AddOptionalBold(this.Document.GetRootElement(), false, StringTable.GetString823());
            this.weightString.SetAttribute(StringTable.GetString154(), 4, false);
            this.blockString.SetAttribute(StringTable.GetString154(), 4, false);
            // Bottom-right corner is used so the incline pivots about the foot of the base.
            this.pivot=new PointF(this.baseBounds.Right, this.baseBounds.Bottom);
            float trackLength=this.Graph.GetValue(StringTable.GetString54());
            // Example: travelLength 300 px and a track length value of 200 give scaleFactor 150,
            // so one track unit becomes 1.5 px.
            this.scaleFactor=this.travelLength / trackLength * 100;
            this.leftWheelOffsetX=this.pivot.X - this.leftWheelCenter.X;
            this.rightWheelOffsetX=this.pivot.X - this.rightWheelCenter.X;
            // The block starts at displacement 0, nearest the pulley side; Advance moves it from
            // there.
            this.displacement=0f;
            this.elapsedSeconds = 0f;
        }

        /// <summary>
        /// ComputeLayout must run first because the elements are placed at the points it stores.
        /// </summary>
        public override void UpdateView() {
            this.Document.GetRootElement().ResetComputedStyles();
            ComputeLayout();
            SvgElement incline=this.Document.GetElementById(StringTable.GetString1255());
            SvgElement weight=this.Document.GetElementById(StringTable.GetString1154());
            SvgElement block=this.Document.GetElementById(StringTable.GetString1155());
            float angle=this.Graph.GetValueByName(StringTable.GetString1079());
            // Each transform is cleared before rotating, scaling or aligning, so this frame's
            // change applies to the bare element rather than stacking on the last frame's
            // transform.
            incline.Attributes.Transform = null;
            incline.Rotate(angle, this.pivot, true);

            // Stretches the weight vertically with the hanging-mass setting: a normalized value of
            // 0 gives 0.4 and 1 gives 1.6.
            float weightScale = this.Graph.GetVariableByName(StringTable.GetString1126()).NormalizedValue() * 1.2f + 0.4f;
            weight.Attributes.Transform = null;
            weight.ScaleBy(1, weightScale, false);
            // TopCenter alignment hangs the weight from the string's lower end.
            weight.AlignTo(this.weightPosition, ContentAlignment.TopCenter, true);

            block.Attributes.Transform = null;
            block.AlignTo(this.blockPosition, ContentAlignment.MiddleCenter, false);

            // Only the block string's transform is cleared here; both strings get fresh endpoints
            // below.
            this.blockString.Attributes.Transform = null;
            ExperimentBase.SetLineEndpoints(this.weightString, this.weightPosition, this.weightStringEnd);
            ExperimentBase.SetLineEndpoints(this.blockString, this.blockPosition, this.blockStringStart);
        }

        /// <summary>
        /// Chooses the acceleration from the force balance, then derives the weight, string and
        /// block positions for the current angle and displacement.
        /// </summary>
        private void ComputeLayout() {
            float hangingMass = this.Graph.GetValue(StringTable.GetString1126());
            float blockMass = this.Graph.GetValue(StringTable.GetString1209());
            // Reset first, so the static case (neither inequality passes) leaves the acceleration
            // at zero.
            this.acceleration = 0;
            float staticFriction = this.FrictionForce(true);
            float kineticFriction = this.FrictionForce(false);
            float hangingWeight = this.HangingWeight();
            float slopeForce = this.SlopeForce();
            // The hanging weight must exceed slope force plus static friction to start the block
            // moving up; the reverse case needs slope force above hanging weight plus static
            // friction. Anything in between leaves the block at rest.
            if (hangingWeight > slopeForce)
            {
                if (hangingWeight > slopeForce + staticFriction)
                {
                    // Net force over total mass, with masses taken as grams. Negative sign means
                    // the block climbs, so Advance shrinks displacement and the weight, placed
                    // lower as displacement shrinks, descends.
                    this.acceleration = -(hangingWeight - slopeForce - kineticFriction) / (blockMass / 1000 + hangingMass / 1000);
                }
            }
            else if (slopeForce > hangingWeight + staticFriction)
            {
                // Example with the defaults (30°, block 320, weight 40, g 10, kinetic 0.005):
                // slope force 1.6, hanging weight 0.4, kinetic friction ≈ 0.0139, so a ≈ (1.6 −
                // 0.4 − 0.0139) / 0.36 ≈ 3.29.
                this.acceleration = (slopeForce - hangingWeight - kineticFriction) / (blockMass / 1000 + hangingMass / 1000);
            }

            float angleDegrees = this.Graph.GetValueByName(StringTable.GetString1079());
            float angle = Convert.ToSingle(angleDegrees * Math.PI / 180);
            // sin of the complement equals cos(angle), and cos of the complement equals
            // sin(angle), so the pairs below are the components of each wheel offset rotated by
            // the angle.
            float complement = Convert.ToSingle((90 - angleDegrees) * Math.PI / 180);
            float cosAngle = (float)Math.Cos(angle);
            float sinAngle = (float)Math.Sin(angle);
            float sinComplement = (float)Math.Sin(complement);
            float cosComplement = (float)Math.Cos(complement);
            // Vertical offsets are measured from the wheel centre to the pivot, matching the sign
            // convention of leftWheelOffsetX.
            float leftOffsetY = this.pivot.Y - this.leftWheelCenter.Y;
            float rightOffsetY = this.pivot.Y - this.rightWheelCenter.Y;
            // Rotated offset of the left wheel: rise = dx·sin + dy·cos, run = dx·cos − dy·sin.
            float leftRiseY = Convert.ToSingle(this.leftWheelOffsetX * sinAngle + leftOffsetY * sinComplement);
            float leftRunX = Convert.ToSingle(this.leftWheelOffsetX * cosAngle - leftOffsetY * cosComplement);
            float rightRiseY = Convert.ToSingle(this.rightWheelOffsetX * sinAngle + rightOffsetY * sinComplement);
            float rightRunX = Convert.ToSingle(this.rightWheelOffsetX * cosAngle - rightOffsetY * cosComplement);
            // Shifts the string's departure point around the pulley rim as it tilts: 0 at 0°, half
            // the pulley width on both axes at 90°.
            float pulleyShiftX = this.pulleyBounds.Width / 2 - Convert.ToSingle(this.pulleyBounds.Width / 2 * cosAngle);
            float pulleyShiftY = Convert.ToSingle(this.pulleyBounds.Width / 2 * sinAngle);

            // At angle 0 the run equals the offset, so X reduces to the left wheel centre. The Y
            // term adds inclineHeight plus the unused travel, so the weight hangs lowest at
            // displacement 0.
            this.weightPosition=new PointF(this.leftWheelCenter.X + this.leftWheelOffsetX - leftRunX - pulleyShiftX, this.leftWheelCenter.Y - leftRiseY + this.inclineHeight + (this.travelLength - this.displacement));
            // Upper end of the hanging string, directly above the weight.
            this.weightStringEnd=new PointF(this.weightPosition.X, this.leftWheelCenter.Y - leftRiseY + pulleyShiftY);
            // At angle 0 this point reduces exactly to the right wheel centre.
            this.blockStringStart = new PointF(this.rightWheelCenter.X + this.rightWheelOffsetX - rightRunX, this.rightWheelCenter.Y - rightRiseY + rightOffsetY);
            // Distance along the slope from the string start to the block centre: the gap to the
            // track start, plus half the block, plus the current displacement.
            float blockDistance = this.trackStartBounds.Right - this.rightWheelCenter.X + this.blockBounds.Width / 2 + this.displacement;
            // Steps that distance along the incline direction (cos, sin) from the string start.
            this.blockPosition = new PointF(this.blockStringStart.X + blockDistance * cosAngle, this.blockStringStart.Y + blockDistance * sinAngle);
        }

        /// <summary>
        /// Friction force in newtons, with mass taken as grams: m/1000 · g · cos(angle) ·
        /// coefficient. The flag picks the static or kinetic coefficient.
        /// </summary>
        private float FrictionForce(bool isStatic) {
            float blockMass=this.Graph.GetValueByName(StringTable.GetString1209());
            float angle=Convert.ToSingle(this.Graph.GetValueByName(StringTable.GetString1079()) * Math.PI / 180);
            float gravity=this.Graph.GetVariableByName(StringTable.GetString194()).Value;
            float coefficient=isStatic ? this.Graph.GetVariableByName(StringTable.GetString1130()).Value : this.Graph.GetVariableByName(StringTable.GetString1138()).Value;
            return Convert.ToSingle((blockMass / 1000) * gravity * Math.Cos(angle) * coefficient);
        }

        /// <summary>
        /// Weight of the hanging mass, again converting grams to kilograms.
        /// </summary>
        private float HangingWeight() {
            float hangingMass = this.Graph.GetValueByName(StringTable.GetString1126());
            float gravity = this.Graph.GetVariableByName(StringTable.GetString194()).Value;
            return Convert.ToSingle((hangingMass / 1000) * gravity);
        }

        /// <summary>
        /// Component of the block's weight along the slope: m/1000 · g · sin(angle).
        /// </summary>
        private float SlopeForce() {
            float blockMass=this.Graph.GetValueByName(StringTable.GetString1209());
            float angle=Convert.ToSingle(this.Graph.GetValueByName(StringTable.GetString1079()) * Math.PI / 180);
            float gravity=this.Graph.GetVariableByName(StringTable.GetString194()).Value;
            return Convert.ToSingle((blockMass / 1000) * gravity * Math.Sin(angle));
        }

        /// <summary>
        /// Converts a track distance to pixels using the ratio fixed in BuildLayout.
        /// </summary>
        private float ToPixels(float distance) {
            return distance * this.scaleFactor / 100;
        }

        protected override Chart2 CreateSeries() {
            List<KeyValuePair<string, string>> axes=new List<KeyValuePair<string, string>>();
            List<LineShape> shapes=new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            // Single linear series built from the sine column and the hanging-mass column filled
            // by CloneTable.
            axes.Add(new KeyValuePair<string, string>(StringTable.GetString1259(), StringTable.GetString1126()));
            return new Chart2(axes, shapes);
        }

        /// <summary>
        /// For each swept angle, stores the hanging mass at which slope force equals hanging weight
        /// plus static friction, i.e. m = M(sin − μ·cos), along with sin(angle).
        /// </summary>
        public override SweepTable CloneTable() {
            SweepTable table=this.Table.Clone();
            // Only the first column is read from the clone; the other two are overwritten in the
            // loop.
            table.FillFirstVariable();
            int steps= table.CountSteps();
            float friction=this.Graph.GetValue(StringTable.GetString1130());
            float blockMass=this.Graph.GetValue(StringTable.GetString1209());
            for (int i=0; i < steps; i++)
            {
                float angle=table.GetResults()[StringTable.GetString1079()][i];
                double sin=Math.Sin(angle * Math.PI / 180);
                double cos=Math.Cos(angle * Math.PI / 180);
                // Example: 15° with M 320 and μ 0.01 gives 320·(0.2588 − 0.0097) ≈ 79.7.
                double hangingMass=blockMass * (sin - friction * cos);
                table.GetResults()[StringTable.GetString1126()][i]=AcousticMath.RoundSignificant(hangingMass);
                table.GetResults()[StringTable.GetString1259()][i]=AcousticMath.RoundSignificant(sin);
            }
            return table;
        }

        protected override SweepTable CreateTable() {
            SweepTable table=new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.GetString1079(), StringTable.GetString1260(), StringTable.GetString1117(), 0, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1259(), StringTable.GetString1261(), StringTable.GetString0(), 0, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1126(), StringTable.GetString1219(), StringTable.GetString194(), 0, ConstantGroup.None, false));

            // Sweep settings for the angle column: 15 to 45 in steps of 10.
            table.SetMinValue(15);
            table.SetMaxValue(45);
            table.SetStepValue(10);
            return table;
        }

        /// <summary>
        /// Only angle and hanging mass go into VariableNames; the other items are added without
        /// being listed there.
        /// </summary>
        protected override ExperimentSession CreateGraph() {
            ExperimentSession session=new ExperimentSession();

            ReadingItem angle=new ReadingItem(StringTable.GetString1079(), StringTable.GetString1260(), StringTable.GetString1117(), 30, ConstantGroup.None, false);
            angle.Max = 80;
            angle.Min = 0;
            angle.Step = 1;
            session.AddVariable(angle);
            session.VariableNames.Add(angle.Key);

            ReadingItem hangingMass=new ReadingItem(StringTable.GetString1126(), StringTable.GetString1262(), StringTable.GetString194(), 40, ConstantGroup.None, false);
            hangingMass.Max = 500;
            hangingMass.Min = 10;
            hangingMass.Step = 1;
            session.AddVariable(hangingMass);
            session.VariableNames.Add(hangingMass.Key);

            ReadingItem gravity=new ReadingItem(StringTable.GetString194(), StringTable.GetString1118(), StringTable.GetString1119(), 10, ConstantGroup.Gravity, false);
            ReadingItem staticFriction=new ReadingItem(StringTable.GetString1130(), StringTable.GetString1137(), StringTable.GetString0(), 0.01f, ConstantGroup.None, false);
            ReadingItem kineticFriction=new ReadingItem(StringTable.GetString1138(), StringTable.GetString1139(), StringTable.GetString0(), 0.005f, ConstantGroup.None, false);
            ReadingItem blockMass=new ReadingItem(StringTable.GetString1209(), StringTable.GetString1220(), StringTable.GetString194(), 320, ConstantGroup.None, false);
            // Track length feeds scaleFactor in BuildLayout, so changing its default changes the
            // pixel scale of motion.
            ReadingItem trackLength=new ReadingItem(StringTable.GetString54(), StringTable.GetString1263(), StringTable.GetString1108(), 200, ConstantGroup.None, true);

            session.AddVariable(trackLength);
            session.AddVariable(staticFriction);
            session.AddVariable(kineticFriction);
            session.AddVariable(gravity);
            session.AddVariable(blockMass);
            return session;
        }

        /// <summary>
        /// Restarts motion from displacement 0 and takes the first step straight away.
        /// </summary>
        public override void OnBeforeRender() {
            this.Count = 0;
            this.displacement = 0f;
            this.elapsedSeconds = 0f;
            this.Advance();
        }

        /// <summary>
        /// Count accumulates Scale per frame; Advance reads Scale as milliseconds.
        /// </summary>
        public override void OnAfterRender() {
            this.Count += this.Scale;
            this.Advance();
        }

        /// <summary>
        /// Zeroes time but keeps displacement, so the block stays where it is.
        /// </summary>
        public override void OnResetting() {
            this.Count = 0;
            this.elapsedSeconds = 0f;
        }

        /// <summary>
        /// Moves the block by one frame of uniformly accelerated motion.
        /// </summary>
        private void Advance() {
            // With zero acceleration the clock is held at zero, so motion that later starts begins
            // from rest.
            if (this.acceleration == 0)
            {
                this.elapsedSeconds = 0f;
                return;
            }

            this.elapsedSeconds += this.Scale / 1000f;
            // Adds s(t) − s(t − dt) = ½a(2t − dt)dt, scaled by 100 and then to pixels. Example: a
            // 3.29, dt 0.05 s, first step t 0.05 gives ½·3.29·0.05·0.05·100 ≈ 0.41 track units.
            this.displacement += this.ToPixels(0.5f * this.acceleration * (2 * this.elapsedSeconds - this.Scale / 1000f) * (this.Scale / 1000f) * 100);
            // Clamped to the track, so negative steps from 0 stay at 0.
            this.displacement = Math.Min(this.travelLength, this.displacement);
            this.displacement = Math.Max(0, this.displacement);
            // Reaching either end resets the clock, so the next motion restarts from zero speed.
            if (this.displacement == 0 || this.displacement == this.travelLength)
            {
                this.elapsedSeconds = 0f;
            }
        }

        /// <summary>
        /// Fits a line through a freshly computed table and returns its rounded slope under key 0.
        /// </summary>
        public override Dictionary<int, float> GetExtraValues() {
            Dictionary<int, float> results=new Dictionary<int, float>();
            SweepTable table=this.CloneTable();
            LinearFit fit=this.Series.Items[0].BuildLinearFunction(table);
            results[0]=AcousticMath.RoundSignificant(fit.Slope());
            return results;
        }
    }
}
