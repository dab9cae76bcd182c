/*
 * Simulates a circuit in which a length of wire and a box resistance sit in parallel across a
 * source with internal resistance, drawn as an SVG apparatus with a slider on the wire.
 * BuildLayout runs first: it finds the template elements, hides the placeholder frames, caches
 * their bounds and creates the meter and dial. UpdateView then calls Render, moves the slider and
 * contact line, and shows the reading field on the meter; RenderLocked and RenderEmpty are the two
 * methods here that assign reading. CreateGraph defines the session variables, CreateTable the
 * swept columns, and CloneTable fills a copy of the table using the same current formula as
 * RenderLocked. GetExtraValues fits that copy with the series from CreateSeries.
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
    internal partial class ParallelRcModel : ChartSeries
    {
        public ParallelRcModel(string purpose)
            : base(purpose)
        {

        }

        public override void BuildLayout()
        {
            // The meter, dial and wire elements serve only as placeholders: they are hidden below,
            // and only their bounds are kept to position the live instruments and the slider.
            SvgElement meterFrame = Document.GetElementById(StringTable.GetString921());
            SvgElement dialFrame = Document.GetElementById(StringTable.GetString1618());
            SvgElement panel = Document.GetElementById(StringTable.GetString1682());
            SvgElement wire = Document.GetElementById(StringTable.GetString1174());
            SvgElement terminal = Document.GetElementById(StringTable.GetString1712());
            slider = Document.GetElementById(StringTable.GetString1636());
            SvgElement battery = Document.GetElementById(StringTable.GetString1619());
            lockOverlay = Document.GetElementById(StringTable.GetString300());
            SvgElement root = Document.GetRootElement();
            // The contact line joins the terminal to the slider and is re-pointed on every
            // UpdateView.
            contactLine = ExperimentBase.AddOptionalBold(root, false, StringTable.GetString1642());
            contactLine.SetAttribute(StringTable.GetString154(), 5, false);
            meterFrame.SetVisibility(false);
            wire.SetVisibility(false);
            dialFrame.SetVisibility(false);
            // Bounds are cached once here because UpdateView reuses wireBounds, sliderBounds and
            // meterBounds on every call.
            meterBounds = meterFrame.GetBounds2();
            dialBounds = dialFrame.GetBounds2();
            panelBounds = panel.GetBounds2();
            wireBounds = wire.GetBounds2();
            // Slider and battery bounds come from their transformed paths, unlike the frames,
            // which use GetBounds2.
            sliderBounds = slider.GetTransformedPath().GetBounds();
            batteryBounds = battery.GetTransformedPath().GetBounds();
            // The battery centre is the midpoint of its box, e.g. X 10 and Width 40 give 30.
            batteryCenter = new PointF(batteryBounds.X + batteryBounds.Width / 2f, batteryBounds.Y + batteryBounds.Height / 2f);
            terminalCenter = terminal.GetCenter();
            valueLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
            // In this class the label text is set only here, so it shows the rounded value at
            // layout time, not later edits.
            float emf = Graph.GetVariable(StringTable.GetString1346()).RoundedValue();
            valueLabel.Text = string.Concat(emf.ToString(), StringTable.GetString126());
            valueLabel.AlignTo(batteryCenter, ContentAlignment.MiddleCenter, true);
            // A grid built over wireBounds is appended to the root element.
            gridElement = root.AddChildFromXml(GridAxis.BuildGridPath(wireBounds, StringTable.GetString0(), false, 5, 100), -1);
            // The cast must match the type that CreateInstrument returns for this id, otherwise it
            // throws InvalidCastException.
            meter = (MeterScaleStandard)ApparatusDefinition.CreateInstrument(StringTable.GetString921());
            dial = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString934());
            Dictionary<string, object> options = new Dictionary<string, object>();
            options[StringTable.GetString1428()] = 10;
            options[StringTable.GetString1050()] = 6;
            // Options are applied before the first render so that the render already uses them.
            meter.ApplyOptions(options);
            meter.RenderInBounds(meterBounds, ContentAlignment.MiddleCenter);
            dial.RenderInBounds(dialBounds, ContentAlignment.MiddleCenter);
            Annotations.Add(meter.Canvas.GetRootElement());
            Annotations.Add(dial.Canvas.GetRootElement());
            // The dial is set to the box resistance only here; UpdateView does not touch the dial,
            // so later changes to that variable are not shown on it.
            dial.CurrentValue = Graph.GetValue(StringTable.GetString1643());
            dial.RefreshDefault();
            // PercentToOffset depends on wireWidth, so BuildLayout must run before UpdateView.
            wireWidth = wireBounds.Width;
        }

        /// <summary>
        /// Maps 0 to 100 percent linearly across the wire width, e.g. 40 with a width of 200 gives
        /// 80.
        /// </summary>
        private float PercentToOffset(float percent)
        {
            return percent / 100f * wireWidth;
        }

        public override void UpdateView()
        {
            // Render runs before reading is copied to the meter, so the meter gets whatever value
            // Render leaves in reading.
            Render();
            Document.GetRootElement().ResetComputedStyles();
            lockOverlay.SetVisibility(IsLocked);
            meter.CurrentValue = reading;
            float percent = Graph.GetValue(StringTable.GetString247());
            float offset = PercentToOffset(percent);
            // The slider moves only horizontally: X is the wire's left edge plus the offset, and Y
            // stays at the slider's cached top.
            sliderPosition = new PointF(wireBounds.X + offset, sliderBounds.Y);
            // Clearing the transform first makes AlignTo place the slider from its untransformed
            // geometry on each call, rather than on top of the previous placement.
            slider.Attributes.Transform = null;
            slider.AlignTo(sliderPosition, ContentAlignment.TopCenter, true);
            // The line ends at the slider's bottom centre, one slider height below its top.
            ExperimentBase.SetLineEndpoints(contactLine, terminalCenter, new PointF(sliderPosition.X, sliderPosition.Y + sliderBounds.Height));
            meter.RenderInBounds(meterBounds, ContentAlignment.MiddleCenter);
            meter.RefreshDefault();
        }

        protected override Chart2 CreateSeries()
        {
            // One linear series pairs the column keyed by GetString886 (the reciprocal length)
            // with the column keyed by GetString1624 (the current), with an intercept enabled for
            // the fit.
            List<KeyValuePair<string, string>> seriesNameUnit = new List<KeyValuePair<string, string>>();
            List<Experiment.LineShape> seriesLineCap = new List<Experiment.LineShape>();
            seriesLineCap.Add(Experiment.LineShape.LINEAR);
            seriesNameUnit.Add(new KeyValuePair<string, string>(StringTable.GetString886(), StringTable.GetString1624()));
            Chart2 validation = new Chart2(seriesNameUnit, seriesLineCap);
            validation.Items[0].HasIntercept = true;
            return validation;
        }

        public override SweepTable CloneTable()
        {
            // Working on a clone leaves Table untouched; the loop reads the first column as the
            // length and fills the other two.
            SweepTable validationToDatabase = Table.Clone();
            validationToDatabase.FillFirstVariable();
            int n = validationToDatabase.CountSteps();
            float internalResistance = Graph.GetValue(StringTable.GetString1623());
            float emf = Graph.GetValue(StringTable.GetString1346());
            float area = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745()));
            float resistivity = Graph.GetValue(StringTable.GetString1052());
            float boxResistance = Graph.GetValue(StringTable.GetString1643());
            for (int i = 0; i < n; i++)
            {
                float length = validationToDatabase.GetResults()[StringTable.GetString247()][i];
                // The length uses the same key as the slider percent and is scaled by 0.01,
                // exactly as in RenderLocked.
                float wireResistance = resistivity * length * 0.01f / area;
                // Parallel combination, e.g. box 2 and wire 2 give 4 / 4 = 1.
                float parallel = boxResistance * wireResistance / (boxResistance + wireResistance);
                // With the default emf 3 and internal resistance 0.1, a parallel value of 1 gives
                // 3 / 1.1 ≈ 2.727.
                float current = emf / (internalResistance + parallel);
                validationToDatabase.GetResults()[StringTable.GetString1624()][i] = AcousticMath.RoundSignificant(current);
                // The reciprocal length feeds the series, e.g. a length of 25 gives 0.04; the
                // swept lengths start at 25, so none is zero.
                validationToDatabase.GetResults()[StringTable.GetString886()][i] = AcousticMath.RoundSignificant(1f / length);
            }
            return validationToDatabase;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable exp1ToDatabase = new SweepTable();
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString247(), StringTable.GetString1650(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString1624(), StringTable.GetString1706(), StringTable.GetString369(), 0f, Experiment.ConstantGroup.None, false));
            exp1ToDatabase.AddVariable(
                new ReadingItem(StringTable.GetString886(), StringTable.GetString1713(), StringTable.GetString1332(), 0f, Experiment.ConstantGroup.None, false));
            // The sweep runs from 25 to 85 in steps of 15.
            exp1ToDatabase.SetMinValue(25f);
            exp1ToDatabase.SetMaxValue(85f);
            exp1ToDatabase.SetStepValue(15f);
            return exp1ToDatabase;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession addedToAuxiliaryExp1 = new ExperimentSession();
            // The slider variable defaults to 40 and has a minimum of 1, so the wire resistance
            // cannot reach zero from the slider.
            ReadingItem percent = new ReadingItem(StringTable.GetString247(), StringTable.GetString1650(), StringTable.GetString1108(), 40f, Experiment.ConstantGroup.None, false);
            percent.Max = 100f;
            percent.Min = 1f;
            percent.Step = 1f;
            addedToAuxiliaryExp1.AddVariable(percent);
            addedToAuxiliaryExp1.VariableNames.Add(percent.Key);
            ReadingItem internalResistance = new ReadingItem(StringTable.GetString1623(), StringTable.GetString1632(), StringTable.GetString1395(), 0.1f, Experiment.ConstantGroup.None, false);
            ReadingItem boxResistance = new ReadingItem(StringTable.GetString1643(), StringTable.GetString1633(), StringTable.GetString1395(), 2f, Experiment.ConstantGroup.None, false);
            ReadingItem emf = new ReadingItem(StringTable.GetString1346(), StringTable.GetString1631(), StringTable.GetString126(), 3f, Experiment.ConstantGroup.None, true);
            // The resistivity default is 4.9e-7, in ConstantGroup.Resistivity.
            ReadingItem resistivity = new ReadingItem(StringTable.GetString1052(), StringTable.GetString1680(), StringTable.GetString1660(), 4.9e-07f, Experiment.ConstantGroup.Resistivity, false);
            ReadingItem diameter = new ReadingItem(StringTable.GetString745(), StringTable.GetString1681(), StringTable.GetString1445(), 0.4f, Experiment.ConstantGroup.None, false);
            addedToAuxiliaryExp1.AddVariable(internalResistance);
            addedToAuxiliaryExp1.AddVariable(boxResistance);
            addedToAuxiliaryExp1.AddVariable(emf);
            addedToAuxiliaryExp1.AddVariable(resistivity);
            addedToAuxiliaryExp1.AddVariable(diameter);
            return addedToAuxiliaryExp1;
        }

        protected override void RenderEmpty()
        {
            // With nothing to show, the meter reading is zero.
            reading = 0f;
        }

        protected override void RenderLocked()
        {
            float area = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745()));
            float resistivity = Graph.GetValue(StringTable.GetString1052());
            float internalResistance = Graph.GetValue(StringTable.GetString1623());
            float boxResistance = Graph.GetValue(StringTable.GetString1643());
            float percent = Graph.GetValue(StringTable.GetString247());
            // This is the same wire-resistance and current formula as the CloneTable loop, but for
            // the current slider value; a change to one must be mirrored in the other.
            float wireResistance = resistivity * percent * 0.01f / area;
            float emf = Graph.GetValue(StringTable.GetString1346());
            float parallel = wireResistance * boxResistance / (wireResistance + boxResistance);
            reading = emf / (internalResistance + parallel);
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            // The fit runs on a fresh clone, so the result follows the current session values.
            SweepTable db = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(db);
            float boxResistance = Graph.GetValue(StringTable.GetString1643());
            // Only key 0 is filled: the fitted intercept times the box resistance, rounded to
            // significant figures.
            results[0] = AcousticMath.RoundSignificant(fit.Intercept() * boxResistance);
            return results;
        }
    }
}
