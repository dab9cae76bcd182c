/*
 * Simulates water whose temperature falls linearly with elapsed time at one of two selectable
 * power levels, held at a lower limit by a clamp. It then fits straight lines to those readings to
 * estimate a heat capacity. BuildLayout must run first: it creates the cylinder, thermometer and
 * clock instruments and places them over elements of Document. The render hooks advance
 * elapsedSeconds, and UpdateView turns that into a temperature. CloneTable applies the same
 * formula to each tabulated time for both powers. GetExtraValues fits one line per series to that
 * table and combines the two slopes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Experiment;
using Acoustics.Charting;
using App.Controls;
using App.Experiments;
using App.Text;
using Controls;

namespace Experiments
{
    class BoilingTimeExperiment : ExperimentBase
    {
        private StepAxis cylinder;
        private RectangularPrismModel thermometer;
        private ClockDial clock;
        /// <summary>
        /// True before a run starts and after a reset; UpdateView shows the element keyed by
        /// GetString1046 only while it is set.
        /// </summary>
        private bool isIdle;
        /// <summary>
        /// Last result of UpdateTemperature, pushed into the thermometer on every UpdateView.
        /// </summary>
        private float temperature;
        /// <summary>
        /// Simulated seconds, zeroed by OnResetting and OnBeforeRender and advanced by
        /// OnAfterRender; UpdateTemperature multiplies it by the selected power.
        /// </summary>
        private float elapsedSeconds;

        public BoilingTimeExperiment(string name)
            : base(name)
        {
            // Starting idle means an UpdateView before any run already shows the idle element.
            this.isIdle = true;
            this.IsReady = true;
        }

        public override void BuildLayout()
        {
            SvgElement cylinderElement = this.Document.GetElementById(StringTable.GetString932());
            SvgElement thermometerElement = this.Document.GetElementById(StringTable.GetString931());
            this.Document.GetElementById(StringTable.GetString1046());
            SvgElement clockElement = this.Document.GetElementById(StringTable.GetString918());
            SvgElement root = this.Document.GetRootElement();
            RectangleF cylinderBounds = cylinderElement.GetBounds2();
            RectangleF thermometerBounds = thermometerElement.GetBounds2();
            RectangleF clockBounds = clockElement.GetBounds2();
            // Each instrument is created under the same key used to look up its placeholder
            // element, and is drawn into that element's bounds.
            this.cylinder = (StepAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString932());
            this.thermometer = (RectangularPrismModel)ApparatusDefinition.CreateInstrument(StringTable.GetString931());
            this.clock = (ClockDial)ApparatusDefinition.CreateInstrument(StringTable.GetString918());
            ExperimentBase.AddAnnotation(root, thermometerBounds, this.thermometer.Canvas.GetRootElement());
            ExperimentBase.AddAnnotation(root, cylinderBounds, this.cylinder.Canvas.GetRootElement());
            // The clock sizes itself to its placeholder bounds and is added to Annotations
            // directly, not through AddAnnotation like the other two instruments.
            this.clock.RenderInBounds(clockBounds, ContentAlignment.MiddleCenter);
            this.Annotations.Add(this.clock.Canvas.GetRootElement());
            // The cylinder's value is set once here; UpdateView only refreshes it, so a later
            // volume change is not shown until BuildLayout runs again.
            float volume = this.Graph.GetValue(StringTable.GetString126());
            this.cylinder.CurrentValue = volume;
        }

        public override void UpdateView()
        {
            // The temperature must be recomputed before it is copied into the thermometer below.
            this.UpdateTemperature();
            this.Document.GetRootElement().ResetComputedStyles();
            this.Document.GetElementById(StringTable.GetString1046()).SetVisibility(this.isIdle);
            this.thermometer.CurrentValue = this.temperature;
            this.clock.CurrentValue = this.elapsedSeconds;
            this.cylinder.RefreshDefault();
            this.thermometer.RefreshDefault();
            this.clock.RefreshDefault();
        }

        /// <summary>
        /// Recomputes the temperature for the current elapsedSeconds with the same formula
        /// CloneTable uses per row, so the animation and the table agree.
        /// </summary>
        private void UpdateTemperature()
        {
            float volume = this.Graph.GetValue(StringTable.GetString126());
            float density = this.Graph.GetValue(StringTable.GetString1052());
            float heatCapacity = this.Graph.GetValue(StringTable.GetString1088());
            float powerIndex = this.Graph.GetValue(StringTable.GetString1089());
            float initialTemperature = this.Graph.GetValue(StringTable.GetString1049());
            float finalTemperature = this.Graph.GetValue(StringTable.GetString1079());
            // powerIndex is the categorical item from CreateGraph, limited to 0 or 1, so the key
            // gets the suffix 1 or 2. These are the same two keys CloneTable and GetExtraValues
            // read.
            float power = this.Graph.GetValue(
                    string.Concat(StringTable.GetString727(), (powerIndex + 1).ToString()));
            float heat = this.elapsedSeconds * power;
            float waterMass = volume * density / 1000;
            // With the defaults, waterMass = 200 * 1 / 1000 = 0.2 and power 120, so the drop is
            // 120t / (0.2 * 4184) ≈ 0.143 degrees per second. Starting from 95, the value reaches
            // the floor of 28 after about 467 s, and Math.Max holds it there from then on.
            this.temperature = Math.Max(finalTemperature, initialTemperature - heat / (waterMass * heatCapacity));
        }

        /// <summary>
        /// Two linear series, both against the GetString724 column, one for each temperature column
        /// that CloneTable fills. GetExtraValues reads them by index 0 and 1, so their order
        /// matters.
        /// </summary>
        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
            List<LineShape> shapes = new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            shapes.Add(LineShape.LINEAR);
            axes.Add(new KeyValuePair<string, string>(
                    StringTable.GetString724(), StringTable.GetString1058()));
            axes.Add(new KeyValuePair<string, string>(
                    StringTable.GetString724(), StringTable.GetString1090()));
            Chart2 chart = new Chart2(axes, shapes);
            chart.Items[0].HasIntercept = true;
            chart.Items[1].HasIntercept = true;
            return chart;
        }

        /// <summary>
        /// Builds the result table from the formula rather than from recorded runs. Each row's time
        /// gives one temperature per power, and each is rounded with RoundSignificant.
        /// </summary>
        public override SweepTable CloneTable()
        {
            SweepTable table = this.Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            float volume = this.Graph.GetValue(StringTable.GetString126());
            float density = this.Graph.GetValue(StringTable.GetString1052());
            float heatCapacity = this.Graph.GetValue(StringTable.GetString1088());
            float initialTemperature = this.Graph.GetValue(StringTable.GetString1049());
            float finalTemperature = this.Graph.GetValue(StringTable.GetString1079());
            float waterMass = volume * density / 1000;
            float firstPower = this.Graph.GetValue(string.Concat(StringTable.GetString727(), 1.ToString()));
            float secondPower = this.Graph.GetValue(string.Concat(StringTable.GetString727(), 2.ToString()));
            // Example with the defaults at t = 6: 95 - 6 * 120 / 836.8 ≈ 94.14 and 95 - 6 * 150 /
            // 836.8 ≈ 93.92. Both are far above the floor of 28, so both columns stay on straight
            // lines.
            for (int i = 0; i < steps; i++)
            {
                float time = table.GetResults()[StringTable.GetString724()][i];
                float firstHeat = time * firstPower;
                float secondHeat = time * secondPower;
                float firstTemperature = Math.Max(finalTemperature, initialTemperature - firstHeat / (waterMass * heatCapacity));
                float secondTemperature = Math.Max(finalTemperature, initialTemperature - secondHeat / (waterMass * heatCapacity));
                table.GetResults()[StringTable.GetString1058()][i] = AcousticMath.RoundSignificant(firstTemperature);
                table.GetResults()[StringTable.GetString1090()][i] = AcousticMath.RoundSignificant(secondTemperature);
            }
            return table;
        }

        /// <summary>
        /// Three columns: time first, then the two temperatures. CloneTable depends on this order,
        /// because FillFirstVariable fills the first column and the loop reads the times from it.
        /// </summary>
        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.GetString724(), StringTable.GetString1091(), StringTable.GetString111(), 0,
                    Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1058(), StringTable.GetString1092(), StringTable.GetString1062(), 0,
                    Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1090(), StringTable.GetString1093(), StringTable.GetString1062(), 0,
                    Experiment.ConstantGroup.None, false));
            table.SetMinValue(1f);
            table.SetMaxValue(6f);
            table.SetStepValue(1f);
            return table;
        }

        /// <summary>
        /// Only the two-category power index goes into VariableNames; the other items are added
        /// with fixed default values.
        /// </summary>
        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            var powerIndex = new ReadingItem(
                    StringTable.GetString1089(), StringTable.GetString1094(), StringTable.GetString0(), 0f,
                    Experiment.ConstantGroup.None, false);
            powerIndex.Max = 1f;
            powerIndex.Min = 0f;
            powerIndex.Step = 1f;
            List<string> categories = new List<string>();
            categories.Add(StringTable.GetString369());
            categories.Add(StringTable.GetString370());
            powerIndex.Categories = categories;
            powerIndex.IsCategorical = true;
            session.AddVariable(powerIndex);
            session.VariableNames.Add(powerIndex.Key);
            var initialTemperature = new ReadingItem(StringTable.GetString1049(), StringTable.GetString1061(), StringTable.GetString1062(), 95f,
                    Experiment.ConstantGroup.None, true);
            var finalTemperature = new ReadingItem(StringTable.GetString1079(), StringTable.GetString1095(), StringTable.GetString1062(), 28f,
                    Experiment.ConstantGroup.None, true);
            var firstPower = new ReadingItem(StringTable.GetString1096(), StringTable.GetString1097(), StringTable.GetString1067(), 120f,
                    Experiment.ConstantGroup.None, false);
            var secondPower = new ReadingItem(StringTable.GetString1098(), StringTable.GetString1099(), StringTable.GetString1067(), 150f,
                    Experiment.ConstantGroup.None, false);
            var heatCapacity = new ReadingItem(StringTable.GetString1088(), StringTable.GetString1068(), StringTable.GetString1069(), 4184f,
                    Experiment.ConstantGroup.LiquidSpecificHeatCapacity, false);
            var volume = new ReadingItem(StringTable.GetString126(), StringTable.GetString1059(), StringTable.GetString1060(), 200f,
                    Experiment.ConstantGroup.None, true);
            var density = new ReadingItem(StringTable.GetString1052(), StringTable.GetString1073(), StringTable.GetString1074(), 1f,
                    Experiment.ConstantGroup.LiquidDensity, false);
            session.AddVariable(initialTemperature);
            session.AddVariable(finalTemperature);
            session.AddVariable(firstPower);
            session.AddVariable(secondPower);
            session.AddVariable(heatCapacity);
            session.AddVariable(volume);
            session.AddVariable(density);
            return session;
        }

        /// <summary>
        /// Returns to the idle display and restarts the time from zero.
        /// </summary>
        public override void OnResetting()
        {
            this.isIdle = true;
            this.Count = 0;
            this.elapsedSeconds = 0;
        }

        /// <summary>
        /// Clears the time like a reset but leaves the idle state, which hides the idle element
        /// from the next UpdateView onward.
        /// </summary>
        public override void OnBeforeRender()
        {
            this.isIdle = false;
            this.Count = 0;
            this.elapsedSeconds = 0;
        }

        /// <summary>
        /// Scale is added to Count as it is, and to the seconds divided by 1000. A Scale of 40, for
        /// example, advances the simulated time by 0.04 s per frame.
        /// </summary>
        public override void OnAfterRender()
        {
            this.Count += this.Scale;
            this.elapsedSeconds += this.Scale / 1000f;
        }

        /// <summary>
        /// In CloneTable each temperature falls by its power divided by (waterMass * heatCapacity)
        /// per second, so both fitted slopes are negative and proportional to their powers. Summing
        /// both powers and both slopes pools the two series into one estimate, and the leading
        /// minus makes the result positive.
        /// </summary>
        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            SweepTable table = this.CloneTable();
            LinearFit firstFit = this.Series.Items[0].BuildLinearFunction(table);
            LinearFit secondFit = this.Series.Items[1].BuildLinearFunction(table);
            float firstPower = this.Graph.GetValue(string.Concat(StringTable.GetString727(), 1.ToString()));
            float secondPower = this.Graph.GetValue(string.Concat(StringTable.GetString727(), 2.ToString()));
            float volume = this.Graph.GetValue(StringTable.GetString126());
            float density = this.Graph.GetValue(StringTable.GetString1052());
            float heatCapacity = -(firstPower + secondPower) / (volume * density * (firstFit.Slope() + secondFit.Slope()));
            results[0] = AcousticMath.RoundSignificant(heatCapacity);
            return results;
        }
    }
}
