/*
 * Simulates dropping a hot solid into water in a calorimeter. After a run starts, the solid's
 * drawing slides right in fixed steps until it reaches the point above the water cylinder. Heat
 * then flows into the water at a capped rate until the mixture reaches its equilibrium
 * temperature. BuildLayout sets up geometry and instruments and must run before the render hooks,
 * which move the solid and count immersed seconds. UpdateView turns that state into visibility
 * changes and a water temperature. CloneTable computes, for each tabulated water volume, the
 * equilibrium temperature and a ratio that is linear in volume, and GetExtraValues recovers the
 * solid's heat capacity from that line's slope.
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
    class HeatingExperiment : ExperimentBase
    {
        /// <summary>
        /// Visible only while the solid has neither started moving nor arrived; immersedElement
        /// takes its place once the solid arrives.
        /// </summary>
        private SvgElement idleElement;
        private SvgElement immersedElement;
        /// <summary>
        /// Measured from the same element that UpdateView moves as the solid. Its top-left corner
        /// is therefore the solid's starting position, and its width sets moveStep.
        /// </summary>
        private RectangleF travelBounds;
        /// <summary>
        /// X is the horizontal center of the water cylinder; the solid stops once its X reaches
        /// this value.
        /// </summary>
        private PointF targetPoint;
        /// <summary>
        /// Top-left corner where the solid is drawn. OnResetting sets it to travelBounds.Location,
        /// and OnAfterRender advances it by moveStep.
        /// </summary>
        private PointF solidPosition;
        private StepAxis referenceCylinder;
        private StepAxis waterCylinder;
        private RectangularPrismModel solidThermometer;
        private RectangularPrismModel waterThermometer;
        /// <summary>
        /// Stays at the water start value until immersion, then follows UpdateWaterTemperature.
        /// </summary>
        private float waterTemperature;
        private float moveStep;
        /// <summary>
        /// Set together in OnAfterRender as opposites of each other, giving three display states:
        /// idle (both false), moving, and immersed.
        /// </summary>
        private bool isImmersed;
        private bool isMoving;
        /// <summary>
        /// Counts only the frames after arrival and caps the heat passed to the water.
        /// </summary>
        private float immersedSeconds;

        public HeatingExperiment(string name)
            : base(name)
        {
            this.IsReady = true;
        }

        public override void BuildLayout()
        {
            SvgElement referenceElement = this.Document.GetElementById(StringTable.GetString1041());
            SvgElement waterElement = this.Document.GetElementById(StringTable.GetString1042());
            SvgElement solidThermometerElement = this.Document.GetElementById(StringTable.GetString1043());
            SvgElement waterThermometerElement = this.Document.GetElementById(StringTable.GetString1044());
            SvgElement travelElement = this.Document.GetElementById(StringTable.GetString1045());
            this.Document.GetElementById(StringTable.GetString1046());
            this.idleElement = this.Document.GetElementById(StringTable.GetString1047());
            this.immersedElement = this.Document.GetElementById(StringTable.GetString1048());
            SvgElement root = this.Document.GetRootElement();
            RectangleF referenceBounds = referenceElement.GetBounds2();
            RectangleF waterBounds = waterElement.GetBounds2();
            RectangleF solidThermometerBounds = solidThermometerElement.GetBounds2();
            RectangleF waterThermometerBounds = waterThermometerElement.GetBounds2();
            this.travelBounds = travelElement.GetBounds2();
            this.targetPoint = new PointF(waterBounds.X + waterBounds.Width / 2, this.travelBounds.Y);
            this.referenceCylinder = (StepAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString932());
            this.waterCylinder = (StepAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString932());
            this.solidThermometer = (RectangularPrismModel)ApparatusDefinition.CreateInstrument(StringTable.GetString931());
            this.waterThermometer = (RectangularPrismModel)ApparatusDefinition.CreateInstrument(StringTable.GetString931());
            ExperimentBase.AddAnnotation(root, solidThermometerBounds, this.solidThermometer.Canvas.GetRootElement());
            ExperimentBase.AddAnnotation(root, waterThermometerBounds, this.waterThermometer.Canvas.GetRootElement());
            ExperimentBase.AddAnnotation(root, referenceBounds, this.referenceCylinder.Canvas.GetRootElement());
            ExperimentBase.AddAnnotation(root, waterBounds, this.waterCylinder.Canvas.GetRootElement());
            this.waterTemperature = this.Graph.GetValue(StringTable.GetString1049());
            // One twentieth of the solid element's width. The number of renders to arrive is the
            // distance to targetPoint.X divided by this step, rounded up; a target four widths to
            // the right takes 80 renders.
            this.moveStep = this.travelBounds.Width / 20;
            this.immersedElement.SetVisibility(false);
            // Three options are applied to the solid thermometer. It is set to 100 and refreshed
            // only here, because UpdateView never updates it.
            Dictionary<string, object> options = new Dictionary<string, object>();
            options[StringTable.GetString1050()] = 200;
            options[StringTable.GetString1051()] = 20;
            this.solidThermometer.ApplyOptions(options);
            this.solidThermometer.CurrentValue = 100f;
            this.solidThermometer.RefreshDefault();
            this.referenceCylinder.SetValue(0.25f);
            this.waterCylinder.SetValue(0.25f);
            // The reference cylinder is fixed at 500 and refreshed only here, whereas UpdateView
            // sets and refreshes the water cylinder every time.
            this.referenceCylinder.CurrentValue = 500f;
            this.referenceCylinder.RefreshDefault();
        }

        public override void UpdateView()
        {
            // Must run before waterTemperature is copied into the thermometer below.
            this.UpdateWaterTemperature();
            this.Document.GetRootElement().ResetComputedStyles();
            this.Document.GetElementById(StringTable.GetString1041());
            this.Document.GetElementById(StringTable.GetString1042());
            this.Document.GetElementById(StringTable.GetString1043());
            this.Document.GetElementById(StringTable.GetString1044());
            // The same element whose bounds became travelBounds in BuildLayout; it is aligned by
            // its top-left corner to solidPosition on every update.
            SvgElement solidElement = this.Document.GetElementById(StringTable.GetString1045());
            // Stays visible until the solid is immersed.
            SvgElement sourceElement = this.Document.GetElementById(StringTable.GetString1046());
            float volume = this.Graph.GetValue(StringTable.GetString126());
            this.waterCylinder.CurrentValue = volume;
            this.waterThermometer.CurrentValue = this.waterTemperature;
            solidElement.AlignTo(this.solidPosition, ContentAlignment.TopLeft, true);
            solidElement.SetVisibility(this.isMoving);
            sourceElement.SetVisibility(!this.isImmersed);
            this.idleElement.SetVisibility(!this.isMoving && !this.isImmersed);
            this.immersedElement.SetVisibility(this.isImmersed);
            this.waterCylinder.RefreshDefault();
            this.waterThermometer.RefreshDefault();
        }

        /// <summary>
        /// Leaves waterTemperature at the start value that OnResetting or BuildLayout stored until
        /// the solid is immersed.
        /// </summary>
        private void UpdateWaterTemperature()
        {
            if (!this.isImmersed)
            {
                return;
            }
            float volume = this.Graph.GetValue(StringTable.GetString126());
            float density = this.Graph.GetValue(StringTable.GetString1052());
            float waterHeatCapacity = this.Graph.GetValue(StringTable.GetString1053());
            float solidHeatCapacity = this.Graph.GetValue(StringTable.GetString1054());
            float calorimeterCapacity = this.Graph.GetValue(StringTable.GetString550());
            float waterStart = this.Graph.GetValue(StringTable.GetString1049());
            float solidStart = this.Graph.GetValue(StringTable.GetString1055());
            // Mass values are divided by 1000 here, as the water mass is below, before they enter
            // the heat balance.
            float solidMass = this.Graph.GetValue(StringTable.GetString52()) / 1000;
            float heatRate = this.Graph.GetValue(StringTable.GetString1056());
            float maxHeat = this.immersedSeconds * heatRate;
            float waterMass = volume * density / 1000;
            // A weighted mean of the two start temperatures, with the calorimeter counted at the
            // water's temperature. Defaults: solid 0.2 * 420 = 84, water 0.15 * 4184 = 627.6,
            // calorimeter 188, so (8400 + 815.6 * 28) / 899.6 ≈ 34.72.
            float equilibrium = (solidMass * solidHeatCapacity * solidStart + waterMass * waterHeatCapacity * waterStart + calorimeterCapacity * waterStart)
                     / (solidMass * solidHeatCapacity + waterMass * waterHeatCapacity + calorimeterCapacity);
            // The heat passed over is the smaller of what the solid gives up in reaching
            // equilibrium and heatRate times immersed seconds. The water therefore warms linearly
            // and then stops. Defaults: 84 * (100 - 34.72) ≈ 5484 J, reached after 5484 / 250 ≈
            // 21.9 s.
            float heat = Math.Min(solidMass * solidHeatCapacity * (solidStart - equilibrium), maxHeat);
            // At the cap this lands exactly on the equilibrium: 5484 / 815.6 ≈ 6.72, plus 28 gives
            // 34.72.
            this.waterTemperature = heat / (waterMass * waterHeatCapacity + calorimeterCapacity) + waterStart;
        }

        /// <summary>
        /// One linear series of the ratio column against the volume column, with both slope and
        /// intercept shown; GetExtraValues uses the slope.
        /// </summary>
        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
            List<LineShape> shapes = new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            axes.Add(new KeyValuePair<string, string>(StringTable.GetString126(), StringTable.GetString1057()));
            Chart2 chart = new Chart2(axes, shapes);
            chart.Items[0].HasSlope = true;
            chart.Items[0].HasIntercept = true;
            return chart;
        }

        /// <summary>
        /// Builds the result table from the formula rather than from recorded runs. The two start
        /// temperatures are copied into every row, and the equilibrium and ratio are computed from
        /// each row's volume.
        /// </summary>
        public override SweepTable CloneTable()
        {
            SweepTable table = this.Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            float density = this.Graph.GetValue(StringTable.GetString1052());
            float waterHeatCapacity = this.Graph.GetValue(StringTable.GetString1053());
            float solidHeatCapacity = this.Graph.GetValue(StringTable.GetString1054());
            float calorimeterCapacity = this.Graph.GetValue(StringTable.GetString550());
            float waterStart = this.Graph.GetValue(StringTable.GetString1049());
            float solidStart = this.Graph.GetValue(StringTable.GetString1055());
            float solidMass = this.Graph.GetValue(StringTable.GetString52()) / 1000;
            for (int i = 0; i < steps; i++)
            {
                float waterMass = table.GetResults()[StringTable.GetString126()][i] * density / 1000;
                float equilibrium = (solidMass * solidHeatCapacity * solidStart + waterMass * waterHeatCapacity * waterStart + calorimeterCapacity * waterStart)
                     / (solidMass * solidHeatCapacity + waterMass * waterHeatCapacity + calorimeterCapacity);
                // Equals (solid + water + calorimeter capacities) / solid capacity. That is 1 + C
                // / (ms * cs) + V * density * cw / (solid grams * cs), which is linear in volume.
                // Defaults at V = 150: 899.6 / 84 ≈ 10.71. Equal start temperatures make this 0/0,
                // which is NaN in float arithmetic.
                float ratio = (solidStart - waterStart) / (equilibrium - waterStart);
                table.GetResults()[StringTable.GetString1049()][i] = AcousticMath.RoundSignificant(waterStart);
                table.GetResults()[StringTable.GetString1055()][i] = AcousticMath.RoundSignificant(solidStart);
                table.GetResults()[StringTable.GetString1058()][i] = AcousticMath.RoundSignificant(equilibrium);
                table.GetResults()[StringTable.GetString1057()][i] = AcousticMath.RoundSignificant(ratio);
            }
            return table;
        }

        /// <summary>
        /// Five columns with volume first, since FillFirstVariable fills that column and CloneTable
        /// computes the others from it.
        /// </summary>
        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.GetString126(), StringTable.GetString1059(), StringTable.GetString1060(), 0, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1049(), StringTable.GetString1061(), StringTable.GetString1062(), 0, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1055(), StringTable.GetString1063(), StringTable.GetString1062(), 0, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1058(), StringTable.GetString1064(), StringTable.GetString1062(), 0, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1057(), StringTable.GetString1065(), StringTable.GetString0(), 0, Experiment.ConstantGroup.None, false));
            table.SetMinValue(150f);
            table.SetMaxValue(350f);
            table.SetStepValue(50f);
            return table;
        }

        /// <summary>
        /// Volume is the only item in VariableNames, adjustable from 100 to 400 in steps of 1. The
        /// remaining items keep fixed defaults, including a solid mass of 200 that is divided by
        /// 1000 wherever it enters the heat balance.
        /// </summary>
        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            var volume = new ReadingItem(StringTable.GetString126(), StringTable.GetString1059(), StringTable.GetString1060(), 150f,
                    Experiment.ConstantGroup.None, false);
            volume.Max = 400f;
            volume.Min = 100f;
            volume.Step = 1f;
            session.AddVariable(volume);
            session.VariableNames.Add(volume.Key);
            var waterStart = new ReadingItem(StringTable.GetString1049(), StringTable.GetString1061(), StringTable.GetString1062(), 28f,
                    Experiment.ConstantGroup.None, true);
            var solidStart = new ReadingItem(StringTable.GetString1055(), StringTable.GetString1063(), StringTable.GetString1062(), 100f,
                    Experiment.ConstantGroup.None, true);
            var heatRate = new ReadingItem(StringTable.GetString1056(), StringTable.GetString1066(), StringTable.GetString1067(), 250f,
                    Experiment.ConstantGroup.None, false);
            var waterHeatCapacity = new ReadingItem(StringTable.GetString1053(), StringTable.GetString1068(), StringTable.GetString1069(), 4184f,
                    Experiment.ConstantGroup.LiquidSpecificHeatCapacity, false);
            var solidHeatCapacity = new ReadingItem(StringTable.GetString1054(), StringTable.GetString1070(), StringTable.GetString1069(), 420f,
                    Experiment.ConstantGroup.SolidSpecificHeatCapacity, false);
            var calorimeterCapacity = new ReadingItem(StringTable.GetString550(), StringTable.GetString1071(), StringTable.GetString1072(), 188f,
                    Experiment.ConstantGroup.None, false);
            var density = new ReadingItem(StringTable.GetString1052(), StringTable.GetString1073(), StringTable.GetString1074(), 1f,
                    Experiment.ConstantGroup.LiquidDensity, false);
            var solidMass = new ReadingItem(StringTable.GetString52(), StringTable.GetString1075(), StringTable.GetString194(), 200f,
                    Experiment.ConstantGroup.None, true);
            session.AddVariable(waterStart);
            session.AddVariable(solidStart);
            session.AddVariable(heatRate);
            session.AddVariable(waterHeatCapacity);
            session.AddVariable(solidHeatCapacity);
            session.AddVariable(calorimeterCapacity);
            session.AddVariable(density);
            session.AddVariable(solidMass);
            return session;
        }

        /// <summary>
        /// Returns the solid to its drawn position and the water to its start temperature, and
        /// clears both state flags.
        /// </summary>
        public override void OnResetting()
        {
            this.solidPosition = this.travelBounds.Location;
            this.waterTemperature = this.Graph.GetValue(StringTable.GetString1049());
            this.isImmersed = false;
            this.Count = 0;
            this.isMoving = false;
            this.immersedSeconds = 0;
        }

        /// <summary>
        /// Leaves the solid's position and flags untouched. A run started after arrival without a
        /// reset is therefore immersed from its first frame, with the heat clock starting again
        /// from zero.
        /// </summary>
        public override void OnBeforeRender()
        {
            this.Count = 0;
            this.immersedSeconds = 0;
        }

        public override void OnAfterRender()
        {
            this.Count += this.Scale;
            // Math.Min yields targetPoint.X itself once the step would overshoot, so the exact
            // float comparison below becomes true and stays true.
            this.solidPosition = new PointF(
                    Math.Min(this.solidPosition.X + this.moveStep, this.targetPoint.X),
                    this.solidPosition.Y);
            this.isMoving = !(this.solidPosition.X == this.targetPoint.X);
            this.isImmersed = !this.isMoving;
            if (this.isImmersed)
            {
                // The frame in which the solid arrives already adds its time.
                this.immersedSeconds += this.Scale / 1000f;
            }
        }

        /// <summary>
        /// From the ratio formula, the slope is density * cw / (solid grams * cs), so cs = cw *
        /// density / (grams * slope). The raw gram value is used here because the two divisions by
        /// 1000 for the solid and water masses cancel in the ratio.
        /// </summary>
        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            SweepTable table = this.CloneTable();
            LinearFit fit = this.Series.Items[0].BuildLinearFunction(table);
            float density = this.Graph.GetValue(StringTable.GetString1052());
            float waterHeatCapacity = this.Graph.GetValue(StringTable.GetString1053());
            float solidMass = this.Graph.GetValue(StringTable.GetString52());
            float result = waterHeatCapacity * density / (solidMass * fit.Slope());
            results[0] = AcousticMath.RoundSignificant(result);
            return results;
        }

    }
}
