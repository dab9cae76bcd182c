/*
 * Simulates weighing a solid block in one of two liquids. The session holds the liquid choice, the
 * block mass and fixed densities, and UpdateView turns them into a spring-balance reading (mass
 * minus buoyancy) and a level reading (initial volume plus block volume). BuildLayout must run
 * first: it hides two placeholder elements, creates the two instruments in their place and stores
 * them in fields that UpdateView writes to. GetApparentWeight builds on GetBuoyancy, which scales
 * the mass by the ratio of the chosen liquid density to the solid density. CloneTable recomputes
 * the same physics for every row of the step table, and GetExtraValues fits a line through two of
 * its buoyancy columns and reports the slope.
 */
using Experiment;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Text;
using App.Controls;
using App.Experiments;
using Acoustics.Charting;
using Controls;

namespace Experiments
{
    class SettlingDragPage : ExperimentBase
    {
        private RectangleF m_labbasePascRec;
        /// <summary>
        /// Bounds of the placeholder that the stepped instrument is fitted into and translated
        /// onto; the placeholder itself is hidden.
        /// </summary>
        private RectangleF m_balancePascRec;
        /// <summary>
        /// Bounds of the second placeholder; only its height and position are used when placing the
        /// value instrument.
        /// </summary>
        private RectangleF m_foustanglePascRec;
        /// <summary>
        /// Set up in BuildLayout; UpdateView writes the liquid-dependent title and the level to it.
        /// </summary>
        private StepAxis m_balance;
        /// <summary>
        /// Set up in BuildLayout; UpdateView writes the apparent weight to it.
        /// </summary>
        private ValueAxis m_springBalance;

        public SettlingDragPage(string XpID) : base(XpID)
        {
        }

        public override void BuildLayout()
        {
            var labbase = Document.registry.GetElement(StringTable.GetString1175());
            var circpipeline = Document.registry.GetElement(StringTable.GetString924());
            var gauge = Document.registry.GetElement(StringTable.GetString932());
            m_labbasePascRec = labbase.GetBounds2();
            // The placeholders are hidden because the created instruments are drawn over their
            // bounds instead.
            gauge.SetVisibility(false);
            circpipeline.SetVisibility(false);

            Annotations = new List<SvgElement>();
            // Each instrument is created from the same string id as the placeholder it replaces,
            // and its root element is added to Annotations so it is drawn with the page.
            m_balance = (StepAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString932());
            Annotations.Add(m_balance.Canvas.GetRootElement());
            m_balancePascRec = gauge.GetBounds2();
            m_balance.Canvas.RenderFitted(m_balancePascRec.Width, m_balancePascRec.Height, ContentAlignment.BottomCenter);
            Matrix balanceTran = new Matrix();
            balanceTran.Translate(m_balancePascRec.X, m_balancePascRec.Y);
            // Prepending the translation after RenderFitted moves the fitted drawing to the
            // placeholder's top-left corner rather than the canvas origin.
            m_balance.Canvas.GetRootElement().Attributes.PrependTransform(balanceTran);

            m_springBalance = (ValueAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString924());
            var options = new Dictionary<string, object>();
            // One option is fixed at 5 and the other is the current session value of the variable
            // that CreateGraph registers as gravity (default 10).
            options[StringTable.GetString217()] = 5f;
            options[StringTable.GetString1124()] = Graph.GetValue(StringTable.GetString194());
            m_springBalance.ApplyOptions(options);
            Annotations.Add(m_springBalance.Canvas.GetRootElement());
            m_foustanglePascRec = circpipeline.GetBounds2();
            // Only the placeholder height is passed as a size, with top-left anchoring, so the
            // drawing is placed from its upper-left corner.
            m_springBalance.Canvas.RenderFitted(0f, m_foustanglePascRec.Height, ContentAlignment.TopLeft);
            var scaleRoot = m_springBalance.Canvas.GetRootElement();
            scaleRoot.GetTransformedPath().GetBounds();
            Matrix tran = new Matrix();
            // The instrument is placed 3 pixels left of the placeholder's X and level with its
            // top.
            tran.Translate(m_foustanglePascRec.X - 3f, m_foustanglePascRec.Y);
            scaleRoot.Attributes.PrependTransform(tran);
        }

