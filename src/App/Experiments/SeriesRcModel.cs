/*
 * Simulates a slide wire in series with a source that has internal resistance and with two
 * resistances in parallel; the meter shows the current times the resistance of the wire up to the
 * slider. BuildLayout must run first: it hides the placeholder frames, caches their bounds and
 * creates one meter and two dials. UpdateView calls Render, moves the slider and contact line, and
 * puts the reading field on the meter; RenderLocked and RenderEmpty are the two methods here that
 * assign reading. CloneTable repeats RenderLocked's formula over the swept lengths, and
 * GetExtraValues fits the result and derives two values from the slope.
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
    internal partial class SeriesRcModel : ChartSeries
    {
        public SeriesRcModel(string purpose)
            : base(purpose)
        {

        }

        public override void BuildLayout()
        {
            // The meter and both dial frames are placeholders that are hidden below; only their
            // bounds are used.
            SvgElement meterFrame = Document.GetElementById(StringTable.GetString927());
            SvgElement firstDialFrame = Document.GetElementById(StringTable.GetString1667());
            SvgElement secondDialFrame = Document.GetElementById(StringTable.GetString1668());
            SvgElement panel = Document.GetElementById(StringTable.GetString1682());
            SvgElement wire = Document.GetElementById(StringTable.GetString1174());
            slider = Document.GetElementById(StringTable.GetString1636());
            SvgElement battery = Document.GetElementById(StringTable.GetString1619());
            SvgElement terminal = Document.GetElementById(StringTable.GetString1638());
            lockOverlay = Document.GetElementById(StringTable.GetString300());
            SvgElement root = Document.GetRootElement();
            // The contact line joins the terminal to the slider and is re-pointed on every
            // UpdateView.
            contactLine = ExperimentBase.AddOptionalBold(root, false, StringTable.GetString1669());
            contactLine.SetAttribute(StringTable.GetString154(), 5, false);
            meterFrame.SetVisibility(false);
            wire.SetVisibility(false);
            firstDialFrame.SetVisibility(false);
            secondDialFrame.SetVisibility(false);
            meterBounds = meterFrame.GetBounds2();
            firstDialBounds = firstDialFrame.GetBounds2();
            secondDialBounds = secondDialFrame.GetBounds2();
            panelBounds = panel.GetBounds2();
            wireBounds = wire.GetBounds2();
            // Slider and battery bounds come from their transformed paths, while the frames use
            // GetBounds2.
            sliderBounds = slider.GetTransformedPath().GetBounds();
            batteryBounds = battery.GetTransformedPath().GetBounds();
            batteryCenter = new PointF(batteryBounds.X + batteryBounds.Width / 2f, batteryBounds.Y + batteryBounds.Height / 2f);
            terminalCenter = terminal.GetCenter();
            valueLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
            // The battery label is written only here, so it keeps the rounded value from layout
            // time.
            float emf = Graph.GetVariable(StringTable.GetString1346()).RoundedValue();
            valueLabel.Text = string.Concat(emf.ToString(), StringTable.GetString126());
            valueLabel.AlignTo(batteryCenter, ContentAlignment.MiddleCenter, true);
            gridElement = root.AddChildFromXml(GridAxis.BuildGridPath(wireBounds, StringTable.GetString0(), false, 5, 100), -1);
            // The cast must match the type that CreateInstrument returns for this id, otherwise it
            // throws InvalidCastException.
            meter = (MeterScaleCompact)ApparatusDefinition.CreateInstrument(StringTable.GetString927());
            // Both dials come from the same id but are separate instances, each rendered into its
            // own frame.
            firstDial = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString934());
            secondDial = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString934());
            Dictionary<string, object> options = new Dictionary<string, object>();
            options[StringTable.GetString1428()] = 10;
            options[StringTable.GetString1050()] = 6;
            // Options are applied before the meter's first render.
            meter.ApplyOptions(options);
            meter.RenderInBounds(meterBounds, ContentAlignment.MiddleCenter);
            firstDial.RenderInBounds(firstDialBounds, ContentAlignment.MiddleCenter);
            secondDial.RenderInBounds(secondDialBounds, ContentAlignment.MiddleCenter);
            Annotations.Add(meter.Canvas.GetRootElement());
            Annotations.Add(firstDial.Canvas.GetRootElement());
            Annotations.Add(secondDial.Canvas.GetRootElement());
            // The dials show the two parallel resistances as set at layout; UpdateView does not
            // refresh them.
            firstDial.CurrentValue = Graph.GetValue(StringTable.GetString1670());
            firstDial.RefreshDefault();
            secondDial.CurrentValue = Graph.GetValue(StringTable.GetString1714());
            secondDial.RefreshDefault();
            // PercentToOffset reads wireWidth, so layout must come before any UpdateView.
            wireWidth = wireBounds.Width;
        }

        /// <summary>
        /// Linear map from percent to pixels, e.g. the default 25 on a 200-wide wire gives 50.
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
            float percent = Graph.GetValue(StringTable.GetString247());
            float offset = PercentToOffset(percent);
            sliderPosition = new PointF(wireBounds.X + offset, sliderBounds.Y);
            // Clearing the transform makes each AlignTo start from the slider's own geometry
            // instead of adding to the previous move.
            slider.Attributes.Transform = null;
            slider.AlignTo(sliderPosition, ContentAlignment.TopCenter, true);
            // The contact line ends at the slider's bottom centre.
            ExperimentBase.SetLineEndpoints(contactLine, terminalCenter, new PointF(sliderPosition.X, sliderPosition.Y + sliderBounds.Height));
            meter.CurrentValue = reading;
            meter.RenderInBounds(meterBounds, ContentAlignment.MiddleCenter);
            meter.RefreshDefault();
        }

        protected override Chart2 CreateSeries()
        {
            // A single linear series pairs the reciprocal-length column with the column keyed by
            // GetString1622, which holds the reciprocal of the computed voltage; an intercept is
            // enabled.
            List<KeyValuePair<string, string>> seriesNameUnit = new List<KeyValuePair<string, string>>();
            List<Experiment.LineShape> seriesLineCap = new List<Experiment.LineShape>();
            seriesLineCap.Add(Experiment.LineShape.LINEAR);
            seriesNameUnit.Add(new KeyValuePair<string, string>(StringTable.GetString886(), StringTable.GetString1622()));
            Chart2 validation = new Chart2(seriesNameUnit, seriesLineCap);
            validation.Items[0].HasIntercept = true;
            return validation;
        }

        public override SweepTable CloneTable()
        {
            // The clone is filled and returned; Table itself is not changed.
            SweepTable validationToDatabase = Table.Clone();
            validationToDatabase.FillFirstVariable();
            int n = validationToDatabase.CountSteps();
            float firstResistance = Graph.GetValue(StringTable.GetString1670());
            float secondResistance = Graph.GetValue(StringTable.GetString1714());
            float internalResistance = Graph.GetValue(StringTable.GetString1623());
            float emf = Graph.GetValue(StringTable.GetString1346());
            float area = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745()));
            float totalLength = Graph.GetValue(StringTable.GetString54());
            float resistivity = Graph.GetValue(StringTable.GetString1052());
            // The current uses the resistance of the whole wire (totalLength), so it does not
            // depend on the slider and is computed once, before the loop.
            float wireResistance = resistivity * totalLength * 0.01f / area;
            // Parallel pair, e.g. the defaults 2 and 5 give 10 / 7 ≈ 1.429.
            float parallel = firstResistance * secondResistance / (firstResistance + secondResistance);
            // With the defaults emf 6 and internal resistance 0.5, the current is 6 / (1.929 +
            // wireResistance).
            float current = emf / (internalResistance + wireResistance + parallel);
            for (int i = 0; i < n; i++)
            {
                float length = validationToDatabase.GetResults()[StringTable.GetString247()][i];
                float partResistance = resistivity * length * 0.01f / area;
                // Because the current is constant, the voltage grows in proportion to length:
                // doubling the length from 20 to 40 doubles it.
                float voltage = current * partResistance;
                validationToDatabase.GetResults()[StringTable.GetString886()][i] = AcousticMath.RoundSignificant(1f / length);
                validationToDatabase.GetResults()[StringTable.GetString126()][i] = AcousticMath.RoundSignificant(voltage);
                // The reciprocal voltage is the second value of the fitted series; the lengths
                // start at 20, so the voltage is not zero for a positive current.
                validationToDatabase.GetResults()[StringTable.GetString1622()][i] = AcousticMath.RoundSignificant(1f / voltage);
            }
            return validationToDatabase;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable exp1ToDatabase = new SweepTable();
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString247(), StringTable.GetString1650(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString886(), StringTable.GetString1673(), StringTable.GetString1332(), 0f, Experiment.ConstantGroup.None, false));
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString126(), StringTable.GetString1627(), StringTable.GetString126(), 0f, Experiment.ConstantGroup.None, false));
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString1622(), StringTable.GetString1715(), StringTable.GetString1703(), 0f, Experiment.ConstantGroup.None, false));
            // The sweep runs over lengths 20 to 80 in steps of 10.
            exp1ToDatabase.SetMinValue(20f);
            exp1ToDatabase.SetMaxValue(80f);
            exp1ToDatabase.SetStepValue(10f);
            return exp1ToDatabase;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession addedToAuxiliaryExp1 = new ExperimentSession();
            // The slider defaults to 25, with a range of 1 to 100 in steps of 1.
            ReadingItem percent = new ReadingItem(StringTable.GetString247(), StringTable.GetString1650(), StringTable.GetString1108(), 25f, Experiment.ConstantGroup.None, false);
            percent.Max = 100f;
            percent.Min = 1f;
            percent.Step = 1f;
            addedToAuxiliaryExp1.AddVariable(percent);
            addedToAuxiliaryExp1.VariableNames.Add(percent.Key);
            ReadingItem internalResistance = new ReadingItem(StringTable.GetString1623(), StringTable.GetString1632(), StringTable.GetString1395(), 0.5f, Experiment.ConstantGroup.None, false);
            ReadingItem firstResistance = new ReadingItem(StringTable.GetString1670(), StringTable.GetString1678(), StringTable.GetString1395(), 2f, Experiment.ConstantGroup.None, true);
            ReadingItem secondResistance = new ReadingItem(StringTable.GetString1714(), StringTable.GetString1716(), StringTable.GetString1395(), 5f, Experiment.ConstantGroup.None, true);
            ReadingItem emf = new ReadingItem(StringTable.GetString1346(), StringTable.GetString1690(), StringTable.GetString126(), 6f, Experiment.ConstantGroup.None, true);
            ReadingItem resistivity = new ReadingItem(StringTable.GetString1052(), StringTable.GetString1659(), StringTable.GetString1660(), 4.9e-07f, Experiment.ConstantGroup.Resistivity, false);
            ReadingItem diameter = new ReadingItem(StringTable.GetString745(), StringTable.GetString1661(), StringTable.GetString1445(), 0.4f, Experiment.ConstantGroup.None, true);
            // totalLength defaults to 100 and uses the same unit string as the slider variable, so
            // percent and length are compared on one scale.
            ReadingItem totalLength = new ReadingItem(StringTable.GetString54(), StringTable.GetString1665(), StringTable.GetString1108(), 100f, Experiment.ConstantGroup.None, true);
            addedToAuxiliaryExp1.AddVariable(internalResistance);
            addedToAuxiliaryExp1.AddVariable(firstResistance);
            addedToAuxiliaryExp1.AddVariable(secondResistance);
            addedToAuxiliaryExp1.AddVariable(emf);
            addedToAuxiliaryExp1.AddVariable(resistivity);
            addedToAuxiliaryExp1.AddVariable(diameter);
            addedToAuxiliaryExp1.AddVariable(totalLength);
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
            float internalResistance = Graph.GetValue(StringTable.GetString1623());
            float firstResistance = Graph.GetValue(StringTable.GetString1670());
            float secondResistance = Graph.GetValue(StringTable.GetString1714());
            float totalLength = Graph.GetValue(StringTable.GetString54());
            float percent = Graph.GetValue(StringTable.GetString247());
            // As in CloneTable, the full wire sets the current and the slider affects only
            // partResistance; keep the two in sync.
            float wireResistance = resistivity * totalLength * 0.01f / area;
            float emf = Graph.GetValue(StringTable.GetString1346());
            float parallel = firstResistance * secondResistance / (firstResistance + secondResistance);
            float current = emf / (internalResistance + wireResistance + parallel);
            float partResistance = resistivity * percent * 0.01f / area;
            // The reading is the product of current and wire-part resistance, matching the voltage
            // column in CloneTable.
            reading = current * partResistance;
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            SweepTable db = CloneTable();
            // The fit runs on a fresh clone so that it reflects the current session values.
            LinearFit fit = Series.Items[0].BuildLinearFunction(db);
            float diameter = Graph.GetValue(StringTable.GetString745());
            float internalResistance = Graph.GetValue(StringTable.GetString1623());
            float firstResistance = Graph.GetValue(StringTable.GetString1670());
            float secondResistance = Graph.GetValue(StringTable.GetString1714());
            float totalLength = Graph.GetValue(StringTable.GetString54());
            float emf = Graph.GetValue(StringTable.GetString1346());
            float parallel = firstResistance * secondResistance / (firstResistance + secondResistance);
            // Pi·d²/4 is the circular area, here taken from the diameter directly. Worked example:
            // internal 0.5 plus parallel 1.429 gives 1.929, and d 0.4 gives 0.503, so the
            // numerator is 100 × 1.929 × 0.503 ≈ 97. If slope × emf − totalLength is 10, the
            // result is 97 / 40 ≈ 2.42. If slope × emf equals totalLength, float division gives
            // infinity instead of throwing.
            float resistivity = 100f * (internalResistance + parallel) * 3.1415927f * diameter * diameter / (4f * (fit.Slope() * emf - totalLength));
            // Key 0 holds the parallel resistance and key 1 the value computed above, both rounded
            // to significant figures.
            results[0] = AcousticMath.RoundSignificant(parallel);
            results[1] = AcousticMath.RoundSignificant(resistivity);
            return results;
        }
    }
}
