/*
 * Simulates the rise in boiling point of a salt solution. The thermometer shows the pure boiling
 * point plus vanHoffFactor times molality times the boiling constant, while rising, shrinking
 * bubbles are animated inside the cylinder. BuildLayout creates the instruments and computes
 * bubbleArea in document coordinates. Each UpdateView recomputes the boiling point, adds new
 * bubbles, and moves, shrinks or removes the existing ones. CloneTable applies the same formula to
 * each tabulated salt mass, and GetExtraValues solves the fitted slope for the boiling constant.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Experiment;
using Acoustics.Charting;
using App.Controls;
using App.Experiments;
using App.Text;
using Controls;

namespace Experiments
{
    class SaltBoilingExperiment : ExperimentBase
    {
        private RectangleF cylinderBounds;
        private StepAxis cylinder;
        private RectangularPrismModel thermometer;
        /// <summary>
        /// Bubble elements still attached to the document; UpdateView replaces this list with the
        /// survivors on every call.
        /// </summary>
        private List<SvgElement> bubbles;
        /// <summary>
        /// Area in document coordinates where bubbles are placed and kept horizontally.
        /// </summary>
        private RectangleF bubbleArea;
        private float boilingPoint;
        private float bubbleRadius;
        private int bubblesPerUpdate;
        private float shrinkStep;
        private float drift;

        public SaltBoilingExperiment(string name)
            : base(name)
        {
            // Bubbles are added with radius 3 and lose shrinkStep per update, so one reaches zero
            // after about 300 updates. drift scales their random movement.
            this.bubbleRadius = 3;
            this.bubblesPerUpdate = 6;
            this.shrinkStep = 0.01f;
            this.drift = 8;
            this.IsBusy = true;
        }

        public override void BuildLayout()
        {
            SvgElement cylinderElement = this.Document.GetElementById(StringTable.GetString932());
            SvgElement thermometerElement = this.Document.GetElementById(StringTable.GetString931());
            SvgElement root = this.Document.GetRootElement();
            this.cylinderBounds = cylinderElement.GetBounds2();
            RectangleF thermometerBounds = thermometerElement.GetBounds2();
            this.cylinder = (StepAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString932());
            this.thermometer = (RectangularPrismModel)ApparatusDefinition.CreateInstrument(StringTable.GetString931());
            ExperimentBase.AddAnnotation(root, thermometerBounds, this.thermometer.Canvas.GetRootElement());
            // The returned shape is kept only for its fit matrix, which is needed below to map the
            // label area into document coordinates.
            ContentAlignedShape cylinderShape = ExperimentBase.AddAnnotation(root, this.cylinderBounds, this.cylinder.Canvas.GetRootElement());
            float volume = this.Graph.GetValue(StringTable.GetString126());
            this.cylinder.CurrentValue = volume;
            Dictionary<string, object> options = new Dictionary<string, object>();
            options[StringTable.GetString1050()] = 130;
            options[StringTable.GetString1051()] = 10;
            options[StringTable.GetString1076()] = 50;
            this.thermometer.ApplyOptions(options);
            this.bubbles = new List<SvgElement>();
            // The label bounds are in the instrument's own canvas coordinates. Passing them
            // through a GraphicsPath transformed by the fit matrix gives the axis-aligned bounds
            // of the mapped rectangle. Both GDI+ objects are then disposed.
            this.bubbleArea = this.cylinder.GetLabelBounds();
            Matrix matrix = cylinderShape.ComputeFitMatrix();
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(this.bubbleArea);
            path.Transform(matrix);
            this.bubbleArea = path.GetBounds();
            path.Dispose();
            matrix.Dispose();
        }

        public override void UpdateView()
        {
            // Must run before the thermometer value is set below.
            this.UpdateBoilingPoint();
            this.Document.GetRootElement().ResetComputedStyles();
            SvgElement cylinderElement = this.Document.GetElementById(StringTable.GetString932());
            this.thermometer.CurrentValue = this.boilingPoint;
            List<SvgElement> remaining;
            // Adds six new bubbles per update. At roughly 300 updates of life each, the list
            // levels off near 1800 elements.
            for (int i = 0; i < this.bubblesPerUpdate; i++)
            {
                this.bubbles.Add(ExperimentBase.AddRandomPoint(cylinderElement, this.bubbleArea,
                        this.bubbleRadius));
            }
            remaining = new List<SvgElement>();
            foreach (SvgElement bubble in this.bubbles)
            {
                // Clamped at zero so the test below can remove the bubble.
                float radius = Math.Max(0, bubble.Attributes.Radius - this.shrinkStep);
                // The horizontal jitter is NextDouble * 8 / 2 - 8 / 4, which lies in [-2, 2). The
                // result is held between the area's left edge plus one radius and its right edge
                // minus two radii.
                float x = Math.Min(this.bubbleArea.Right - 2 * this.bubbleRadius,
                        Math.Max(this.bubbleArea.X + this.bubbleRadius, bubble.Attributes.CenterX +
                        Convert.ToSingle(ExperimentBase.Generator.NextDouble() *
                        this.drift / 2d - this.drift / 4)));
                // Subtracts between 0 and 8 each update, so bubbles rise because SVG y grows
                // downward; there is no vertical clamp.
                float y = bubble.Attributes.CenterY - Convert.ToSingle(
                        ExperimentBase.Generator.NextDouble() * this.drift);
                bubble.SetAttribute(StringTable.GetString131(), x, false);
                bubble.SetAttribute(StringTable.GetString132(), y, false);
                bubble.Attributes.Radius = radius;
                // Spent bubbles are detached from the document. Survivors go into a new list
                // rather than being removed inside the foreach.
                if (radius > 0)
                {
                    remaining.Add(bubble);
                }
                else
                {
                    bubble.Detach();
                }
            }
            this.bubbles = remaining;
            this.cylinder.RefreshDefault();
            this.thermometer.RefreshDefault();
        }

        /// <summary>
        /// Defaults: 10 g / 58.44 ≈ 0.1711 mol in 200 * 1 / 1000 = 0.2 kg of water gives molality ≈
        /// 0.856. The rise is 2 * 0.856 * 0.51 ≈ 0.873, so the boiling point is about 100.87.
        /// </summary>
        private void UpdateBoilingPoint()
        {
            float volume = this.Graph.GetValue(StringTable.GetString126());
            float density = this.Graph.GetValue(StringTable.GetString1052());
            float saltMass = this.Graph.GetValue(StringTable.GetString52());
            float pureBoilingPoint = this.Graph.GetValue(StringTable.GetString1049());
            float boilingConstant = this.Graph.GetValue(StringTable.GetString1077());
            float vanHoffFactor = this.Graph.GetValue(StringTable.GetString1078());
            float molarMass = this.Graph.GetValue(StringTable.GetString127());
            float moles = saltMass / molarMass;
            float waterMass = volume * density / 1000;
            float molality = moles / waterMass;
            float rise = vanHoffFactor * molality * boilingConstant;
            this.boilingPoint = rise + pureBoilingPoint;
        }

        /// <summary>
        /// One linear series of the boiling point against salt mass; GetExtraValues uses its slope.
        /// </summary>
        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
            List<LineShape> shapes = new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            axes.Add(new KeyValuePair<string, string>(
                    StringTable.GetString52(), StringTable.GetString1079()));
            Chart2 chart = new Chart2(axes, shapes);
            chart.Items[0].HasSlope = true;
            chart.Items[0].HasIntercept = true;
            return chart;
        }

        /// <summary>
        /// Uses the same formula as UpdateBoilingPoint, but takes the salt mass from each row while
        /// the water mass stays fixed.
        /// </summary>
        public override SweepTable CloneTable()
        {
            SweepTable table = this.Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            float volume = this.Graph.GetValue(StringTable.GetString126());
            float density = this.Graph.GetValue(StringTable.GetString1052());
            float pureBoilingPoint = this.Graph.GetValue(StringTable.GetString1049());
            float boilingConstant = this.Graph.GetValue(StringTable.GetString1077());
            float vanHoffFactor = this.Graph.GetValue(StringTable.GetString1078());
            float molarMass = this.Graph.GetValue(StringTable.GetString127());
            float waterMass = volume * density / 1000;
            for (int i = 0; i < steps; i++)
            {
                // Row 50 g with defaults: 50 / 58.44 / 0.2 ≈ 4.278, times 2 * 0.51 gives a rise of
                // about 4.36, or 104.36 in total.
                float molality = table.GetResults()[StringTable.GetString52()][i] / molarMass / waterMass;
                float rise = vanHoffFactor * molality * boilingConstant;
                float boiling = pureBoilingPoint + rise;
                table.GetResults()[StringTable.GetString1079()][i] = AcousticMath.RoundSignificant(boiling);
            }
            return table;
        }

        /// <summary>
        /// Salt mass comes first so FillFirstVariable fills it, and CloneTable computes the boiling
        /// point column from it.
        /// </summary>
        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.GetString52(), StringTable.GetString1080(), StringTable.GetString194(), 0,
                    Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1079(), StringTable.GetString1081(), StringTable.GetString1062(), 0,
                    Experiment.ConstantGroup.None, false));
            table.SetMinValue(10f);
            table.SetMaxValue(50f);
            table.SetStepValue(10f);
            return table;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // The only item in VariableNames, adjustable from 0 to 100 in steps of 1; at 0 there
            // is no rise.
            var saltMass = new ReadingItem(
                    StringTable.GetString52(), StringTable.GetString1080(), StringTable.GetString194(), 10f,
                    Experiment.ConstantGroup.None, false);
            saltMass.Max = 100f;
            saltMass.Min = 0f;
            saltMass.Step = 1f;
            session.AddVariable(saltMass);
            session.VariableNames.Add(saltMass.Key);
            var volume = new ReadingItem(StringTable.GetString126(), StringTable.GetString1059(), StringTable.GetString1060(), 200f,
                    Experiment.ConstantGroup.None, true);
            var density = new ReadingItem(StringTable.GetString1052(), StringTable.GetString1073(), StringTable.GetString1074(), 1f,
                    Experiment.ConstantGroup.LiquidDensity, true);
            var pureBoilingPoint = new ReadingItem(StringTable.GetString1049(), StringTable.GetString1082(), StringTable.GetString1062(), 100f,
                    Experiment.ConstantGroup.LiquidBoilingPoint, true);
            var boilingConstant = new ReadingItem(StringTable.GetString1077(), StringTable.GetString1083(), StringTable.GetString1084(), 0.51f,
                    Experiment.ConstantGroup.LiquidBoilingConstant, true);
            var vanHoffFactor = new ReadingItem(StringTable.GetString1078(), StringTable.GetString1085(), StringTable.GetString0(), 2f,
                    Experiment.ConstantGroup.None, true);
            var molarMass = new ReadingItem(StringTable.GetString127(), StringTable.GetString1086(), StringTable.GetString1087(), 58.44f,
                    Experiment.ConstantGroup.SaltMolarMass, false);
            session.AddVariable(pureBoilingPoint);
            session.AddVariable(boilingConstant);
            session.AddVariable(volume);
            session.AddVariable(density);
            session.AddVariable(vanHoffFactor);
            session.AddVariable(molarMass);
            return session;
        }

        /// <summary>
        /// The fitted slope is vanHoffFactor * boilingConstant / (molarMass * waterMass), so the
        /// constant is molarMass * waterMass * slope / vanHoffFactor. With the defaults the slope
        /// is about 1.02 / 11.688 ≈ 0.0873 per gram, which gives back 0.51 up to rounding.
        /// </summary>
        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();
            SweepTable table = this.CloneTable();
            LinearFit fit = this.Series.Items[0].BuildLinearFunction(table);
            float volume = this.Graph.GetValue(StringTable.GetString126());
            float density = this.Graph.GetValue(StringTable.GetString1052());
            float vanHoffFactor = this.Graph.GetValue(StringTable.GetString1078());
            float molarMass = this.Graph.GetValue(StringTable.GetString127());
            float waterMass = volume * density / 1000;
            float boilingConstant = molarMass * waterMass * fit.Slope() / vanHoffFactor;
            results[0] = AcousticMath.RoundSignificant(boilingConstant);
            return results;
        }
    }
}
