/*
 * Animates a ball rolling down a ramp from a chosen start length while an instrument shows the
 * elapsed time, and fills a sweep table of times and speeds. BuildLayout sizes and rotates the
 * ramp for the fixed angle, moves the stop to the foot of the ramp and places the timer. The
 * render hooks advance Count and call Advance, which derives rolled distance and timer value from
 * it. UpdateView then places the ball from that distance. CloneTable computes time, average speed
 * and final speed for each swept length with the same 5/7·g·sin acceleration as the animation.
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
    class SlidingBlockExperiment : ExperimentBase {
        /// <summary>
        /// Instrument created in BuildLayout and drawn in the hidden slot's bounds; Advance writes
        /// elapsed seconds into it.
        /// </summary>
        private ScaleBase timer;
        private RectangleF ballBounds;
        private RectangleF rampBounds;
        private RectangleF tableBounds;
        private RectangleF timerBounds;
        private PointF pivot;
        private PointF ballPosition;
        /// <summary>
        /// Ramp length in pixels, chosen so the ramp descends exactly to the stop's bottom edge.
        /// </summary>
        private float rampLength;
        /// <summary>
        /// Distance rolled so far, in the same units as the start length.
        /// </summary>
        private float distance;

        public SlidingBlockExperiment(string name)
                : base(name) {
            this.IsReady = true;
        }

        /// <summary>
        /// The angle is read once here, so the ramp geometry is fixed at layout time.
        /// </summary>
        public override void BuildLayout() {
            SvgElement ball=this.Document.GetElementById(StringTable.GetString1264());
            SvgElement ramp=this.Document.GetElementById(StringTable.GetString1255());
            SvgElement table=this.Document.GetElementById(StringTable.GetString1265());
            SvgElement stop=this.Document.GetElementById(StringTable.GetString1266());
            SvgElement pivotElement=this.Document.GetElementById(StringTable.GetString1267());
            SvgElement timerSlot=this.Document.GetElementById(StringTable.GetString918());
            this.pivot=pivotElement.GetCenter();
            this.ballBounds=ball.GetBounds2();
            this.rampBounds=ramp.GetBounds2();
            this.tableBounds=table.GetBounds2();
            RectangleF stopBounds=stop.GetBounds2();

            float angleDegrees=this.Graph.GetVariable(StringTable.GetString1079()).Value;
            float angle=Convert.ToSingle(angleDegrees * Math.PI / 180);
            // Vertical drop from the pivot to the bottom of the stop; dividing by sin(angle) gives
            // the slanted length. Example: 100 px at 20° gives ≈ 292 px.
            float height=stopBounds.Bottom - this.pivot.Y;
            this.rampLength=Convert.ToSingle(height / Math.Sin(angle));
            ramp.Attributes.Width = this.rampLength;
            ramp.Attributes.X = this.pivot.X;
            // The ramp is laid flat from the pivot, centred on it vertically, before rotating
            // about the pivot.
            ramp.Attributes.Y = this.pivot.Y - this.rampBounds.Height / 2;
            ramp.Rotate(angleDegrees, this.pivot, true);

            // Horizontal run height/tan(angle) from the pivot, plus half the ball width and a
            // further half-width scaled by sin(angle), so the stop sits where the ball meets it.
            float stopX=this.ballBounds.Width / 2 + Convert.ToSingle(this.ballBounds.Width * 0.5f * Math.Sin(angle)) + this.pivot.X + Convert.ToSingle(height / Math.Tan(angleDegrees * Math.PI / 180));
            stop.AlignTo(new PointF(stopX, stopBounds.Y), ContentAlignment.TopLeft, true);
            this.timerBounds = timerSlot.GetBounds2();
            // The slot only supplies bounds; the real instrument is rendered there instead.
            timerSlot.SetVisibility(false);
            this.timer = ApparatusDefinition.CreateInstrument(StringTable.GetString918());
            SvgElement timerRoot=this.timer.Canvas.GetRootElement();
            this.timer.RenderInBounds(this.timerBounds, ContentAlignment.MiddleCenter);
            this.Annotations = new List<SvgElement>();
            // The timer's root is added as an annotation so it is drawn with the experiment.
            this.Annotations.Add(timerRoot);
        }

        public override void UpdateView() {
            ComputeBallPosition();
            this.Document.GetElementById(StringTable.GetString1264()).AlignTo(this.ballPosition, ContentAlignment.MiddleCenter, true);
            this.timer.RefreshDefault();
        }

        /// <summary>
        /// Converts the start length and rolled distance into the ball centre on the tilted ramp.
        /// </summary>
        private void ComputeBallPosition() {
            float totalLength=this.Graph.GetVariable(StringTable.GetString54()).Value;
            float angle=Convert.ToSingle(this.Graph.GetVariable(StringTable.GetString1079()).Value * Math.PI / 180);
            // The ball starts `length` units before the ramp's end and moves down by the rolled
            // distance. Example: ramp 400, length 60, distance 0 gives position 340.
            float position=totalLength - this.Graph.GetValueByName(StringTable.GetString745()) + this.distance;

            // Capped at the ramp's end, so the ball stops there however long time runs.
            position=Math.Min(position, totalLength);
            position=this.ToPixels(position);

            // Lifts the centre off the ramp's centre line by half the ball plus half the ramp's
            // thickness.
            float lift=this.ballBounds.Height / 2 + this.rampBounds.Height / 2;
            PointF contact=new PointF(this.pivot.X + position * Convert.ToSingle(Math.Cos(angle)), this.pivot.Y + position * Convert.ToSingle(Math.Sin(angle)));
            // (sin, −cos) is perpendicular to the ramp direction (cos, sin), so the ball sits on
            // the ramp's upper face.
            this.ballPosition=new PointF(contact.X + Convert.ToSingle(lift * Math.Sin(angle)), contact.Y - Convert.ToSingle(lift * Math.Cos(angle)));
        }

        private float ComputeAcceleration() {
            float angle=Convert.ToSingle(this.Graph.GetVariable(StringTable.GetString1079()).Value * Math.PI / 180);
            // Acceleration of a uniform solid sphere rolling without slipping, g·sin(angle)·5/7.
            return this.Graph.GetVariableByName(StringTable.GetString194()).Value * (float)Math.Sin(angle) * 5 / 7;
        }

        private float ToPixels(float value) {
            float totalLength=this.Graph.GetVariable(StringTable.GetString54()).Value;
            // Maps the ramp-length value onto the pixel ramp. Example: 340 of 400 gives 0.85 of
            // rampLength.
            return value / totalLength * this.rampLength;
        }

        protected override Chart2 CreateSeries() {
            List<KeyValuePair<string, string>> axes=new List<KeyValuePair<string, string>>();
            List<LineShape> shapes=new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            axes.Add(new KeyValuePair<string, string>(StringTable.GetString724(), StringTable.GetString125()));

            Chart2 chart= new Chart2(axes, shapes);
            // Only the plotted points are shown; no line or intercepts are drawn for this series.
            chart.Items[0].DrawLine = false;
            chart.Items[0].ShowIntercepts = false;
            return chart;
        }

        /// <summary>
        /// For each swept start length, computes roll time, average speed and final speed under
        /// constant acceleration from rest.
        /// </summary>
        public override SweepTable CloneTable() {
            SweepTable table=this.Table.Clone();
            table.FillFirstVariable();
            int steps= table.CountSteps();

            float gravity=this.Graph.GetValue(StringTable.GetString194());
            float angle=Convert.ToSingle(this.Graph.GetValue(StringTable.GetString1079()) * Math.PI / 180);
            float acceleration=gravity * (float)Math.Sin(angle) * 5 / 7;
            for (int i=0; i < steps; i++)
            {
                float length=table.GetResults()[StringTable.GetString745()][i];
                // From s = ½at² with s divided by 100. Example: g 10 at 20° gives a ≈ 2.443, and
                // length 60 gives t = √(0.6·2/2.443) ≈ 0.701.
                float time=(float)Math.Sqrt(length / 100f * 2 / acceleration);
                float averageSpeed=length / time;
                // Starting from rest under constant acceleration, final speed is twice the
                // average: 60/0.701 ≈ 85.6, so ≈ 171.2.
                float finalSpeed=2 * averageSpeed;
                table.GetResults()[StringTable.GetString1268()][i]=AcousticMath.RoundSignificant(averageSpeed);
                table.GetResults()[StringTable.GetString125()][i]=AcousticMath.RoundSignificant(finalSpeed);
                table.GetResults()[StringTable.GetString724()][i]=AcousticMath.RoundSignificant(time);
            }
            return table;
        }

        protected override SweepTable CreateTable() {
            SweepTable table=new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.GetString745(), StringTable.GetString1269(), StringTable.GetString1108(), 0, ConstantGroup.None, false));

            table.AddVariable(new ReadingItem(StringTable.GetString724(), StringTable.GetString1145(), StringTable.GetString44(), 0, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1268(), StringTable.GetString1270(), StringTable.GetString1271(), 0, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString125(), StringTable.GetString1270(), StringTable.GetString1271(), 0, ConstantGroup.None, false));

            // Sweep settings for the length column: 60 to 140 in steps of 20.
            table.SetMinValue(60);
            table.SetMaxValue(140);
            table.SetStepValue(20);
            return table;
        }

        protected override ExperimentSession CreateGraph() {
            ExperimentSession session=new ExperimentSession();

            ReadingItem length=new ReadingItem(StringTable.GetString745(), StringTable.GetString1269(), StringTable.GetString1108(), 60, ConstantGroup.None, false);
            length.Max = 400;
            length.Min = 50;
            length.Step = 1;
            session.AddVariable(length);
            session.VariableNames.Add(length.Key);

            ReadingItem gravity=new ReadingItem(StringTable.GetString194(), StringTable.GetString1118(), StringTable.GetString1119(), 10, ConstantGroup.Gravity, false);
            // Angle default 20; BuildLayout and CloneTable read this item, so it sets both the
            // ramp tilt and the computed times.
            ReadingItem angle=new ReadingItem(StringTable.GetString1079(), StringTable.GetString1272(), StringTable.GetString1117(), 20, ConstantGroup.None, true);
            ReadingItem rampLengthItem=new ReadingItem(StringTable.GetString54(), StringTable.GetString1273(), StringTable.GetString1108(), 400, ConstantGroup.None, true);
            session.AddVariable(rampLengthItem);
            session.AddVariable(gravity);
            session.AddVariable(angle);
            return session;
        }

        /// <summary>
        /// Restarts the roll and refreshes timer and distance before drawing.
        /// </summary>
        public override void OnBeforeRender() {
            this.Count = 0;
            this.distance=0f;
            this.Advance();
        }

        public override void OnAfterRender() {
            this.Count += this.Scale;
            this.Advance();
        }

        /// <summary>
        /// Clears time and distance but does not touch the timer's displayed value until Advance
        /// runs again.
        /// </summary>
        public override void OnResetting() {
            this.Count = 0;
            this.distance=0f;
        }

        /// <summary>
        /// Recomputes distance from total elapsed time rather than adding steps, so it matches ½at²
        /// exactly at each Count.
        /// </summary>
        private void Advance() {
            this.timer.CurrentValue = this.Count / 1000f;
            double acceleration=ComputeAcceleration();
            float seconds=this.Count / 1000f;
            // Times 100 to match the length units used in ComputeBallPosition and CloneTable.
            this.distance=Convert.ToSingle(0.5 * acceleration * seconds * seconds * 100);
        }

        /// <summary>
        /// Fits a line through the computed table and returns its rounded slope under key 0.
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
