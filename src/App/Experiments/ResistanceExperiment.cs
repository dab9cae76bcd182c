/*
 * Two chart-backed experiment views share one lifecycle. BuildLayout looks up placeholder SVG
 * elements by id, hides most of them, records their bounds and creates instruments to draw there;
 * UpdateView then re-renders from the session values. CreateGraph defines the adjustable session
 * variables, CreateTable defines the sweep columns and range, and CloneTable fills a copy of that
 * table by evaluating the circuit formulas for every sweep row. RenderLocked computes live
 * readings into fields that UpdateView pushes to the instruments, RenderEmpty zeroes them, and
 * GetExtraValues reduces a line fitted to the cloned table to one number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;
using Experiments;

namespace App.Experiments
{
    /// <summary>
    /// Models a source with internal resistance driving one external resistor: current = source /
    /// (internal + external) and voltage = current × external.
    /// </summary>
    internal class ResistanceExperiment : ChartSeries
    {
        /// <summary>
        /// Layout rectangles are captured once in BuildLayout from placeholders, and UpdateView
        /// re-renders the instruments into them on every update.
        /// </summary>
        private RectangleF ammeterBounds;
        private RectangleF voltmeterBounds;
        private RectangleF dialBounds;
        private RectangleF labelBounds;
        /// <summary>
        /// Centre of the label anchor's bounds; the source label is re-centred on this point after
        /// each text change.
        /// </summary>
        private PointF labelCenter;
        private SvgElement lockedIndicator;
        private Text2 sourceLabel;
        private MeterScaleStandard ammeter;
        private MeterScaleCompact voltmeter;
        private LogLabelAxis resistanceDial;
        /// <summary>
        /// Readings written by RenderEmpty or RenderLocked and copied onto the meters in
        /// UpdateView.
        /// </summary>
        private float current;
        private float voltage;

        public ResistanceExperiment(string name) : base(name) { }

        // 实验UI控件初始化
        public override void BuildLayout()
        {
            SvgElement ammeterElement = Document.GetElementById(StringTable.GetString921());
            SvgElement voltmeterElement = Document.GetElementById(StringTable.GetString927());
            SvgElement dialElement = Document.GetElementById(StringTable.GetString1618());
            SvgElement labelAnchor = Document.GetElementById(StringTable.GetString1619());
            lockedIndicator = Document.GetElementById(StringTable.GetString300());

            // The placeholders are hidden so only the instruments drawn into their bounds show;
            // the label anchor is left visible.
            ammeterElement.SetVisibility(false);
            voltmeterElement.SetVisibility(false);
            dialElement.SetVisibility(false);

            // 获取这些控件的显示区域
            ammeterBounds = ammeterElement.GetBounds2();
            voltmeterBounds = voltmeterElement.GetBounds2();
            dialBounds = dialElement.GetBounds2();
            // The label anchor's bounds come from its transformed path rather than GetBounds2,
            // unlike the three placeholders above.
            labelBounds = labelAnchor.GetTransformedPath().GetBounds();
            // For example, bounds at X 100, Y 40, width 60 and height 20 give a centre of (130,
            // 50).
            labelCenter = new PointF(labelBounds.X + labelBounds.Width / 2f, labelBounds.Y + labelBounds.Height / 2f);
            sourceLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());

            // The ammeter and voltmeter are created with the same keys used to find their
            // placeholders; the dial's instrument key differs from its placeholder id.
            ammeter = (MeterScaleStandard)ApparatusDefinition.CreateInstrument(StringTable.GetString921());
            voltmeter = (MeterScaleCompact)ApparatusDefinition.CreateInstrument(StringTable.GetString927());
            resistanceDial = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString934());

            // Adding each instrument canvas root to Annotations attaches it to this view;
            // positioning happens later in UpdateView.
            Annotations.Add(ammeter.Canvas.GetRootElement());
            Annotations.Add(voltmeter.Canvas.GetRootElement());
            Annotations.Add(resistanceDial.Canvas.GetRootElement());

            // The dial is set once from the session's external resistance; UpdateView only
            // re-renders and refreshes it and never assigns a new value.
            resistanceDial.CurrentValue = Graph.GetValue(StringTable.GetString1128());
        }

        /// <summary>
        /// Needs BuildLayout to have run first, since every field dereferenced here is assigned
        /// there.
        /// </summary>
        public override void UpdateView()
        {
            Render();
            Document.GetRootElement().ResetComputedStyles();

            ReadingItem source = Graph.GetVariableByName(StringTable.GetString1346());
            // The label shows the rounded source value followed by a fixed suffix string, and is
            // rewritten on every update.
            sourceLabel.Text = source.RoundedValue().ToString() + StringTable.GetString1620();
            // The transform is cleared before AlignTo so each update positions the label afresh at
            // labelCenter.
            sourceLabel.Attributes.Transform = null;
            sourceLabel.AlignTo(labelCenter, ContentAlignment.MiddleCenter, true);

            ammeter.RenderInBounds(ammeterBounds, ContentAlignment.MiddleCenter);
            voltmeter.RenderInBounds(voltmeterBounds, ContentAlignment.MiddleCenter);
            resistanceDial.RenderInBounds(dialBounds, ContentAlignment.MiddleCenter);

            // The locked indicator is shown or hidden to match IsLocked on every update.
            lockedIndicator.SetVisibility(IsLocked);

            // 电表读数
            ammeter.CurrentValue = current;
            voltmeter.CurrentValue = voltage;

            ammeter.RefreshDefault();
            voltmeter.RefreshDefault();
            resistanceDial.RefreshDefault();
        }

        /// <summary>
        /// A single linear series over the two reciprocal columns that CloneTable fills, which
        /// GetExtraValues later fits.
        /// </summary>
        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
            List<Experiment.LineShape> shapes = new List<Experiment.LineShape>();
            shapes.Add(Experiment.LineShape.LINEAR);
            axes.Add(new KeyValuePair<string, string>(StringTable.GetString1621(), StringTable.GetString1622()));
            return new Chart2(axes, shapes);
        }

        public override SweepTable CloneTable()
        {
            // Works on a clone so the table built by CreateTable is left unchanged;
            // FillFirstVariable runs before CountSteps and before the loop reads the first column.
            SweepTable table = Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            // Both resistances are read once, so every row shares them and only the swept source
            // value changes between rows.
            float internalResistance = Graph.GetValue(StringTable.GetString1623());
            float resistance = Graph.GetValue(StringTable.GetString1128());
            for (int i = 0; i < steps; i++)
            {
                // Example: source 1.5, internal 0.5 and resistance 2 give current 1.5 / 2.5 = 0.6
                // and voltage 0.6 × 2 = 1.2.
                float stepCurrent = table.GetResults()[StringTable.GetString1346()][i] / (internalResistance + resistance);
                float stepVoltage = stepCurrent * resistance;
                table.GetResults()[StringTable.GetString1624()][i] = AcousticMath.RoundSignificant(stepCurrent);
                table.GetResults()[StringTable.GetString126()][i] = AcousticMath.RoundSignificant(stepVoltage);
                // Continuing the example, 1/current ≈ 1.667 and 1/voltage ≈ 0.833; in every row
                // 1/voltage = (1/resistance)·(1/current), so with a fixed resistance the
                // reciprocal points lie on one line through the origin.
                table.GetResults()[StringTable.GetString1621()][i] = AcousticMath.RoundSignificant(1f / stepCurrent);
                table.GetResults()[StringTable.GetString1622()][i] = AcousticMath.RoundSignificant(1f / stepVoltage);
            }
            return table;
        }

        protected override SweepTable CreateTable()
        {
            // Five columns: the swept source value first, then current, voltage and the two
            // reciprocals, in the keys CloneTable writes.
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.GetString1346(), StringTable.GetString1625(), StringTable.GetString126(), 0f, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1624(), StringTable.GetString1626(), StringTable.GetString369(), 0f, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString126(), StringTable.GetString1627(), StringTable.GetString126(), 0f, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1621(), StringTable.GetString1628(), StringTable.GetString1629(), 0f, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1622(), StringTable.GetString1630(), StringTable.GetString1622(), 0f, Experiment.ConstantGroup.None, false));
            // The sweep runs from 1.5 to 7.5 in steps of 1.5, so no row has a zero source.
            table.SetMinValue(1.5f);
            table.SetMaxValue(7.5f);
            table.SetStepValue(1.5f);
            return table;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // The source is adjustable from 0.5 to 10 in 0.1 steps with default 1.5, and only its
            // key goes into VariableNames; the two resistances (0.5 and 2) are added as variables
            // alone.
            ReadingItem source = new ReadingItem(StringTable.GetString1346(), StringTable.GetString1631(), StringTable.GetString126(), 1.5f, Experiment.ConstantGroup.None, false);
            source.Max = 10f;
            source.Min = 0.5f;
            source.Step = 0.1f;
            session.AddVariable(source);
            session.VariableNames.Add(source.Key);
            ReadingItem internalResistance = new ReadingItem(StringTable.GetString1623(), StringTable.GetString1632(), StringTable.GetString1395(), 0.5f, Experiment.ConstantGroup.None, false);
            ReadingItem resistance = new ReadingItem(StringTable.GetString1128(), StringTable.GetString1633(), StringTable.GetString1395(), 2f, Experiment.ConstantGroup.None, true);
            session.AddVariable(internalResistance);
            session.AddVariable(resistance);
            return session;
        }

        protected override void RenderEmpty()
        {
            // Zeroes both readings so the meters rest at zero.
            current = 0f;
            voltage = 0f;
        }

        protected override void RenderLocked()
        {
            float internalResistance = Graph.GetValue(StringTable.GetString1623());
            float resistance = Graph.GetValue(StringTable.GetString1128());
            float source = Graph.GetValueByName(StringTable.GetString1346());
            // Same formulas as CloneTable, but applied to the session's current source value
            // instead of a sweep row.
            current = source / (internalResistance + resistance);
            voltage = current * resistance;
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            // The fit runs on a freshly computed CloneTable, so the result follows the current
            // session resistances; Series.Items[0] is the single series from CreateSeries.
            SweepTable table = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(table);
            // Takes the reciprocal of the fitted slope: with 1/current on x the slope is
            // 1/resistance, so the example resistance of 2 gives 2. The result has a single entry
            // at key 0.
            results[0] = AcousticMath.RoundSignificant(1f / fit.Slope());
            return results;
        }
    }

    /// <summary>
    /// Models a bridge in which a reference resistor in series with a selected test wire sits in
    /// parallel with a uniform bridge wire tapped by a slider; the galvanometer reads the voltage
    /// difference between the two junctions.
    /// </summary>
    internal class ResistivityExperiment : ChartSeries
    {
        private RectangleF galvanometerBounds;
        private RectangleF dialBounds;
        private RectangleF labelBounds;
        private RectangleF resistorBounds;
        private RectangleF wire1Bounds;
        private RectangleF slider1Bounds;
        private RectangleF slider2Bounds;
        private RectangleF wire2Bounds;
        private SvgElement lockedIndicator;
        private Text2 sourceLabel;
        private SvgElement lead1;
        private SvgElement slider1;
        private SvgElement grid1;
        private SvgElement grid2;
        private RandomScale galvanometer;
        private LogLabelAxis resistanceDial;
        private SvgElement lead2;
        private SvgElement slider2;
        private PointF labelCenter;
        private PointF lead1Anchor;
        private PointF slider1Position;
        private PointF lead2Anchor;
        private PointF slider2Position;
        /// <summary>
        /// Written by RenderEmpty or RenderLocked and pushed to the galvanometer in UpdateView.
        /// </summary>
        private float galvanometerCurrent;
        /// <summary>
        /// Pixel width of wire 1, used by PercentToWidth to place both sliders.
        /// </summary>
        private float wireLength;

        public ResistivityExperiment(string name) : base(name) { }

        // 实验UI控件初始化
        public override void BuildLayout()
        {
            SvgElement galvanometerElement = Document.GetElementById(StringTable.GetString923());
            SvgElement dialElement = Document.GetElementById(StringTable.GetString1618());
            SvgElement resistorElement = Document.GetElementById(StringTable.GetString1634());
            SvgElement wire1Element = Document.GetElementById(StringTable.GetString1635());
            slider1 = Document.GetElementById(StringTable.GetString1636());
            SvgElement labelAnchor = Document.GetElementById(StringTable.GetString1619());
            SvgElement lead1Element = Document.GetElementById(StringTable.GetString1638());
            SvgElement wire2Element = Document.GetElementById(StringTable.GetString1639());
            slider2 = Document.GetElementById(StringTable.GetString1640());
            SvgElement lead2Element = Document.GetElementById(StringTable.GetString1641());
            lockedIndicator = Document.GetElementById(StringTable.GetString300());
            SvgElement root = Document.GetRootElement();

            // Two lead lines are created on the root with an attribute set to 5; UpdateView moves
            // their endpoints to follow the sliders.
            lead1 = ExperimentBase.AddOptionalBold(root, false, StringTable.GetString1642());
            lead1.SetAttribute(StringTable.GetString154(), 5, false);
            lead2 = ExperimentBase.AddOptionalBold(root, false, StringTable.GetString1642());
            lead2.SetAttribute(StringTable.GetString154(), 5, false);

            // Only the galvanometer, dial and wire placeholders are hidden; the resistor, sliders
            // and lead anchors stay visible.
            galvanometerElement.SetVisibility(false);
            wire1Element.SetVisibility(false);
            dialElement.SetVisibility(false);
            wire2Element.SetVisibility(false);

            // 获取这些控件的显示区域
            galvanometerBounds = galvanometerElement.GetBounds2();
            dialBounds = dialElement.GetBounds2();
            resistorBounds = resistorElement.GetBounds2();
            wire1Bounds = wire1Element.GetBounds2();
            // Slider bounds come from the transformed path; their Y and Height are reused on each
            // update as the sliders' fixed vertical placement.
            slider1Bounds = slider1.GetTransformedPath().GetBounds();
            wire2Bounds = wire2Element.GetBounds2();
            slider2Bounds = slider2.GetTransformedPath().GetBounds();
            labelBounds = labelAnchor.GetTransformedPath().GetBounds();
            labelCenter = new PointF(labelBounds.X + labelBounds.Width / 2f, labelBounds.Y + labelBounds.Height / 2f);
            lead1Anchor = lead1Element.GetCenter();
            lead2Anchor = lead2Element.GetCenter();

            sourceLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
            // The source label is set once here; UpdateView never rewrites it, unlike
            // ResistanceExperiment, which refreshes its label every update.
            float sourceValue = Graph.GetVariable(StringTable.GetString1346()).RoundedValue();
            sourceLabel.Text = sourceValue.ToString() + StringTable.GetString126();
            sourceLabel.AlignTo(labelCenter, ContentAlignment.MiddleCenter, true);

            // Grid overlays are built over each wire's bounds and added to the root.
            grid1 = root.AddChildFromXml(GridAxis.BuildGridPath(wire1Bounds, StringTable.GetString0(), false, 5, 100), -1);
            grid2 = root.AddChildFromXml(GridAxis.BuildGridPath(wire2Bounds, StringTable.GetString0(), false, 5, 100), -1);

            galvanometer = (RandomScale)ApparatusDefinition.CreateInstrument(StringTable.GetString923());
            resistanceDial = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString934());

            // The dial is rendered and refreshed only here, while the galvanometer is re-rendered
            // on every update.
            galvanometer.RenderInBounds(galvanometerBounds, ContentAlignment.MiddleCenter);
            resistanceDial.RenderInBounds(dialBounds, ContentAlignment.MiddleCenter);
            Annotations.Add(galvanometer.Canvas.GetRootElement());
            Annotations.Add(resistanceDial.Canvas.GetRootElement());

            // The dial shows the reference resistance, read once at layout time.
            resistanceDial.CurrentValue = Graph.GetValue(StringTable.GetString1643());
            resistanceDial.RefreshDefault();

            // Both sliders are scaled by this width, including slider 2, which is offset from
            // wire2Bounds.X.
            wireLength = wire1Bounds.Width;
        }

        /// <summary>
        /// Maps a 0 to 100 percentage onto the wire's pixel width; for example a width of 200 and
        /// 25 percent give an offset of 50, 0 gives the wire's start and 100 its end.
        /// </summary>
        private float PercentToWidth(float percent)
        {
            return percent / 100f * wireLength;
        }

        /// <summary>
        /// Requires BuildLayout to have run, since every element and bound used here is assigned
        /// there.
        /// </summary>
        public override void UpdateView()
        {
            Render();
            Document.GetRootElement().ResetComputedStyles();
            lockedIndicator.SetVisibility(IsLocked);

            // Slider 2 tracks the variable CreateGraph names length (1 to 100).
            float percent2 = Graph.GetValue(StringTable.GetString1339());
            float offset2 = PercentToWidth(percent2);
            // Only X moves along the wire; Y stays at the slider's original top edge, and the
            // cleared transform lets AlignTo place it from scratch.
            slider2Position = new PointF(wire2Bounds.X + offset2, slider2Bounds.Y);
            slider2.Attributes.Transform = null;
            slider2.AlignTo(slider2Position, ContentAlignment.TopCenter, true);
            // Lead 2 ends at the slider's bottom edge (top plus height), whereas lead 1 below ends
            // at slider 1's top-centre point.
            ExperimentBase.SetLineEndpoints(lead2, lead2Anchor, new PointF(slider2Position.X, slider2Position.Y + slider2Bounds.Height));

            // Slider 1 tracks the slider position variable, limited to 1 to 99 so it never sits at
            // either end of the wire.
            float percent1 = Graph.GetValue(StringTable.GetString247());
            float offset1 = PercentToWidth(percent1);
            slider1Position = new PointF(wire1Bounds.X + offset1, slider1Bounds.Y);
            slider1.Attributes.Transform = null;
            slider1.AlignTo(slider1Position, ContentAlignment.TopCenter, true);
            ExperimentBase.SetLineEndpoints(lead1, lead1Anchor, slider1Position);

            // 检流计读数
            galvanometer.CurrentValue = galvanometerCurrent;
            galvanometer.RenderInBounds(galvanometerBounds, ContentAlignment.MiddleCenter);
            galvanometer.RefreshDefault();
        }

        /// <summary>
        /// The axis pair is the two wire resistance columns that CloneTable computes.
        /// </summary>
        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
            List<Experiment.LineShape> shapes = new List<Experiment.LineShape>();
            shapes.Add(Experiment.LineShape.LINEAR);
            axes.Add(new KeyValuePair<string, string>(StringTable.GetString1644(), StringTable.GetString1645()));
            return new Chart2(axes, shapes);
        }

        public override SweepTable CloneTable()
        {
            SweepTable table = Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            // CloneTable reads only the second and third resistivity and diameter variables.
            float referenceResistance = Graph.GetValue(StringTable.GetString1643());
            float bridgeLength = Graph.GetValue(StringTable.GetString54());
            float area2 = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString1211()));
            float area3 = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString1210()));
            float resistivity2 = Graph.GetValue(StringTable.GetString1227());
            float resistivity3 = Graph.GetValue(StringTable.GetString1239());
            for (int i = 0; i < steps; i++)
            {
                float length = table.GetResults()[StringTable.GetString1339()][i];
                // resistance = resistivity × length × 0.01 / area. Both wires share each row's
                // length, so resistance3 / resistance2 is the constant
                // (resistivity3·area2)/(resistivity2·area3), and the charted pair lies on a line
                // through the origin.
                float resistance2 = resistivity2 * length * 0.01f / area2;
                float resistance3 = resistivity3 * length * 0.01f / area3;
                float ratio2 = referenceResistance / resistance2;
                // balance = bridgeLength·R/(Rref+R) and rest = bridgeLength·Rref/(Rref+R); rest is
                // the slider position at which RenderLocked's difference is zero. For example,
                // bridgeLength 100, Rref 2 and R 2 give ratio 1, balance 50 and rest 50.
                float balance2 = bridgeLength / (ratio2 + 1f);
                float rest2 = bridgeLength - balance2;
                float ratio3 = referenceResistance / resistance3;
                float balance3 = bridgeLength / (ratio3 + 1f);
                float rest3 = bridgeLength - balance3;
                table.GetResults()[StringTable.GetString1646()][i] = AcousticMath.RoundSignificant(rest2);
                table.GetResults()[StringTable.GetString1647()][i] = AcousticMath.RoundSignificant(balance2);
                table.GetResults()[StringTable.GetString1644()][i] = AcousticMath.RoundSignificant(resistance2);
                table.GetResults()[StringTable.GetString1648()][i] = AcousticMath.RoundSignificant(rest3);
                table.GetResults()[StringTable.GetString1649()][i] = AcousticMath.RoundSignificant(balance3);
                table.GetResults()[StringTable.GetString1645()][i] = AcousticMath.RoundSignificant(resistance3);
            }
            return table;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            // Seven columns: the swept length, then rest, balance and resistance for the second
            // wire, and the same three for the third.
            table.AddVariable(new ReadingItem(StringTable.GetString1339(), StringTable.GetString1650(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1646(), StringTable.GetString1651(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1647(), StringTable.GetString1652(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1644(), StringTable.GetString1653(), StringTable.GetString1395(), 0f, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1648(), StringTable.GetString1654(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1649(), StringTable.GetString1655(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1645(), StringTable.GetString1656(), StringTable.GetString1395(), 0f, Experiment.ConstantGroup.None, false));
            // The length column sweeps from 60 to 100 in steps of 10.
            table.SetMinValue(60f);
            table.SetMaxValue(100f);
            table.SetStepValue(10f);
            return table;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // A categorical choice between two labelled options with values 0 and 1, which
            // ComputeWireResistance turns into a key suffix.
            ReadingItem wireSelection = new ReadingItem(StringTable.GetString1657(), StringTable.GetString1658(), StringTable.GetString0(), 0f, Experiment.ConstantGroup.None, false);
            wireSelection.Max = 1f;
            wireSelection.Min = 0f;
            wireSelection.Step = 1f;
            wireSelection.Categories = new List<string> { StringTable.GetString369(), StringTable.GetString370() };
            wireSelection.IsCategorical = true;
            session.AddVariable(wireSelection);
            session.VariableNames.Add(wireSelection.Key);

            // Length ranges from 1 to 100 (default 10) and the slider from 1 to 99 in 0.1 steps
            // (default 25); both are listed in VariableNames.
            ReadingItem length = new ReadingItem(StringTable.GetString1339(), StringTable.GetString1650(), StringTable.GetString1108(), 10f, Experiment.ConstantGroup.None, false);
            length.Max = 100f;
            length.Min = 1f;
            length.Step = 1f;
            session.AddVariable(length);
            session.VariableNames.Add(length.Key);

            ReadingItem sliderPosition = new ReadingItem(StringTable.GetString247(), StringTable.GetString1650(), StringTable.GetString1108(), 25f, Experiment.ConstantGroup.None, false);
            sliderPosition.Max = 99f;
            sliderPosition.Min = 1f;
            sliderPosition.Step = 0.1f;
            session.AddVariable(sliderPosition);
            session.VariableNames.Add(sliderPosition.Key);

            // The remaining variables are added without VariableNames entries; the three
            // resistivities belong to the Resistivity constant group.
            ReadingItem internalResistance = new ReadingItem(StringTable.GetString1623(), StringTable.GetString1632(), StringTable.GetString1395(), 0.5f, Experiment.ConstantGroup.None, false);
            ReadingItem referenceResistance = new ReadingItem(StringTable.GetString1643(), StringTable.GetString1633(), StringTable.GetString1395(), 2f, Experiment.ConstantGroup.None, true);
            ReadingItem source = new ReadingItem(StringTable.GetString1346(), StringTable.GetString1631(), StringTable.GetString126(), 3f, Experiment.ConstantGroup.None, true);
            ReadingItem resistivity1 = new ReadingItem(StringTable.GetString1052(), StringTable.GetString1659(), StringTable.GetString1660(), 4.9e-07f, Experiment.ConstantGroup.Resistivity, false);
            ReadingItem diameter1 = new ReadingItem(StringTable.GetString745(), StringTable.GetString1661(), StringTable.GetString1445(), 0.4f, Experiment.ConstantGroup.None, false);
            ReadingItem resistivity2 = new ReadingItem(StringTable.GetString1227(), StringTable.GetString1662(), StringTable.GetString1660(), 4.9e-07f, Experiment.ConstantGroup.Resistivity, false);
            ReadingItem diameter2 = new ReadingItem(StringTable.GetString1211(), StringTable.GetString1663(), StringTable.GetString1445(), 0.2f, Experiment.ConstantGroup.None, false);
            ReadingItem resistivity3 = new ReadingItem(StringTable.GetString1239(), StringTable.GetString1664(), StringTable.GetString1660(), 1.1e-06f, Experiment.ConstantGroup.Resistivity, false);
            ReadingItem diameter3 = new ReadingItem(StringTable.GetString1210(), StringTable.GetString1663(), StringTable.GetString1445(), 0.3f, Experiment.ConstantGroup.None, false);
            ReadingItem bridgeLength = new ReadingItem(StringTable.GetString54(), StringTable.GetString1665(), StringTable.GetString1108(), 100f, Experiment.ConstantGroup.None, true);
            ReadingItem galvanometerResistance = new ReadingItem(StringTable.GetString1207(), StringTable.GetString1666(), StringTable.GetString1395(), 2.5f, Experiment.ConstantGroup.None, false);
            session.AddVariable(internalResistance);
            session.AddVariable(referenceResistance);
            session.AddVariable(source);
            session.AddVariable(resistivity1);
            session.AddVariable(diameter1);
            session.AddVariable(resistivity2);
            session.AddVariable(diameter2);
            session.AddVariable(resistivity3);
            session.AddVariable(diameter3);
            session.AddVariable(bridgeLength);
            session.AddVariable(galvanometerResistance);
            return session;
        }

        protected override void RenderEmpty()
        {
            // Zeroes the reading so the galvanometer rests at zero.
            galvanometerCurrent = 0f;
        }

        protected override void RenderLocked()
        {
            // The bridge wire uses the first diameter and resistivity, so its left and right
            // resistances are proportional to position and to bridgeLength − position.
            float area = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745()));
            float resistivity = Graph.GetValue(StringTable.GetString1052());
            float galvanometerResistance = Graph.GetValue(StringTable.GetString1207());
            float internalResistance = Graph.GetValue(StringTable.GetString1623());
            float referenceResistance = Graph.GetValue(StringTable.GetString1643());
            float bridgeLength = Graph.GetValue(StringTable.GetString54());
            float position = Graph.GetValue(StringTable.GetString247());
            float restLength = bridgeLength - position;
            float leftResistance = resistivity * position * 0.01f / area;
            float rightResistance = resistivity * restLength * 0.01f / area;
            float wireResistance = ComputeWireResistance();
            float source = Graph.GetValue(StringTable.GetString1346());
            // The reference plus test branch in parallel with the whole bridge wire,
            // Ra·Rb/(Ra+Rb).
            float parallel = (referenceResistance + wireResistance) * (leftResistance + rightResistance) / (referenceResistance + wireResistance + (leftResistance + rightResistance));
            float totalCurrent = source / (internalResistance + parallel);
            float terminalVoltage = parallel * totalCurrent;
            float branchCurrent = terminalVoltage / (referenceResistance + wireResistance);
            float bridgeCurrent = terminalVoltage / (leftResistance + rightResistance);
            float referenceVoltage = branchCurrent * referenceResistance;
            float leftVoltage = bridgeCurrent * leftResistance;
            // Simplifies to leftVoltage − referenceVoltage =
            // terminalVoltage·(position/bridgeLength − Rref/(Rref+Rwire)). For example, position
            // 25 of 100 with Rref equal to Rwire gives terminalVoltage·(0.25 − 0.5), a negative
            // reading.
            float difference = terminalVoltage - referenceVoltage - (terminalVoltage - leftVoltage);
            // The difference is scaled by 1000 and divided by the galvanometer resistance (default
            // 2.5).
            galvanometerCurrent = difference * 1000f / galvanometerResistance;
        }

        /// <summary>
        /// Resistance of the selected test wire, using the same formula as the rows in CloneTable.
        /// </summary>
        private float ComputeWireResistance()
        {
            float selection = Graph.GetValue(StringTable.GetString1657());
            // The lookup key gets a suffix built from selection + 1: selection 0 appends "1" and
            // selection 1 appends "2".
            float area = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745() + (selection + 1f).ToString()));
            float resistivity = Graph.GetValue(StringTable.GetString1052() + (selection + 1f).ToString());
            float length = Graph.GetValue(StringTable.GetString1339());
            return resistivity * length * 0.01f / area;
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            SweepTable table = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(table);
            // Takes the square root of the slope fitted over the two wire resistance columns; the
            // result has a single entry at key 0.
            results[0] = AcousticMath.RoundSignificant(Math.Sqrt(fit.Slope()));
            return results;
        }
    }
}