        public override void UpdateView()
        {
            // With the defaults (mass 20, water, solid density 8050) the reading is 20 − 2.484 ≈
            // 17.52.
            m_springBalance.CurrentValue = GetApparentWeight();
            // The vertical scale maps the mass variable's normalized value onto 0.2 to 1.0: a
            // normalized value of 0 gives 0.2, 0.5 gives 0.6 and 1 gives 1.0.
            float heightRatio = Graph.GetVariableByName(StringTable.GetString52()).NormalizedValue() * 0.8f + 0.2f;
            var labbase = Document.registry.GetElement(StringTable.GetString1175());
            // Clearing the transform first keeps repeated updates from multiplying their scales
            // together.
            labbase.Attributes.Transform = null;
            labbase.ScaleBy(1f, heightRatio, false);
            float liquid = Graph.GetValueByName(StringTable.GetString1226());
            m_balance.SetValue(0.3f);
            // Category 0 of the liquid variable selects one title and any other value selects the
            // second, the same split GetBuoyancy uses to pick water or oil density.
            if (liquid == 0f)
            {
                m_balance.SetTitle(StringTable.GetString1236());
            }
            else
            {
                m_balance.SetTitle(StringTable.GetString1237());
            }
            // The level is the initial volume plus the block's volume, e.g. 400 + 2.484 = 402.484
            // for a block of mass 20 at density 8050.
            float level = Graph.GetVariable(StringTable.GetString125()).Value + GetVolume();
            m_balance.CurrentValue = level;
            m_balance.RefreshDefault();
            // Both instruments are refreshed only after all their values are set.
            m_springBalance.RefreshDefault();
        }

        /// <summary>
        /// 获取物块体积
        /// </summary>
        private float GetVolume()
        {
            float mass = Graph.GetValueByName(StringTable.GetString52());
            float solidDensity = Graph.GetVariable(StringTable.GetString1238()).Value;
            // Converts mass over density into volume with fixed factors: 20 / 1000 / 8050 ×
            // 1,000,000 ≈ 2.484.
            return mass / 1000f / solidDensity * 1000000f;
        }

        /// <summary>
        /// 获取浮力
        /// </summary>
        private float GetBuoyancy()
        {
            float mass = Graph.GetValueByName(StringTable.GetString52());
            float solidDensity = Graph.GetVariable(StringTable.GetString1238()).Value;
            float liquidDensity = 0f;
            // Liquid category 0 uses the variable CreateGraph names waterDensity (default 1000);
            // any other value uses oilDensity (default 810).
            if (Graph.GetValueByName(StringTable.GetString1226()) == 0f)
            {
                liquidDensity = Graph.GetVariable(StringTable.GetString1227()).Value;
            }
            else
            {
                liquidDensity = Graph.GetVariable(StringTable.GetString1239()).Value;
            }
            // Buoyancy is the mass scaled by liquid over solid density: 20 × 1000 / 8050 ≈ 2.484
            // in water and 20 × 810 / 8050 ≈ 2.012 in oil.
            return liquidDensity / solidDensity * mass;
        }

        /// <summary>
        /// 获取测力计示数
        /// </summary>
        private float GetApparentWeight()
        {
            float mass = Graph.GetValueByName(StringTable.GetString52());
            float buoyancy = GetBuoyancy();
            // Subtracting the buoyancy gives the reading that UpdateView shows on the value
            // instrument.
            return mass - buoyancy;
        }

        protected override Chart2 CreateSeries()
        {
            var map = new List<KeyValuePair<string, string>>();
            var lines = new List<Experiment.LineShape>();
            lines.Add(Experiment.LineShape.LINEAR);
            // One linear series pairs the water-buoyancy column with the oil-buoyancy column; the
            // points are shown without a fitted line or intercepts.
            map.Add(new KeyValuePair<string, string>(StringTable.GetString1240(), StringTable.GetString126()));
            var chart = new Chart2(map, lines);
            chart.Items[0].DrawLine = false;
            chart.Items[0].ShowIntercepts = false;
            return chart;
        }

        public override SweepTable CloneTable()
        {
            var structt = Table.Clone();
            // FillFirstVariable is called before the loop reads masses from the first column; the
            // other four columns are overwritten row by row.
            structt.FillFirstVariable();
            int sheetCount = structt.CountSteps();
            float solidDensity = Graph.GetValue(StringTable.GetString1238());
            float waterDensity = Graph.GetValue(StringTable.GetString1227());
            float oilDensity = Graph.GetValue(StringTable.GetString1239());
            for (int i = 0; i < sheetCount; ++i)
            {
                float mass = structt.GetResults()[StringTable.GetString52()][i];
                // The volume stays in the unscaled unit here: for mass 20 and density 8050 it is
                // about 2.484e-6, and multiplying by density × 1000 below gives the same 2.484
                // buoyancy as GetBuoyancy.
                float volume = mass / 1000f / solidDensity;
                float waterReading = mass - volume * waterDensity * 1000f;
                float oilReading = mass - volume * oilDensity * 1000f;
                // Buoyancies come from the unrounded readings, so the rounding applied when
                // storing does not feed back into them.
                float waterBuoyancy = mass - waterReading;
                float oilBuoyancy = mass - oilReading;
                // Each result is rounded with AcousticMath.RoundSignificant only when it is
                // stored.
                structt.GetResults()[StringTable.GetString1126()][i] = AcousticMath.RoundSignificant(waterReading);
                structt.GetResults()[StringTable.GetString1209()][i] = AcousticMath.RoundSignificant(oilReading);
                structt.GetResults()[StringTable.GetString1240()][i] = AcousticMath.RoundSignificant(waterBuoyancy);
                structt.GetResults()[StringTable.GetString126()][i] = AcousticMath.RoundSignificant(oilBuoyancy);
            }
            return structt;
        }

