/*
 * Simulates a bridge: one branch is firstResistance in series with the parallel pair of a box
 * resistance and a fixed resistance, and the other is the slide wire split at the slider. The
 * meter shows the difference of the two branch drops, scaled by meterResistance, and reads zero at
 * balance. BuildLayout hides the placeholder frames, caches bounds and creates one meter and three
 * dials. UpdateView calls Render, copies the box resistance to the third dial, moves the slider
 * and shows reading. RenderLocked and RenderEmpty are the two methods here that assign reading.
 * CloneTable computes the balance point for each swept box resistance, and GetExtraValues fits the
 * reciprocals to derive a resistance and a correction.
 */
using System.Collections.Generic;
using System.Drawing;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;
using Experiments;

namespace App.Experiments
{
    internal partial class WarburgDiffusionModel : ChartSeries
    {
        public WarburgDiffusionModel(string purpose)
            : base(purpose)
        {

        }

        public override void BuildLayout()
        {
            // The meter and three dial frames are placeholders, hidden below so that only their
            // bounds are used.
            SvgElement meterFrame = Document.GetElementById(StringTable.GetString923());
            SvgElement firstDialFrame = Document.GetElementById(StringTable.GetString1667());
            SvgElement secondDialFrame = Document.GetElementById(StringTable.GetString1668());
            SvgElement thirdDialFrame = Document.GetElementById(StringTable.GetString925());
            SvgElement panel = Document.GetElementById(StringTable.GetString1682());
            SvgElement wire = Document.GetElementById(StringTable.GetString1174());
            slider = Document.GetElementById(StringTable.GetString1636());
            SvgElement battery = Document.GetElementById(StringTable.GetString1619());
            SvgElement terminal = Document.GetElementById(StringTable.GetString1638());
            lockOverlay = Document.GetElementById(StringTable.GetString300());
            SvgElement root = Document.GetRootElement();
            // The contact line joins the terminal to the slider and is re-pointed on every
            // UpdateView.
            contactLine = ExperimentBase.AddOptionalBold(root, false, StringTable.GetString1642());
            contactLine.SetAttribute(StringTable.GetString154(), 5, false);
            meterFrame.SetVisibility(false);
            wire.SetVisibility(false);
            firstDialFrame.SetVisibility(false);
            secondDialFrame.SetVisibility(false);
            thirdDialFrame.SetVisibility(false);
            meterBounds = meterFrame.GetBounds2();
            firstDialBounds = firstDialFrame.GetBounds2();
            secondDialBounds = secondDialFrame.GetBounds2();
            thirdDialBounds = thirdDialFrame.GetBounds2();
            panelBounds = panel.GetBounds2();
            wireBounds = wire.GetBounds2();
            sliderBounds = slider.GetTransformedPath().GetBounds();
            batteryBounds = battery.GetTransformedPath().GetBounds();
            batteryCenter = new PointF(batteryBounds.X + batteryBounds.Width / 2f, batteryBounds.Y + batteryBounds.Height / 2f);
            terminalCenter = terminal.GetCenter();
            valueLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
            // The battery label is written only here, so it shows the rounded value from layout
            // time.
            float emf = Graph.GetVariable(StringTable.GetString1346()).RoundedValue();
            valueLabel.Text = string.Concat(emf.ToString(), StringTable.GetString126());
            valueLabel.AlignTo(batteryCenter, ContentAlignment.MiddleCenter, true);
            gridElement = root.AddChildFromXml(GridAxis.BuildGridPath(wireBounds, StringTable.GetString0(), false, 5, 100), -1);
            // Each cast must match the instrument type that CreateInstrument returns for that id,
            // otherwise it throws InvalidCastException.
            meter = (RandomScale)ApparatusDefinition.CreateInstrument(StringTable.GetString923());
            firstDial = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString934());
            secondDial = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString934());
            thirdDial = (LogTickAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString925());
            meter.RenderInBounds(meterBounds, ContentAlignment.MiddleCenter);
            firstDial.RenderInBounds(firstDialBounds, ContentAlignment.MiddleCenter);
            secondDial.RenderInBounds(secondDialBounds, ContentAlignment.MiddleCenter);
            thirdDial.RenderInBounds(thirdDialBounds, ContentAlignment.MiddleCenter);
            Annotations.Add(meter.Canvas.GetRootElement());
            Annotations.Add(firstDial.Canvas.GetRootElement());
            Annotations.Add(secondDial.Canvas.GetRootElement());
            Annotations.Add(thirdDial.Canvas.GetRootElement());
            // The first two dials are set once here; only the third dial, which shows the box
            // resistance, is updated on each UpdateView.
            firstDial.CurrentValue = Graph.GetValue(StringTable.GetString1670());
            firstDial.RefreshDefault();
            secondDial.CurrentValue = Graph.GetValue(StringTable.GetString1643());
            secondDial.RefreshDefault();
            // PercentToOffset reads wireWidth, so layout must come before any UpdateView.
            wireWidth = wireBounds.Width;
        }

        /// <summary>
        /// Linear map from percent to pixels, e.g. 57.1 on a 200-wide wire gives about 114.
        /// </summary>
        private float PercentToOffset(float percent)
        {
            return percent / 100f * wireWidth;
        }

        public override void UpdateView()
        {
            // Render runs first, so the meter gets whatever value Render leaves in reading.
            Render();
            Document.GetRootElement().ResetComputedStyles();
            lockOverlay.SetVisibility(IsLocked);
            // The box resistance is read on every update so that the third dial follows that
            // variable.
            float boxResistance = Graph.GetValue(StringTable.GetString1128());
            thirdDial.CurrentValue = boxResistance;
            float percent = Graph.GetValue(StringTable.GetString247());
            float offset = PercentToOffset(percent);
            sliderPosition = new PointF(wireBounds.X + offset, sliderBounds.Y);
            // Clearing the transform makes AlignTo place the slider from its own geometry each
            // time, rather than on top of the last move.
            slider.Attributes.Transform = null;
            slider.AlignTo(sliderPosition, ContentAlignment.TopCenter, true);
            // Here the line ends at sliderPosition itself, the slider's top centre.
            ExperimentBase.SetLineEndpoints(contactLine, terminalCenter, sliderPosition);
            meter.CurrentValue = reading;
            meter.RenderInBounds(meterBounds, ContentAlignment.MiddleCenter);
            meter.RefreshDefault();
            // The third dial is refreshed after its CurrentValue was set earlier in this method.
            thirdDial.RefreshDefault();
        }

        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> seriesNameUnit = new List<KeyValuePair<string, string>>();
            List<Experiment.LineShape> seriesLineCap = new List<Experiment.LineShape>();
            seriesLineCap.Add(Experiment.LineShape.LINEAR);
            // The series pairs the reciprocal of the part length with the reciprocal of the box
            // resistance; both slope and intercept are enabled for GetExtraValues.
            seriesNameUnit.Add(new KeyValuePair<string, string>(StringTable.GetString1717(), StringTable.GetString1718()));
            Chart2 validation = new Chart2(seriesNameUnit, seriesLineCap);
            validation.Items[0].HasSlope = true;
            validation.Items[0].HasIntercept = true;
            return validation;
        }

        public override SweepTable CloneTable()
        {
            SweepTable validationToDatabase = Table.Clone();
            validationToDatabase.FillFirstVariable();
            int n = validationToDatabase.CountSteps();
            // These values do not change during the sweep, so they are read once.
            float fixedResistance = Graph.GetValue(StringTable.GetString1643());
            float firstResistance = Graph.GetValue(StringTable.GetString1670());
            float totalLength = Graph.GetValue(StringTable.GetString54());
            for (int i = 0; i < n; i++)
            {
                // The box resistance comes from the first column, which FillFirstVariable fills.
                float boxResistance = validationToDatabase.GetResults()[StringTable.GetString1128()][i];
                // With the default fixed resistance 3 and a box resistance of 3, the parallel
                // value is 1.5.
                float parallel = boxResistance * fixedResistance / (boxResistance + fixedResistance);
                float ratio = firstResistance / parallel;
                // With firstResistance 2, the ratio is 2 / 1.5 ≈ 1.333, so the part length is 100
                // / 2.333 ≈ 42.86 and the rest is ≈ 57.14. This equals totalLength·first / (first
                // + parallel).
                float partLength = totalLength / (ratio + 1f);
                float restLength = totalLength - partLength;
                // restLength is written under the slider variable's key; it is the slider value at
                // which RenderLocked's reading becomes zero for this box resistance.
                validationToDatabase.GetResults()[StringTable.GetString247()][i] = AcousticMath.RoundSignificant(restLength);
                validationToDatabase.GetResults()[StringTable.GetString304()][i] = AcousticMath.RoundSignificant(partLength);
                // From the formula above, 1/partLength = 1/totalLength +
                // (firstResistance/totalLength)·(1/box + 1/fixed), a straight line in 1/box; the
                // box values start at 1, so none is zero.
                validationToDatabase.GetResults()[StringTable.GetString1717()][i] = AcousticMath.RoundSignificant(1f / partLength);
                validationToDatabase.GetResults()[StringTable.GetString1718()][i] = AcousticMath.RoundSignificant(1f / boxResistance);
            }
            return validationToDatabase;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable exp1ToDatabase = new SweepTable();
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString1128(), StringTable.GetString1693(), StringTable.GetString1395(), 0f, Experiment.ConstantGroup.None, false));
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString247(), StringTable.GetString1719(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString304(), StringTable.GetString1720(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString1717(), StringTable.GetString1721(), StringTable.GetString1332(), 0f, Experiment.ConstantGroup.None, false));
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString1718(), StringTable.GetString1722(), StringTable.GetString1723(), 0f, Experiment.ConstantGroup.None, false));
            // Box resistance is swept from 1 to 21 in steps of 4.
            exp1ToDatabase.SetMinValue(1f);
            exp1ToDatabase.SetMaxValue(21f);
            exp1ToDatabase.SetStepValue(4f);
            return exp1ToDatabase;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession addedToAuxiliaryExp1 = new ExperimentSession();
            ReadingItem boxResistance = new ReadingItem(StringTable.GetString1128(), StringTable.GetString1693(), StringTable.GetString1395(), 3f, Experiment.ConstantGroup.None, false);
            boxResistance.Max = 50f;
            boxResistance.Min = 1f;
            boxResistance.Step = 1f;
            addedToAuxiliaryExp1.AddVariable(boxResistance);
            addedToAuxiliaryExp1.VariableNames.Add(boxResistance.Key);
            // The slider ranges from 1 to 99 in steps of 0.1; with the default totalLength of 100,
            // this keeps both wire parts positive.
            ReadingItem percent = new ReadingItem(StringTable.GetString247(), StringTable.GetString1650(), StringTable.GetString1108(), 25f, Experiment.ConstantGroup.None, false);
            percent.Max = 99f;
            percent.Min = 1f;
            percent.Step = 0.1f;
            addedToAuxiliaryExp1.AddVariable(percent);
            addedToAuxiliaryExp1.VariableNames.Add(percent.Key);
            ReadingItem internalResistance = new ReadingItem(StringTable.GetString1623(), StringTable.GetString1632(), StringTable.GetString1395(), 0.5f, Experiment.ConstantGroup.None, false);
            ReadingItem firstResistance = new ReadingItem(StringTable.GetString1670(), StringTable.GetString1678(), StringTable.GetString1395(), 2f, Experiment.ConstantGroup.None, true);
            ReadingItem fixedResistance = new ReadingItem(StringTable.GetString1643(), StringTable.GetString1679(), StringTable.GetString1395(), 3f, Experiment.ConstantGroup.None, false);
            ReadingItem emf = new ReadingItem(StringTable.GetString1346(), StringTable.GetString1690(), StringTable.GetString126(), 3f, Experiment.ConstantGroup.None, true);
            ReadingItem resistivity = new ReadingItem(StringTable.GetString1052(), StringTable.GetString1659(), StringTable.GetString1660(), 4.9e-07f, Experiment.ConstantGroup.Resistivity, false);
            ReadingItem diameter = new ReadingItem(StringTable.GetString745(), StringTable.GetString1724(), StringTable.GetString1445(), 0.4f, Experiment.ConstantGroup.None, false);
            ReadingItem totalLength = new ReadingItem(StringTable.GetString54(), StringTable.GetString1691(), StringTable.GetString1108(), 100f, Experiment.ConstantGroup.None, true);
            // meterResistance defaults to 2.5 and is used only in RenderLocked, to scale the
            // reading.
            ReadingItem meterResistance = new ReadingItem(StringTable.GetString1207(), StringTable.GetString1666(), StringTable.GetString1395(), 2.5f, Experiment.ConstantGroup.None, false);
            addedToAuxiliaryExp1.AddVariable(internalResistance);
            addedToAuxiliaryExp1.AddVariable(firstResistance);
            addedToAuxiliaryExp1.AddVariable(fixedResistance);
            addedToAuxiliaryExp1.AddVariable(emf);
            addedToAuxiliaryExp1.AddVariable(resistivity);
            addedToAuxiliaryExp1.AddVariable(diameter);
            addedToAuxiliaryExp1.AddVariable(totalLength);
            addedToAuxiliaryExp1.AddVariable(meterResistance);
            return addedToAuxiliaryExp1;
        }

        protected override void RenderEmpty()
        {
            reading = 0f;
        }

        protected override void RenderLocked()
        {
            float area = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745()));
            float resistivity = Graph.GetValue(StringTable.GetString1052());
            float meterResistance = Graph.GetValue(StringTable.GetString1207());
            float internalResistance = Graph.GetValue(StringTable.GetString1623());
            float boxResistance = Graph.GetValue(StringTable.GetString1128());
            float firstResistance = Graph.GetValue(StringTable.GetString1670());
            float fixedResistance = Graph.GetValue(StringTable.GetString1643());
            float totalLength = Graph.GetValue(StringTable.GetString54());
            float percent = Graph.GetValue(StringTable.GetString247());
            // The slider value is the length of the left part; the right part is the rest of the
            // wire.
            float restLength = totalLength - percent;
            float leftResistance = resistivity * percent * 0.01f / area;
            float rightResistance = resistivity * restLength * 0.01f / area;
            float parallel = boxResistance * fixedResistance / (boxResistance + fixedResistance);
            float emf = Graph.GetValue(StringTable.GetString1346());
            // The two branches in parallel, each being the sum of its series resistances.
            float combined = (firstResistance + parallel) * (leftResistance + rightResistance) / (firstResistance + parallel + (leftResistance + rightResistance));
            float current = emf / (internalResistance + combined);
            float voltage = combined * current;
            // Each branch sees the same voltage, so its current is that voltage divided by the
            // branch resistance.
            float firstBranchCurrent = voltage / (firstResistance + parallel);
            float secondBranchCurrent = voltage / (leftResistance + rightResistance);
            float firstDrop = firstBranchCurrent * firstResistance;
            float secondDrop = secondBranchCurrent * leftResistance;
            // This reduces to secondDrop − firstDrop, which is zero at balance. The
            // resistivity/area factor cancels in the wire ratio, so with the defaults the drop
            // fractions are 2/3.5 ≈ 0.571 and 25/100 = 0.25; the result is negative, and balance
            // falls at a slider value of about 57.14.
            float difference = voltage - firstDrop - (voltage - secondDrop);
            // The difference is multiplied by 1000 and divided by meterResistance; its sign shows
            // which side of balance the slider is on.
            reading = difference * 1000f / meterResistance;
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            // The fit runs on a fresh clone, so it uses the current session values.
            SweepTable db = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(db);
            // Worked example: with totalLength 100 and a slope of 50, resistance is 2.
            float resistance = Graph.GetValue(StringTable.GetString54()) / fit.Slope();
            // Continuing the example with an intercept of 0.2: correction = −2 / (1 + 0.4) ≈
            // −1.429. If 1 + intercept·resistance is zero, float division gives infinity.
            float correction = -resistance / (1f + fit.Intercept() * resistance);
            // Key 0 holds the derived resistance and key 1 the correction, both rounded to
            // significant figures.
            results[0] = AcousticMath.RoundSignificant(resistance);
            results[1] = AcousticMath.RoundSignificant(correction);
            return results;
        }
    }
}
