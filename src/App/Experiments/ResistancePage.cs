/*
 * Models a bridge with two branches. One branch is a known resistance in series with a
 * probe-selected wire part, and that wire part is shunted by a second resistance. The other branch
 * is a wire split by a slider. A meter reads the voltage difference between the two junctions,
 * divided by a meter resistance. BuildLayout must run before UpdateView. It captures bounds, adds
 * grids, creates the meter and two fixed scales, and sets the scales once. UpdateView moves the
 * probe and slider markers and shows the reading that RenderEmpty or RenderLocked set. CloneTable
 * computes, for each swept probe length, the slider split at which the two junction voltages
 * match, and GetExtraValues fits the split quotient against 1/probe length.
 */
using System.Collections.Generic;
using System.Drawing;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;
using Experiment;
using Experiments;

namespace App.Experiments
{
    internal class ResistancePage : ChartSeries
    {
        private SvgElement sliderMarker;
        private SvgElement probeMarker;
        private SvgElement lockOverlay;
        private SvgElement sliderLine;
        private SvgElement probeLine;
        private RectangleF meterBounds;
        private RectangleF leftScaleBounds;
        private RectangleF rightScaleBounds;
        private RectangleF firstWireBounds;
        private RectangleF lowerWireBounds;
        private RectangleF sliderBounds;
        private RectangleF upperWireBounds;
        private RectangleF probeBounds;
        private RectangleF sourceBounds;
        private PointF sourceCenter;
        private PointF sliderPivot;
        private PointF probePivot;
        private Text2 sourceLabel;
        private SvgElement lowerGrid;
        private SvgElement upperGrid;
        private RandomScale meter;
        private LogLabelAxis leftScale;
        private LogLabelAxis rightScale;
        /// <summary>
        /// Pixel width of the lower wire. UpdateView also uses it to place the probe on the upper
        /// wire.
        /// </summary>
        private float wireWidth;
        private PointF probePosition;
        private PointF sliderPosition;
        /// <summary>
        /// The meter value, set only by RenderEmpty and RenderLocked.
        /// </summary>
        private float reading;

        public ResistancePage(string name) : base(name)
        {
        }