        protected override SweepTable CreateTable()
        {
            var structt = new SweepTable();
            // The first column is mass; the other four hold the water reading, oil reading, water
            // buoyancy and oil buoyancy that CloneTable computes.
            structt.AddVariable(new ReadingItem(StringTable.GetString52(), StringTable.GetString1241(), StringTable.GetString194(), 0f, Experiment.ConstantGroup.None, false));
            structt.AddVariable(new ReadingItem(StringTable.GetString1126(), StringTable.GetString1242(), StringTable.GetString194(), 0f, Experiment.ConstantGroup.None, false));
            structt.AddVariable(new ReadingItem(StringTable.GetString1209(), StringTable.GetString1243(), StringTable.GetString194(), 0f, Experiment.ConstantGroup.None, false));
            structt.AddVariable(new ReadingItem(StringTable.GetString1240(), StringTable.GetString1244(), StringTable.GetString194(), 0f, Experiment.ConstantGroup.None, false));
            structt.AddVariable(new ReadingItem(StringTable.GetString126(), StringTable.GetString1245(), StringTable.GetString194(), 0f, Experiment.ConstantGroup.None, false));
            // Steps run from 20 to 120 in increments of 20.
            structt.SetMinValue(20f);
            structt.SetMaxValue(120f);
            structt.SetStepValue(20f);
            return structt;
        }

        protected override ExperimentSession CreateGraph()
        {
            var st = new ExperimentSession();

            // The liquid choice is categorical with values 0 and 1; it and the mass are the only
            // variables added to VariableNames.
            var liquid = new ReadingItem(StringTable.GetString1226(), StringTable.GetString1226(), StringTable.GetString0(), 0f, Experiment.ConstantGroup.None, false);
            liquid.Max = 1f;
            liquid.Min = 0f;
            liquid.Step = 1f;
            liquid.IsCategorical = true;
            liquid.Categories = new List<string>() { StringTable.GetString677(), StringTable.GetString1246() };
            st.AddVariable(liquid);
            st.VariableNames.Add(liquid.Key);

            // Mass starts at 20 and is bounded to 10 to 150 in steps of 1.
            var mass = new ReadingItem(StringTable.GetString52(), StringTable.GetString1241(), StringTable.GetString194(), 20f, Experiment.ConstantGroup.None, false);
            mass.Max = 150f;
            mass.Min = 10f;
            mass.Step = 1f;
            st.AddVariable(mass);
            st.VariableNames.Add(mass.Key);

            var gravity = new ReadingItem(StringTable.GetString194(), StringTable.GetString1118(), StringTable.GetString1119(), 10f, Experiment.ConstantGroup.Gravity, false);
            // Fixed values are gravity 10, water density 1000, oil density 810, solid density 8050
            // and initial volume 400; none of these is added to VariableNames.
            var waterDensity = new ReadingItem(StringTable.GetString1227(), StringTable.GetString1247(), StringTable.GetString1234(), 1000f, Experiment.ConstantGroup.LiquidDensity, false);
            var oilDensity = new ReadingItem(StringTable.GetString1239(), StringTable.GetString1248(), StringTable.GetString1234(), 810f, Experiment.ConstantGroup.LiquidDensity, false);
            var solidDensity = new ReadingItem(StringTable.GetString1238(), StringTable.GetString1249(), StringTable.GetString1234(), 8050f, Experiment.ConstantGroup.SolidDensity, false);
            var initialVolume = new ReadingItem(StringTable.GetString125(), StringTable.GetString1250(), StringTable.GetString1251(), 400f, Experiment.ConstantGroup.None, true);
            st.AddVariable(waterDensity);
            st.AddVariable(oilDensity);
            st.AddVariable(solidDensity);
            st.AddVariable(gravity);
            st.AddVariable(initialVolume);
            return st;
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            var result = new Dictionary<int, float>();
            SweepTable structt = CloneTable();
            // Both buoyancy columns are the mass times a fixed density ratio, so the points lie on
            // a line through the origin; with the water column as the x axis the slope is the
            // oil-to-water density ratio, 810 / 1000 = 0.81.
            LinearFit fit = Series.Items[0].BuildLinearFunction(structt);
            result[0] = AcousticMath.RoundSignificant(fit.Slope());
            return result;
        }
    }
}
