/*
 * Computes the voltage across a load RL in series with a swept resistance R and an internal
 * resistance r, V = emf·RL/(r + R + RL), and shows it on an SVG diagram with a voltmeter and two
 * scales. BuildLayout must run before UpdateView. It hides the placeholder areas, keeps their
 * bounds, labels the source and creates the instruments that UpdateView renders into those bounds.
 * RenderEmpty and RenderLocked set the voltage field that UpdateView hands to the meter.
 * CloneTable fills V and 1/V for each swept R, and GetExtraValues fits that table to recover emf
 * and r.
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
    internal class LinearScalePage : ChartSeries
    {
        private SvgElement lockOverlay;
        private RectangleF voltageMeterBounds;
        private RectangleF loadScaleBounds;
        private RectangleF resistorScaleBounds;
        private RectangleF sourceBounds;
        private PointF sourceCenter;
        private Text2 sourceLabel;
        private MeterScaleCompact voltageMeter;
        private LogLabelAxis loadScale;
        private LogTickAxis resistorScale;
        private float voltage;

        public LinearScalePage(string name) : base(name)
        {
        }

        public override void BuildLayout()
        {
            SvgElement voltageMeterArea = Document.GetElementById(StringTable.jdq());
            SvgElement loadScaleArea = Document.GetElementById(StringTable.kef());
            SvgElement resistorScaleArea = Document.GetElementById(StringTable.jdo());
            SvgElement source = Document.GetElementById(StringTable.keg());
            lockOverlay = Document.GetElementById(StringTable.GetString300());
            // The placeholder areas are hidden and only their bounds are kept; UpdateView renders
            // the instruments created below into those rectangles.
            voltageMeterArea.SetVisibility(false);
            resistorScaleArea.SetVisibility(false);
            loadScaleArea.SetVisibility(false);
            voltageMeterBounds = voltageMeterArea.GetBounds2();
            loadScaleBounds = loadScaleArea.GetBounds2();
            resistorScaleBounds = resistorScaleArea.GetBounds2();
            sourceBounds = source.GetTransformedPath().GetBounds();
            // Midpoint of the source's transformed path bounds. For example, bounds at (100, 40)
            // sized 20×10 give (110, 45), and the label is centred there.
            sourceCenter = new PointF(sourceBounds.X + sourceBounds.Width / 2f, sourceBounds.Y + sourceBounds.Height / 2f);
            sourceLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
            // The label shows the variable's rounded value, followed by the string from
            // GetString126.
            float emf = Graph.GetVariable(StringTable.jtt()).RoundedValue();
            sourceLabel.Text = emf.ToString() + StringTable.GetString126();
            sourceLabel.AlignTo(sourceCenter, ContentAlignment.MiddleCenter, true);
            voltageMeter = (MeterScaleCompact)ApparatusDefinition.CreateInstrument(StringTable.jdq());
            loadScale = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.jdx());
            resistorScale = (LogTickAxis)ApparatusDefinition.CreateInstrument(StringTable.jdo());
            Annotations.Add(resistorScale.Canvas.GetRootElement());
            Annotations.Add(voltageMeter.Canvas.GetRootElement());
            Annotations.Add(loadScale.Canvas.GetRootElement());
            // The load scale gets its value only here. UpdateView refreshes it but never changes
            // that value, unlike the resistor scale, which follows the current resistance.
            loadScale.CurrentValue = Graph.GetValue(StringTable.kfe());
        }

        public override void UpdateView()
        {
            // The voltage field passed to the meter below is set only by RenderEmpty and
            // RenderLocked in this class.
            Render();
            Document.GetRootElement().ResetComputedStyles();
            float resistance = Graph.GetValue(StringTable.jlj());
            resistorScale.CurrentValue = resistance;
            voltageMeter.RenderInBounds(voltageMeterBounds, ContentAlignment.MiddleCenter);
            loadScale.RenderInBounds(loadScaleBounds, ContentAlignment.MiddleCenter);
            resistorScale.RenderInBounds(resistorScaleBounds, ContentAlignment.MiddleCenter);
            lockOverlay.SetVisibility(IsLocked);
            voltageMeter.CurrentValue = voltage;
            resistorScale.RefreshDefault();
            voltageMeter.RefreshDefault();
            loadScale.RefreshDefault();
        }

        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
            List<LineShape> shapes = new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            // A single linear series over the reciprocal-voltage column (kej) and the resistance
            // column (jlj), with both slope and intercept turned on.
            axes.Add(new KeyValuePair<string, string>(StringTable.kej(), StringTable.jlj()));
            Chart2 chart = new Chart2(axes, shapes);
            chart.Items[0].HasSlope = true;
            chart.Items[0].HasIntercept = true;
            return chart;
        }

        public override SweepTable CloneTable()
        {
            // Works on a clone, so the stored table is not written to. The first variable added in
            // CreateTable, the resistance column, is the input that the loop reads.
            SweepTable table = Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            float internalResistance = Graph.GetValue(StringTable.kek());
            float loadResistance = Graph.GetValue(StringTable.kfe());
            float emf = Graph.GetValue(StringTable.jtt());
            for (int i = 0; i < steps; i++)
            {
                float resistance = table.GetResults()[StringTable.jlj()][i];
                // Same formula as RenderLocked. With the defaults emf 6, r 0.5, RL 2 and R 5, V =
                // 6·2/7.5 = 1.6, and the reciprocal column gets 0.625.
                float loadVoltage = emf / (internalResistance + resistance + loadResistance) * loadResistance;
                table.GetResults()[StringTable.GetString126()][i] = AcousticMath.RoundSignificant(loadVoltage);
                table.GetResults()[StringTable.kej()][i] = AcousticMath.RoundSignificant(1f / loadVoltage);
            }
            return table;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.jlj(), StringTable.khb(), StringTable.jvq(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString126(), StringTable.keo(), StringTable.GetString126(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.kej(), StringTable.ker(), StringTable.kej(), 0f, ConstantGroup.None, false));
            // Sweeps the first column from 5 to 30 in steps of 5.
            table.SetMinValue(5f);
            table.SetMaxValue(30f);
            table.SetStepValue(5f);
            return table;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            ReadingItem resistance = new ReadingItem(StringTable.jlj(), StringTable.khc(), StringTable.jvq(), 3f, ConstantGroup.None, false);
            // Only this variable gets explicit limits, 1 to 50 with a step of 1; its default is 3.
            resistance.Max = 50f;
            resistance.Min = 1f;
            resistance.Step = 1f;
            session.AddVariable(resistance);
            session.VariableNames.Add(resistance.Key);
            ReadingItem internalResistance = new ReadingItem(StringTable.kek(), StringTable.ket(), StringTable.jvq(), 0.5f, ConstantGroup.None, false);
            ReadingItem loadResistance = new ReadingItem(StringTable.kfe(), StringTable.keu(), StringTable.jvq(), 2f, ConstantGroup.None, true);
            ReadingItem emf = new ReadingItem(StringTable.jtt(), StringTable.kes(), StringTable.GetString126(), 6f, ConstantGroup.None, true);
            session.AddVariable(internalResistance);
            session.AddVariable(loadResistance);
            session.AddVariable(emf);
            return session;
        }

        protected override void RenderEmpty()
        {
            // With nothing to show, the meter reads zero.
            voltage = 0f;
        }

        protected override void RenderLocked()
        {
            float internalResistance = Graph.GetValue(StringTable.kek());
            float loadResistance = Graph.GetValue(StringTable.kfe());
            float resistance = Graph.GetValue(StringTable.jlj());
            // The series current through r, R and RL. The load voltage is this current times RL.
            float current = Graph.GetValue(StringTable.jtt()) / (internalResistance + resistance + loadResistance);
            voltage = current * loadResistance;
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            SweepTable table = CloneTable();
            // Since R = emf·RL·(1/V) − r − RL, a straight-line fit of R against 1/V has slope
            // emf·RL and intercept −(r + RL). With the defaults 6, 0.5 and 2, that is slope 12 and
            // intercept −2.5.
            LinearFit fit = Series.Items[0].BuildLinearFunction(table);
            float loadResistance = Graph.GetValue(StringTable.kfe());
            // Slope ÷ RL gives back emf (12 ÷ 2 = 6), and −intercept − RL gives back r (2.5 − 2 =
            // 0.5). Both are approximate, because the table columns were already rounded to
            // significant figures.
            results[0] = AcousticMath.RoundSignificant(fit.Slope() / loadResistance);
            results[1] = AcousticMath.RoundSignificant(-fit.Intercept() - loadResistance);
            return results;
        }
    }
}