        public override void BuildLayout()
        {
            SvgElement meterArea = Document.GetElementById(StringTable.jdm());
            SvgElement leftScaleArea = Document.GetElementById(StringTable.kgc());
            SvgElement rightScaleArea = Document.GetElementById(StringTable.kgd());
            SvgElement firstWire = Document.GetElementById(StringTable.kev());
            SvgElement lowerWire = Document.GetElementById(StringTable.kew());
            sliderMarker = Document.GetElementById(StringTable.kex());
            SvgElement source = Document.GetElementById(StringTable.keg());
            SvgElement sliderPivotElement = Document.GetElementById(StringTable.kez());
            SvgElement upperWire = Document.GetElementById(StringTable.kfa());
            probeMarker = Document.GetElementById(StringTable.kfb());
            SvgElement probePivotElement = Document.GetElementById(StringTable.kfc());
            lockOverlay = Document.GetElementById(StringTable.GetString300());
            SvgElement root = Document.GetRootElement();
            sliderLine = ExperimentBase.AddOptionalBold(root, false, StringTable.kfd());
            sliderLine.SetAttribute(StringTable.GetString154(), 5, false);
            probeLine = ExperimentBase.AddOptionalBold(root, false, StringTable.kge());
            probeLine.SetAttribute(StringTable.GetString154(), 5, false);
            meterArea.SetVisibility(false);
            lowerWire.SetVisibility(false);
            leftScaleArea.SetVisibility(false);
            rightScaleArea.SetVisibility(false);
            upperWire.SetVisibility(false);
            meterBounds = meterArea.GetBounds2();
            leftScaleBounds = leftScaleArea.GetBounds2();
            rightScaleBounds = rightScaleArea.GetBounds2();
            firstWireBounds = firstWire.GetBounds2();
            lowerWireBounds = lowerWire.GetBounds2();
            sliderBounds = sliderMarker.GetTransformedPath().GetBounds();
            upperWireBounds = upperWire.GetBounds2();
            probeBounds = probeMarker.GetTransformedPath().GetBounds();
            sourceBounds = source.GetTransformedPath().GetBounds();
            sourceCenter = new PointF(sourceBounds.X + sourceBounds.Width / 2f, sourceBounds.Y + sourceBounds.Height / 2f);
            sliderPivot = sliderPivotElement.GetCenter();
            probePivot = probePivotElement.GetCenter();
            sourceLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
            float emf = Graph.GetVariable(StringTable.jtt()).RoundedValue();
            sourceLabel.Text = emf.ToString() + StringTable.GetString126();
            sourceLabel.AlignTo(sourceCenter, ContentAlignment.MiddleCenter, true);
            // Grids over both hidden wires' bounds, added once.
            lowerGrid = root.AddChildFromXml(GridAxis.BuildGridPath(lowerWireBounds, StringTable.GetString0(), false, 5, 100), -1);
            upperGrid = root.AddChildFromXml(GridAxis.BuildGridPath(upperWireBounds, StringTable.GetString0(), false, 5, 100), -1);
            meter = (RandomScale)ApparatusDefinition.CreateInstrument(StringTable.jdm());
            leftScale = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.jdx());
            rightScale = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.jdx());
            meter.RenderInBounds(meterBounds, ContentAlignment.MiddleCenter);
            leftScale.RenderInBounds(leftScaleBounds, ContentAlignment.MiddleCenter);
            rightScale.RenderInBounds(rightScaleBounds, ContentAlignment.MiddleCenter);
            Annotations.Add(meter.Canvas.GetRootElement());
            Annotations.Add(leftScale.Canvas.GetRootElement());
            Annotations.Add(rightScale.Canvas.GetRootElement());
            // Both scales are set only here, from the known and shunt resistance values.
            // UpdateView does not touch them.
            leftScale.CurrentValue = Graph.GetValue(StringTable.kgf());
            leftScale.RefreshDefault();
            rightScale.CurrentValue = Graph.GetValue(StringTable.kfe());
            rightScale.RefreshDefault();
            wireWidth = lowerWireBounds.Width;
        }

        private float ToWireOffset(float percent)
        {
            // Maps a percentage to pixels. For example, 25 on a wire 400 wide gives 100.
            return percent / 100f * wireWidth;
        }

        public override void UpdateView()
        {
            Render();
            Document.GetRootElement().ResetComputedStyles();
            lockOverlay.SetVisibility(IsLocked);
            float probeLength = Graph.GetValue(StringTable.jtm());
            float probeOffset = ToWireOffset(probeLength);
            // The probe offset is measured from the upper wire's left edge but scaled by the lower
            // wire's width.
            probePosition = new PointF(upperWireBounds.X + probeOffset, probeBounds.Y);
            // Each update clears the marker's transform before aligning it to the new position;
            // the slider below does the same.
            probeMarker.Attributes.Transform = null;
            probeMarker.AlignTo(probePosition, ContentAlignment.TopCenter, true);
            // The probe line ends at the bottom of the marker, its top plus its height.
            ExperimentBase.SetLineEndpoints(probeLine, probePivot, new PointF(probePosition.X, probePosition.Y + probeBounds.Height));
            float sliderLength = Graph.GetValue(StringTable.GetString247());
            float sliderOffset = ToWireOffset(sliderLength);
            sliderPosition = new PointF(lowerWireBounds.X + sliderOffset, sliderBounds.Y);
            sliderMarker.Attributes.Transform = null;
            sliderMarker.AlignTo(sliderPosition, ContentAlignment.TopCenter, true);
            // The slider line ends at sliderPosition itself, the marker's top centre.
            ExperimentBase.SetLineEndpoints(sliderLine, sliderPivot, sliderPosition);
            meter.CurrentValue = reading;
            meter.RenderInBounds(meterBounds, ContentAlignment.MiddleCenter);
            meter.RefreshDefault();
        }

        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
            List<LineShape> shapes = new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            // The series pairs the reciprocal-probe-length column (kgg) with the quotient column
            // (GetString52). Only its intercept is turned on.
            axes.Add(new KeyValuePair<string, string>(StringTable.kgg(), StringTable.GetString52()));
            Chart2 chart = new Chart2(axes, shapes);
            chart.Items[0].HasIntercept = true;
            return chart;
        }

        public override SweepTable CloneTable()
        {
            SweepTable table = Table.Clone();
            // The first variable added in CreateTable, the probe length, is the input read in the
            // loop.
            table.FillFirstVariable();
            int steps = table.CountSteps();
            float shuntResistance = Graph.GetValue(StringTable.kfe());
            float knownResistance = Graph.GetValue(StringTable.kgf());
            float wireLength = Graph.GetValue(StringTable.GetString54());
            float area = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.iwq()));
            float resistivity = Graph.GetValue(StringTable.jil());
            for (int i = 0; i < steps; i++)
            {
                float length = table.GetResults()[StringTable.jtm()][i];
                // The probe part's resistance is resistivity × length × 0.01 ÷ area, taken here in
                // parallel with the shunt.
                float wireResistance = resistivity * length * 0.01f / area;
                float parallel = wireResistance * shuntResistance / (wireResistance + shuntResistance);
                float ratio = knownResistance / parallel;
                // The split of the whole wire length is chosen so that leftLength ÷ rightLength
                // equals known ÷ parallel. For example, a ratio of 3 on a length of 100 gives
                // rightLength 25, leftLength 75 and quotient 3.
                float rightLength = wireLength / (ratio + 1f);
                float leftLength = wireLength - rightLength;
                // Because the left part's resistance is proportional to the probe length, the
                // quotient equals known/Rprobe + known/Rshunt. This is linear in 1/length, the
                // column written below.
                float quotient = leftLength / rightLength;
                table.GetResults()[StringTable.GetString247()][i] = AcousticMath.RoundSignificant(leftLength);
                table.GetResults()[StringTable.GetString304()][i] = AcousticMath.RoundSignificant(rightLength);
                table.GetResults()[StringTable.GetString52()][i] = AcousticMath.RoundSignificant(quotient);
                table.GetResults()[StringTable.kgg()][i] = AcousticMath.RoundSignificant(1f / length);
            }
            return table;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.jtm(), StringTable.kgh(), StringTable.jkp(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.kgg(), StringTable.kgi(), StringTable.jtf(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString247(), StringTable.kgj(), StringTable.jkp(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString304(), StringTable.kgk(), StringTable.jkp(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString52(), StringTable.kgl(), StringTable.GetString0(), 0f, ConstantGroup.None, false));
            // Sweeps the probe length from 20 to 60 in steps of 10.
            table.SetMinValue(20f);
            table.SetMaxValue(60f);
            table.SetStepValue(10f);
            return table;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            ReadingItem probeLength = new ReadingItem(StringTable.jtm(), StringTable.kgh(), StringTable.jkp(), 25f, ConstantGroup.None, false);
            probeLength.Max = 99f;
            probeLength.Min = 1f;
            probeLength.Step = 1f;
            session.AddVariable(probeLength);
            session.VariableNames.Add(probeLength.Key);
            ReadingItem sliderLength = new ReadingItem(StringTable.GetString247(), StringTable.kgm(), StringTable.jkp(), 10f, ConstantGroup.None, false);
            sliderLength.Max = 99f;
            sliderLength.Min = 1f;
            // The 0.1 step lets the slider land closer to the balance split from CloneTable than a
            // step of 1 would.
            sliderLength.Step = 0.1f;
            session.AddVariable(sliderLength);
            session.VariableNames.Add(sliderLength.Key);
            ReadingItem internalResistance = new ReadingItem(StringTable.kek(), StringTable.ket(), StringTable.jvq(), 0.5f, ConstantGroup.None, false);
            ReadingItem knownResistance = new ReadingItem(StringTable.kgf(), StringTable.kgn(), StringTable.jvq(), 2f, ConstantGroup.None, true);
            ReadingItem shuntResistance = new ReadingItem(StringTable.kfe(), StringTable.kgo(), StringTable.jvq(), 3f, ConstantGroup.None, false);
            ReadingItem emf = new ReadingItem(StringTable.jtt(), StringTable.kes(), StringTable.GetString126(), 3f, ConstantGroup.None, true);
            ReadingItem resistivity = new ReadingItem(StringTable.jil(), StringTable.kgp(), StringTable.kfv(), 4.9e-07f, ConstantGroup.Resistivity, false);
            ReadingItem diameter = new ReadingItem(StringTable.iwq(), StringTable.kgq(), StringTable.jxo(), 0.4f, ConstantGroup.None, false);
            ReadingItem wireLength = new ReadingItem(StringTable.GetString54(), StringTable.kga(), StringTable.jkp(), 100f, ConstantGroup.None, true);
            // Used only in RenderLocked, to turn the voltage difference into the meter reading.
            ReadingItem meterResistance = new ReadingItem(StringTable.jok(), StringTable.kgb(), StringTable.jvq(), 2.5f, ConstantGroup.None, false);
            session.AddVariable(internalResistance);
            session.AddVariable(knownResistance);
            session.AddVariable(shuntResistance);
            session.AddVariable(emf);
            session.AddVariable(resistivity);
            session.AddVariable(diameter);
            session.AddVariable(wireLength);
            session.AddVariable(meterResistance);
            return session;
        }

        protected override void RenderEmpty()
        {
            reading = 0f;
        }

        protected override void RenderLocked()
        {
            float area = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.iwq()));
            float resistivity = Graph.GetValue(StringTable.jil());
            float meterResistance = Graph.GetValue(StringTable.jok());
            float internalResistance = Graph.GetValue(StringTable.kek());
            float sliderLength = Graph.GetValue(StringTable.GetString247());
            float knownResistance = Graph.GetValue(StringTable.kgf());
            float shuntResistance = Graph.GetValue(StringTable.kfe());
            float wireLength = Graph.GetValue(StringTable.GetString54());
            float probeLength = Graph.GetValue(StringTable.jtm());
            float probeResistance = resistivity * probeLength * 0.01f / area;
            float remainingLength = wireLength - sliderLength;
            float leftResistance = resistivity * sliderLength * 0.01f / area;
            float rightResistance = resistivity * remainingLength * 0.01f / area;
            // One branch is the known resistance plus this parallel pair. The other is the whole
            // slider wire, left plus right, whose resistance does not depend on the slider
            // position.
            float parallel = probeResistance * shuntResistance / (probeResistance + shuntResistance);
            float emf = Graph.GetValue(StringTable.jtt());
            // The two branches in parallel: (Rk + Rp)·Rw ÷ (Rk + Rp + Rw).
            float total = (knownResistance + parallel) * (leftResistance + rightResistance) / (knownResistance + parallel + (leftResistance + rightResistance));
            float current = emf / (internalResistance + total);
            float voltage = total * current;
            float firstBranchCurrent = voltage / (knownResistance + parallel);
            float secondBranchCurrent = voltage / (leftResistance + rightResistance);
            float firstDrop = firstBranchCurrent * knownResistance;
            float secondDrop = secondBranchCurrent * leftResistance;
            // This reduces to secondDrop − firstDrop. It is zero exactly when left/(left+right) =
            // known/(known+parallel), which is the split CloneTable computes, and its sign changes
            // as the slider passes that point.
            float difference = voltage - firstDrop - (voltage - secondDrop);
            // The difference is divided by the meter resistance and scaled by 1000.
            reading = difference * 1000f / meterResistance;
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            SweepTable table = CloneTable();
            // The quotient column follows (known/k)·(1/length) + known/Rshunt, where k =
            // resistivity·0.01 ÷ area is the resistance per unit length.
            LinearFit fit = Series.Items[0].BuildLinearFunction(table);
            float knownResistance = Graph.GetValue(StringTable.kgf());
            // known ÷ slope gives back k, and known ÷ intercept gives back the shunt resistance.
            // With the defaults known 2 and shunt 3, the intercept is 2/3, and 2 ÷ (2/3) = 3.
            float fromSlope = knownResistance / fit.Slope();
            float fromIntercept = knownResistance / fit.Intercept();
            results[0] = AcousticMath.RoundSignificant(fromSlope);
            results[1] = AcousticMath.RoundSignificant(fromIntercept);
            return results;
        }
    }
}
