/*
 * Animates a weight whose vertical vibration grows the closer the mass setting is to a resonant
 * mass computed from frequency, length, density and gravity. BuildLayout measures the SVG elements
 * once, stores anchor points and draws a path from a start point over two post tops to a
 * stretchable element. Each frame, UpdateView refreshes the amplitude through ComputeAmplitude and
 * redraws from shared animation state, which OnAfterRender advances: the plate first swings open
 * to its limit, then the weight bounces. CreateTable, CloneTable and GetExtraValues turn a
 * frequency sweep into mass and frequency-squared columns and one fitted result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;
using Experiment;
using static System.Math;

namespace Experiments
{
    class PendulumExperiment2 : ExperimentBase
    {
        /// <summary>
        /// Degrees added to openAngle per OnAfterRender call; with openAngleMax 50 the limit is
        /// reached on the 13th call (12 × 4 = 48, then 52 clamps to 50).
        /// </summary>
        private float openStep;
        private float openAngleMax;
        /// <summary>
        /// Either +1 or -1; it multiplies vibrationStep so the weight rises or falls, and
        /// OnAfterRender flips it at a bound.
        /// </summary>
        private int vibrationDirection;
        private float vibrationStep;
        /// <summary>
        /// Full-scale vibration height; ComputeAmplitude scales it by how close the mass is to
        /// resonance.
        /// </summary>
        private float maxAmplitude;
        private float amplitude;
        /// <summary>
        /// Lowest vibration allowed; BuildLayout sets it to minus the gap between the weight's
        /// bottom and the left post's bottom, so at this value the two bottoms line up.
        /// </summary>
        private float vibrationFloor;

        private PointF startCenter;
        private PointF cornerCenter1;
        private PointF cornerCenter2;
        private RectangleF stretchBounds;
        private PointF stretchTop;
        private PointF weightOrigin;
        private PointF leftTop;
        private PointF rightTop;
        private SvgElement stringPath;
        private PointF panelLocation;
        private PointF plateLocation;
        /// <summary>
        /// Bottom-left corner of the plate after it is moved beside the left post; UpdateView
        /// rotates the plate about it.
        /// </summary>
        private PointF pivot;

        /// <summary>
        /// Animation state shared by OnBeforeRender, OnAfterRender, OnResetting and UpdateView.
        /// </summary>
        private float openAngle;
        private bool plateVisible;
        private float vibration;
        private bool isOpen;
        private bool isResonant;

        public PendulumExperiment2(string name) : base(name)
        {
            // 设置默认变量
            openStep = 4f;
            openAngleMax = 50f;
            vibrationDirection = 1;
            vibrationStep = 2;
            maxAmplitude = 15;
            amplitude = 1f;
            vibrationFloor = -1;
            IsReady = true;
        }

        public override void BuildLayout()
        {
            var stretch = Document.GetElementById(StringTable.jlg());
            var leftPost = Document.GetElementById(StringTable.juf());
            var rightPost = Document.GetElementById(StringTable.jug());
            var plate = Document.GetElementById(StringTable.juh());
            var panel = Document.GetElementById(StringTable.jui());
            var weight = Document.GetElementById(StringTable.jrm());
            var root = Document.GetRootElement();
            startCenter = Document.GetElementById(StringTable.juj()).GetCenter();
            cornerCenter1 = Document.GetElementById(StringTable.juk()).GetCenter();
            cornerCenter2 = Document.GetElementById(StringTable.jul()).GetCenter();

            stretchBounds = stretch.GetBounds2();
            // Anchor at the horizontal centre of the stretch element, 2 units below its top edge,
            // where the drawn path ends.
            stretchTop = new PointF(stretchBounds.X + stretchBounds.Width / 2, stretchBounds.Y + 2);

            RectangleF leftBounds = leftPost.GetBounds2();
            RectangleF rightBounds = rightPost.GetBounds2();
            weightOrigin = weight.GetBounds2().Location;
            vibrationFloor = -(leftBounds.Bottom - weight.GetBounds2().Bottom);
            leftTop = new PointF(leftBounds.X + leftBounds.Width / 2, leftBounds.Y);
            rightTop = new PointF(rightBounds.X + rightBounds.Width / 2, rightBounds.Y);
            // The path runs from the start point over both post tops to the first corner, curves
            // to the second corner and ends at the stretch anchor; these points stay fixed, so the
            // path is built only here.
            SvgPathBuilder path = new SvgPathBuilder(startCenter);
            path.LineTo(leftTop, true);
            path.LineTo(rightTop, true);
            path.LineTo(cornerCenter1, true);
            path.CurveTo(cornerCenter2, true);
            path.LineTo(stretchTop, true);
            stringPath = root.AddChildFromXml(string.Format(StringTable.jum(), path.ToString(), StringTable.izq(), 2), -1);

            RectangleF panelBounds = panel.GetBounds2();
            RectangleF plateBounds = plate.GetBounds2();
            // Keeps the plate's horizontal offset from the panel so both move together to the left
            // post's right edge.
            float plateOffset = plateBounds.X - panelBounds.X;

            panelLocation = new PointF(leftBounds.Right, panelBounds.Y);
            panel.AlignTo(panelLocation, ContentAlignment.TopLeft, true);
            plateLocation = new PointF(leftBounds.Right + plateOffset, plateBounds.Y);
            plate.AlignTo(plateLocation, ContentAlignment.TopLeft, true);
            // The pivot is read from the transformed path after the AlignTo above, so it follows
            // the plate's new position.
            plateBounds = plate.GetTransformedPath().GetBounds();
            pivot = new PointF(plateBounds.X, plateBounds.Bottom);
        }

        public override void UpdateView()
        {
            // Runs first, so amplitude, vibrationStep and isResonant match the current settings
            // before OnAfterRender next uses them.
            ComputeAmplitude();
            Document.GetRootElement().ResetComputedStyles();
            var stretch = Document.GetElementById(StringTable.jlg());
            var plate = Document.GetElementById(StringTable.juh());
            var panel = Document.GetElementById(StringTable.jui());
            var weight = Document.GetElementById(StringTable.jrm());
            // Vertical scale from the mass variable's normalized value: 0 gives 0.4 and 1 gives
            // 1.2.
            float stretchScale = Graph.GetVariable(StringTable.GetString52()).NormalizedValue() * 0.8f + 0.4f;
            // Each transform is cleared before scaling, aligning or rotating, so these steps start
            // from the bare element instead of building on the previous frame's.
            stretch.Attributes.Transform = null;
            stretch.ScaleBy(1f, stretchScale, false);
            panel.Attributes.Transform = null;
            plate.Attributes.Transform = null;
            panel.AlignTo(panelLocation, ContentAlignment.TopLeft, true);
            plate.AlignTo(plateLocation, ContentAlignment.TopLeft, true);
            plate.Rotate(-openAngle, pivot, true);
            plate.SetVisibility(plateVisible);
            // Subtracting vibration moves the weight up for positive values and down toward
            // vibrationFloor for negative ones.
            weight.AlignTo(new PointF(weightOrigin.X, weightOrigin.Y - vibration), ContentAlignment.TopLeft, true);
        }

        private void ComputeAmplitude()
        {
            // 参数定义
            float mass = Graph.GetValue(StringTable.GetString52());
            float density = Graph.GetValue(StringTable.GetString127());
            float length = Graph.GetValue(StringTable.GetString54());
            float frequency = Graph.GetValue(StringTable.jre());
            float gravity = Graph.GetValue(StringTable.GetString194());
            float tolerance = Graph.GetValue(StringTable.jcu());

            // Rearranges frequency = sqrt(m·gravity/density)/(2·length) for m, times 1000. With
            // the defaults 512, 0.3, 0.0004 and 10 this gives 307.2² × 0.0004 / 10 × 1000 ≈
            // 3774.9.
            float resonantMass = (float) Pow(frequency * 2 * length, 2) * density / gravity * 1000;
            // Tolerance is a percentage: the default 1 gives an allowance of about 37.7 for that
            // resonant mass.
            float allowance = resonantMass * tolerance / 100;
            // Amplitude falls linearly with the mass error, would reach zero at ten allowances,
            // and is floored at 5% of maxAmplitude. An error of one allowance gives 0.9 × 15 =
            // 13.5; the default mass 50 is about 98.7 allowances off, so the floor applies and
            // amplitude is 0.75.
            amplitude = Max(0.05f, 1 - Abs(resonantMass - mass) / (allowance * 10)) * maxAmplitude;
            // Step grows with amplitude but is at least 2; at amplitude 0.75 a single step already
            // passes the top and is clamped.
            vibrationStep = Max(2f, amplitude / 3f);
            // Resonance means the mass is within one allowance; OnAfterRender then lets the weight
            // drop below zero.
            isResonant = Abs(resonantMass - mass) <= allowance;
        }

        protected override Chart2 CreateSeries()
        {
            // One linear fit pairing the mass column with the jun column, which CloneTable fills
            // with frequency squared.
            List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
            List<LineShape> shapes = new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            axes.Add(new KeyValuePair<string, string>(StringTable.GetString52(), StringTable.jun()));
            return new Chart2(axes, shapes);
        }

        public override SweepTable CloneTable()
        {
            // Works on a clone; after FillFirstVariable the loop reads each frequency from the jre
            // column and writes the two derived columns.
            SweepTable table = Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            float density = Graph.GetValue(StringTable.GetString127());
            float length = Graph.GetValue(StringTable.GetString54());
            float gravity = Graph.GetValue(StringTable.GetString194());
            for (int i = 0; i < steps; i++)
            {
                float frequency = table.GetResults()[StringTable.jre()][i];
                // Same resonant-mass formula as ComputeAmplitude, with (2·f·length)² expanded; at
                // f = 128 and the defaults: 4 × 16384 × 0.09 × 0.0004 / 10 × 1000 ≈ 235.9.
                float resonantMass = frequency * frequency * 4 * length * length * density / gravity * 1000;
                table.GetResults()[StringTable.GetString52()][i] = AcousticMath.RoundSignificant(resonantMass);
                // Stores f²; the computed mass is proportional to it, so the two columns lie on a
                // straight line through the origin.
                table.GetResults()[StringTable.jun()][i] = AcousticMath.RoundSignificant(frequency * frequency);
            }

            return table;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.jre(), StringTable.juo(), StringTable.jup(), 0, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString52(), StringTable.jnh(), StringTable.GetString194(), 0, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.jun(), StringTable.juq(), StringTable.jur(), 0, Experiment.ConstantGroup.None, false));

            // Frequency sweep from 128 to 512 in steps of 128.
            table.SetMinValue(128);
            table.SetMaxValue(512);
            table.SetStepValue(128);
            return table;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // Frequency starts at 512 within 100–1000, and mass at 50 within 1–4000; only these
            // two are added to VariableNames.
            ReadingItem frequency = new ReadingItem(StringTable.jre(), StringTable.juo(), StringTable.jup(), 512, Experiment.ConstantGroup.None, false);
            frequency.Max = 1000;
            frequency.Min = 100;
            frequency.Step = 1f;
            session.AddVariable(frequency);
            session.VariableNames.Add(frequency.Key);
            ReadingItem mass = new ReadingItem(StringTable.GetString52(), StringTable.jnh(), StringTable.GetString194(), 50, Experiment.ConstantGroup.None, false);
            mass.Max = 4000;
            mass.Min = 1;
            mass.Step = 1f;
            session.AddVariable(mass);
            session.VariableNames.Add(mass.Key);
            // Length, density, gravity and tolerance are registered without VariableNames entries;
            // only gravity uses ConstantGroup.Gravity.
            ReadingItem length = new ReadingItem(StringTable.GetString54(), StringTable.jus(), StringTable.GetString52(), 0.3f, Experiment.ConstantGroup.None, true);
            ReadingItem density = new ReadingItem(StringTable.GetString127(), StringTable.jut(), StringTable.juu(), 0.0004f, Experiment.ConstantGroup.None, false);
            ReadingItem gravity = new ReadingItem(StringTable.GetString194(), StringTable.jkz(), StringTable.jla(), 10, Experiment.ConstantGroup.Gravity, false);
            ReadingItem tolerance = new ReadingItem(StringTable.jcu(), StringTable.juv(), StringTable.GetString180(), 1f, Experiment.ConstantGroup.None, false);

            session.AddVariable(length);
            session.AddVariable(density);
            session.AddVariable(gravity);
            session.AddVariable(tolerance);
            return session;
        }

        public override void OnResetting()
        {
            // Stops sound and returns the plate angle, weight and bounce direction to their start;
            // the plate stays hidden until OnBeforeRender shows it.
            StopSound();
            openAngle = 0;
            plateVisible = false;
            // 清零计数
            vibration = 0;
            vibrationDirection = 1;
        }

        public override void OnBeforeRender()
        {
            PreloadSound(StringTable.juw());

            // Starts a run with the plate shown and closed; vibrationDirection is not reset here.
            isOpen = false;
            openAngle = 0;
            plateVisible = true;

            vibration = 0;
        }

        public override void OnAfterRender()
        {
            openAngle += openStep;
            openAngle = Math.Min(openAngleMax, openAngle);
            // The exact comparison holds because Min returns openAngleMax itself once the sum
            // passes it.
            isOpen = openAngle == openAngleMax;
            // The sound plays only on the frame the limit is first reached: plateVisible is still
            // true then and is cleared just after, so later frames skip it.
            if (isOpen && plateVisible)
            {
                PlaySound(StringTable.juw(), false);
            }
            plateVisible = !isOpen;

            if (isOpen)
            {
                // Once open, the weight moves one step per frame; at amplitude 13.5 with step 4.5
                // it climbs 4.5, 9, 13.5, is held at 13.5 on the next frame and turns down.
                vibration += vibrationStep * vibrationDirection;
                vibration = Math.Max(vibrationFloor, vibration);
                // Off resonance the weight bounces between 0 and amplitude. At resonance this
                // reversal is skipped, so on the way down it keeps falling until the clamp above
                // holds it at vibrationFloor; it stays there, since only passing amplitude
                // reverses direction.
                if (vibration < 0 && !isResonant)
                {
                    vibration = 0;
                    vibrationDirection = -1 * vibrationDirection;
                }
                else if (vibration > amplitude)
                {
                    vibration = amplitude;
                    vibrationDirection = -1 * vibrationDirection;
                }
            }
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            // Fits a line to the cloned sweep and converts its slope. If the slope is f² per unit
            // mass, CloneTable's formula makes it gravity / (4·length²·density·1000), and the
            // result equals density × 1000, which is 0.4 with the defaults.
            var table = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(table);
            float length = Graph.GetValue(StringTable.GetString54());
            float result = Graph.GetValue(StringTable.GetString194()) / (4 * length * length * fit.Slope());
            results[0] = AcousticMath.RoundSignificant(result);

            return results;
        }
    }
}
