/*
 * Computes and draws a divider circuit. A slider splits a uniform wire into a left part, in
 * parallel with a load RL, and a right part, in series with the source and its internal resistance
 * r. The page shows the load's voltage and current on two meters, moves the slider marker along
 * the wire, and colours an indicator by the fraction of the largest possible load current.
 * BuildLayout must run first to capture bounds, create both meters and set maxCurrent. RenderEmpty
 * or RenderLocked then set voltage and current, which UpdateView draws. CloneTable repeats the
 * RenderLocked formula for each swept slider value and adds base-10 logs of V and I, and
 * GetExtraValues fits one log against the other.
 */
using System;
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
    internal class LogScalePage : ChartSeries
    {
        private SvgElement sliderMarker;
        private SvgElement indicator;
        private SvgElement lockOverlay;
        private SvgElement sliderLine;
        private RectangleF currentMeterBounds;
        private RectangleF voltageMeterBounds;
        private RectangleF panelBounds;
        private RectangleF wireBounds;
        private RectangleF sliderBounds;
        private RectangleF sourceBounds;
        private PointF sourceCenter;
        private PointF sliderPivot;
        private Text2 sourceLabel;
        private SvgElement wireGrid;
        private MeterScaleStandard currentMeter;
        private MeterScaleCompact voltageMeter;
        /// <summary>
        /// Pixel width of the wire, used by ToWireOffset to turn a 0–100 value into a horizontal
        /// offset.
        /// </summary>
        private float wireWidth;
        /// <summary>
        /// emf ÷ RL, the reference that the indicator's level is divided by. It is set in
        /// BuildLayout and recomputed in RenderLocked.
        /// </summary>
        private float maxCurrent;
        private PointF sliderPosition;
        private float voltage;
        private float current;

        public LogScalePage(string name) : base(name)
        {
        }

        public override void BuildLayout()
        {
            SvgElement currentMeterArea = Document.GetElementById(StringTable.jdk());
            SvgElement voltageMeterArea = Document.GetElementById(StringTable.jdq());
            SvgElement panel = Document.GetElementById(StringTable.kgr());
            SvgElement wire = Document.GetElementById(StringTable.jnd());
            sliderMarker = Document.GetElementById(StringTable.kex());
            SvgElement source = Document.GetElementById(StringTable.keg());
            indicator = Document.GetElementById(StringTable.kgs());
            lockOverlay = Document.GetElementById(StringTable.GetString300());
            SvgElement root = Document.GetRootElement();
            sliderLine = ExperimentBase.AddOptionalBold(root, false, StringTable.kfd());
            sliderLine.SetAttribute(StringTable.GetString154(), 5, false);
            SvgElement pivot = Document.GetElementById(StringTable.kfc());
            currentMeterArea.SetVisibility(false);
            voltageMeterArea.SetVisibility(false);
            wire.SetVisibility(false);
            currentMeterBounds = currentMeterArea.GetBounds2();
            voltageMeterBounds = voltageMeterArea.GetBounds2();
            panelBounds = panel.GetBounds2();
            wireBounds = wire.GetBounds2();
            // Bounds of the marker as first drawn. UpdateView keeps this Y and height and only
            // moves the marker horizontally.
            sliderBounds = sliderMarker.GetTransformedPath().GetBounds();
            sourceBounds = source.GetTransformedPath().GetBounds();
            sourceCenter = new PointF(sourceBounds.X + sourceBounds.Width / 2f, sourceBounds.Y + sourceBounds.Height / 2f);
            sliderPivot = pivot.GetCenter();
            sourceLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
            float emf = Graph.GetVariable(StringTable.jtt()).RoundedValue();
            sourceLabel.Text = emf.ToString() + StringTable.GetString126();
            sourceLabel.AlignTo(sourceCenter, ContentAlignment.MiddleCenter, true);
            // A grid drawn over the hidden wire's bounds, added once and not touched again.
            wireGrid = root.AddChildFromXml(GridAxis.BuildGridPath(wireBounds, StringTable.GetString0(), false, 5, 100), -1);
            currentMeter = (MeterScaleStandard)ApparatusDefinition.CreateInstrument(StringTable.jdk());
            voltageMeter = (MeterScaleCompact)ApparatusDefinition.CreateInstrument(StringTable.jdq());
            // Both meters receive the same two option values, so they share these settings.
            Dictionary<string, object> options = new Dictionary<string, object>();
            options[StringTable.jwx()] = 10;
            options[StringTable.jij()] = 6;
            currentMeter.ApplyOptions(options);
            voltageMeter.ApplyOptions(options);
            // The meters are rendered here at build time, and UpdateView renders them again on
            // every update.
            currentMeter.RenderInBounds(currentMeterBounds, ContentAlignment.MiddleCenter);
            voltageMeter.RenderInBounds(voltageMeterBounds, ContentAlignment.MiddleCenter);
            Annotations.Add(currentMeter.Canvas.GetRootElement());
            Annotations.Add(voltageMeter.Canvas.GetRootElement());
            wireWidth = wireBounds.Width;
            float loadResistance = Graph.GetValue(StringTable.kfe());
            float sourceEmf = Graph.GetValue(StringTable.jtt());
            // The current the load would carry with the whole emf across it; the defaults 6 and 4
            // give 1.5. The load only gets part of the emf, so the level in UpdateView stays below
            // 1 while r or the right part is above zero.
            maxCurrent = sourceEmf / loadResistance;
        }

        private float ToWireOffset(float percent)
        {
            // Maps a percentage to pixels. For example, 20 on a wire 300 wide gives 60, and 100
            // reaches the wire's right edge.
            return percent / 100f * wireWidth;
        }

        public override void UpdateView()
        {
            // The voltage and current read below are set only by RenderEmpty and RenderLocked in
            // this class.
            Render();
            Document.GetRootElement().ResetComputedStyles();
            lockOverlay.SetVisibility(IsLocked);
            currentMeter.CurrentValue = current;
            voltageMeter.CurrentValue = voltage;
            float sliderLength = Graph.GetValue(StringTable.GetString247());
            float offset = ToWireOffset(sliderLength);
            // The marker keeps its original Y and moves so its top centre sits at the wire's left
            // edge plus the offset.
            sliderPosition = new PointF(wireBounds.X + offset, sliderBounds.Y);
            sliderMarker.AlignTo(sliderPosition, ContentAlignment.TopCenter, true);
            // The line runs from the pivot to the bottom of the marker, found by adding the
            // marker's height to its top.
            ExperimentBase.SetLineEndpoints(sliderLine, sliderPivot, new PointF(sliderPosition.X, sliderPosition.Y + sliderBounds.Height));
            // Fraction of the largest current. For example, 0.5 against 1.5 gives about 0.33, and
            // this value selects the indicator colour.
            float level = current / maxCurrent;
            string color = ExperimentBase.GetColorForValue(level);
            indicator.SetAttribute(StringTable.GetString117(), color, true);
            indicator.SetAttribute(StringTable.GetString118(), color, true);
            // An exact zero, as left by RenderEmpty, dims the indicator to 0.3 opacity; any
            // nonzero current shows it at full opacity.
            float opacity = level == 0f ? 0.3f : 1f;
            indicator.SetAttribute(StringTable.GetString156(), opacity, true);
            indicator.SetAttribute(StringTable.GetString165(), opacity, true);
            currentMeter.RenderInBounds(currentMeterBounds, ContentAlignment.MiddleCenter);
            voltageMeter.RenderInBounds(voltageMeterBounds, ContentAlignment.MiddleCenter);
            currentMeter.RefreshDefault();
            voltageMeter.RefreshDefault();
        }

        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
            List<LineShape> shapes = new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            // A single linear series over the log-current column (kgt) and the log-voltage column
            // (kgu), with slope and intercept turned on.
            axes.Add(new KeyValuePair<string, string>(StringTable.kgt(), StringTable.kgu()));
            Chart2 chart = new Chart2(axes, shapes);
            chart.Items[0].HasSlope = true;
            chart.Items[0].HasIntercept = true;
            return chart;
        }

        public override SweepTable CloneTable()
        {
            // The first variable added in CreateTable, the slider column, is the input read in the
            // loop. Every key written below is a column added there.
            SweepTable table = Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            float internalResistance = Graph.GetValue(StringTable.kek());
            float loadResistance = Graph.GetValue(StringTable.kfe());
            float emf = Graph.GetValue(StringTable.jtt());
            // Cross-section from the diameter variable. Each wire part's resistance is resistivity
            // × length × 0.01 ÷ area.
            float area = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.iwq()));
            float wireLength = Graph.GetValue(StringTable.GetString54());
            float resistivity = Graph.GetValue(StringTable.jil());
            for (int i = 0; i < steps; i++)
            {
                float sliderLength = table.GetResults()[StringTable.GetString247()][i];
                float leftResistance = resistivity * sliderLength * 0.01f / area;
                // The left and right lengths add up to the whole wire length, so moving the slider
                // shifts resistance from one part to the other.
                float rightResistance = resistivity * (wireLength - sliderLength) * 0.01f / area;
                // The left part in parallel with the load, RL·Rleft/(RL + Rleft). For example, 4
                // and 4 give 2.
                float parallel = loadResistance * leftResistance / (loadResistance + leftResistance);
                // The emf divides over r, the right part and the parallel pair in series. The load
                // sees the share across the pair.
                float loadVoltage = emf / (internalResistance + rightResistance + parallel) * parallel;
                float loadCurrent = loadVoltage / loadResistance;
                table.GetResults()[StringTable.GetString126()][i] = AcousticMath.RoundSignificant(loadVoltage);
                table.GetResults()[StringTable.kel()][i] = AcousticMath.RoundSignificant(loadCurrent);
                table.GetResults()[StringTable.kgu()][i] = AcousticMath.RoundSignificant(Math.Log10(loadVoltage));
                table.GetResults()[StringTable.kgt()][i] = AcousticMath.RoundSignificant(Math.Log10(loadCurrent));
            }
            return table;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.GetString247(), StringTable.kgv(), StringTable.jkp(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString126(), StringTable.keo(), StringTable.GetString126(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.kel(), StringTable.ken(), StringTable.GetString369(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.kgu(), StringTable.kgw(), StringTable.GetString0(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.kgt(), StringTable.kgx(), StringTable.GetString0(), 0f, ConstantGroup.None, false));
            // Sweeps the slider column from 10 to 60 in steps of 10.
            table.SetMinValue(10f);
            table.SetMaxValue(60f);
            table.SetStepValue(10f);
            return table;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // Limits of 1 to 100 keep the marker on the wire and keep the left part's resistance
            // above zero.
            ReadingItem sliderLength = new ReadingItem(StringTable.GetString247(), StringTable.kgv(), StringTable.jkp(), 20f, ConstantGroup.None, false);
            sliderLength.Max = 100f;
            sliderLength.Min = 1f;
            sliderLength.Step = 1f;
            session.AddVariable(sliderLength);
            session.VariableNames.Add(sliderLength.Key);
            ReadingItem internalResistance = new ReadingItem(StringTable.kek(), StringTable.ket(), StringTable.jvq(), 0.5f, ConstantGroup.None, false);
            ReadingItem loadResistance = new ReadingItem(StringTable.kfe(), StringTable.kgy(), StringTable.jvq(), 4f, ConstantGroup.None, false);
            ReadingItem emf = new ReadingItem(StringTable.jtt(), StringTable.kgz(), StringTable.GetString126(), 6f, ConstantGroup.None, true);
            ReadingItem resistivity = new ReadingItem(StringTable.jil(), StringTable.kfu(), StringTable.kfv(), 4.9e-07f, ConstantGroup.Resistivity, false);
            ReadingItem diameter = new ReadingItem(StringTable.iwq(), StringTable.kfw(), StringTable.jxo(), 0.4f, ConstantGroup.None, false);
            ReadingItem wireLength = new ReadingItem(StringTable.GetString54(), StringTable.kha(), StringTable.jkp(), 100f, ConstantGroup.None, true);
            session.AddVariable(internalResistance);
            session.AddVariable(loadResistance);
            session.AddVariable(emf);
            session.AddVariable(resistivity);
            session.AddVariable(diameter);
            session.AddVariable(wireLength);
            return session;
        }

        protected override void RenderEmpty()
        {
            // Clearing both makes UpdateView show zero on the meters and dim the indicator.
            voltage = 0f;
            current = 0f;
        }

        protected override void RenderLocked()
        {
            float loadResistance = Graph.GetValue(StringTable.kfe());
            float area = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.iwq()));
            float resistivity = Graph.GetValue(StringTable.jil());
            float internalResistance = Graph.GetValue(StringTable.kek());
            float wireLength = Graph.GetValue(StringTable.GetString54());
            float sliderLength = Graph.GetValue(StringTable.GetString247());
            float leftResistance = resistivity * sliderLength * 0.01f / area;
            float rightResistance = resistivity * (wireLength - sliderLength) * 0.01f / area;
            float emf = Graph.GetValue(StringTable.jtt());
            float parallel = loadResistance * leftResistance / (loadResistance + leftResistance);
            // Same circuit as CloneTable: the total current through r, the right part and the
            // parallel pair. The pair's voltage is the load voltage, and the load current is that
            // voltage ÷ RL.
            float totalCurrent = emf / (internalResistance + rightResistance + parallel);
            voltage = totalCurrent * parallel;
            current = voltage / loadResistance;
            // Recomputed here, so the indicator's reference follows the present emf and RL rather
            // than the values seen at build time.
            maxCurrent = emf / loadResistance;
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            SweepTable table = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(table);
            // Ten to the power of the intercept gives back RL. With the default 4, the intercept
            // is about 0.602, and 10^0.602 ≈ 4. The result is approximate, because the table
            // columns were rounded first.
            results[0] = AcousticMath.RoundSignificant(Math.Pow(10d, fit.Intercept()));
            return results;
        }
    }
}
