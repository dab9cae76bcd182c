/*
 * Simulates a source of emf with internal resistance driving a fixed resistance and a variable
 * load resistance combined in parallel, and shows a main current and a branch current on two
 * ammeters. BuildLayout must run first: it hides the placeholder frames, records their bounds and
 * creates the instruments that UpdateView later positions and refreshes. RenderLocked computes
 * mainCurrent and branchCurrent from the session values, and RenderEmpty zeroes them; UpdateView
 * only copies those fields onto the meters. CloneTable fills the sweep table with the same circuit
 * formula, and GetExtraValues fits that table to report one slope.
 */
using System.Collections.Generic;
using System.Drawing;
using App.Text;
using Controls;
using Acoustics.Charting;
using App.Controls;
using Experiments;
using Experiment;

namespace App.Experiments
{
	internal partial class CommonEmitterAmplifier : ChartSeries
	{
		public CommonEmitterAmplifier(string _description) : base(_description)
		{
		}

		/// <summary>
		/// The frames looked up here are used for their bounds. The two ammeter frames and the
		/// fixed-resistor frame are hidden so the created instruments draw in their place; the
		/// resistance-box frame stays visible. The emf label text is set once from the rounded emf,
		/// and UpdateView does not change it later.
		/// </summary>
		public override void BuildLayout()
		{
			SvgElement mainAmmeterFrame = Document.GetElementById(StringTable.GetString1694());
			SvgElement branchAmmeterFrame = Document.GetElementById(StringTable.GetString1695());
			SvgElement fixedResistorFrame = Document.GetElementById(StringTable.GetString1618());
			SvgElement resistanceBoxFrame = Document.GetElementById(StringTable.GetString925());
			SvgElement sourceFrame = Document.GetElementById(StringTable.GetString1619());
			this.lockOverlay = Document.GetElementById(StringTable.GetString300());
			mainAmmeterFrame.SetVisibility(false);
			branchAmmeterFrame.SetVisibility(false);
			fixedResistorFrame.SetVisibility(false);
			this.mainAmmeterBounds = mainAmmeterFrame.GetBounds2();
			this.branchAmmeterBounds = branchAmmeterFrame.GetBounds2();
			this.fixedResistorBounds = fixedResistorFrame.GetBounds2();
			this.resistanceBoxBounds = resistanceBoxFrame.GetBounds2();
			RectangleF bounds = sourceFrame.GetTransformedPath().GetBounds();
			// Centre of the source's transformed bounds: a box at (10, 20) sized 40 by 30 gives
			// (30, 35). The emf label is centred on this point.
			this.sourceCenter = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
			this.emfLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
			float emf = Graph.GetVariable(StringTable.GetString1346()).RoundedValue();
			this.emfLabel.Text = emf.ToString() + StringTable.GetString126();
			this.emfLabel.AlignTo(this.sourceCenter, ContentAlignment.MiddleCenter, true);
			this.mainAmmeter = (MeterScaleStandard)ApparatusDefinition.CreateInstrument(StringTable.GetString921());
			this.branchAmmeter = (MeterScaleStandard)ApparatusDefinition.CreateInstrument(StringTable.GetString921());
			this.fixedResistorDisplay = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString934());
			this.resistanceBox = (LogTickAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString925());
			Dictionary<string, object> options = new Dictionary<string, object>();
			options[StringTable.GetString1428()] = 10;
			options[StringTable.GetString1050()] = 6;
			this.mainAmmeter.ApplyOptions(options);
			this.branchAmmeter.ApplyOptions(options);
			this.Annotations.Add(this.mainAmmeter.Canvas.GetRootElement());
			this.Annotations.Add(this.branchAmmeter.Canvas.GetRootElement());
			this.Annotations.Add(this.fixedResistorDisplay.Canvas.GetRootElement());
			this.Annotations.Add(this.resistanceBox.Canvas.GetRootElement());
			// The fixed-resistor display gets its value and is rendered only here. UpdateView
			// never touches it, so a changed fixed resistance shows only after BuildLayout runs
			// again.
			this.fixedResistorDisplay.CurrentValue = Graph.GetValue(StringTable.GetString1643());
			this.fixedResistorDisplay.RenderInBounds(this.fixedResistorBounds, ContentAlignment.MiddleCenter);
			this.fixedResistorDisplay.RefreshDefault();
		}

		/// <summary>
		/// Reads the load resistance directly from the session, but takes the currents from the
		/// mainCurrent and branchCurrent fields, so the meters show whatever RenderLocked or
		/// RenderEmpty last stored. The lock overlay is visible exactly when IsLocked is true.
		/// </summary>
		public override void UpdateView()
		{
			base.Render();
			Document.GetRootElement().ResetComputedStyles();
			float loadResistance = Graph.GetValue(StringTable.GetString1128());
			this.resistanceBox.CurrentValue = loadResistance;
			this.mainAmmeter.RenderInBounds(this.mainAmmeterBounds, ContentAlignment.MiddleCenter);
			this.branchAmmeter.RenderInBounds(this.branchAmmeterBounds, ContentAlignment.MiddleCenter);
			this.resistanceBox.RenderInBounds(this.resistanceBoxBounds, ContentAlignment.MiddleCenter);
			this.lockOverlay.SetVisibility(IsLocked);
			this.mainAmmeter.CurrentValue = this.mainCurrent;
			this.branchAmmeter.CurrentValue = this.branchCurrent;
			this.resistanceBox.RefreshDefault();
			this.mainAmmeter.RefreshDefault();
			this.branchAmmeter.RefreshDefault();
			this.resistanceBox.RefreshDefault();
		}

		/// <summary>
		/// One linear series pairs the ratio column with the load-resistance column, both keys that
		/// CreateTable defines. Slope and intercept are enabled for the fit.
		/// </summary>
		protected override Chart2 CreateSeries()
		{
			List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
			List<LineShape> shapes = new List<LineShape>
			{
				LineShape.LINEAR
			};
			axes.Add(new KeyValuePair<string, string>(StringTable.GetString120(), StringTable.GetString1128()));
			Chart2 chart = new Chart2(axes, shapes);
			chart.Items[0].HasSlope = true;
			chart.Items[0].HasIntercept = true;
			return chart;
		}

		/// <summary>
		/// Works on a clone so the stored table is left as it is, and recomputes every dependent
		/// column row by row from the current session values.
		/// </summary>
		public override SweepTable CloneTable()
		{
			SweepTable table = Table.Clone();
			table.FillFirstVariable();
			int stepCount = table.CountSteps();
			float internalResistance = Graph.GetValue(StringTable.GetString1623());
			float fixedResistance = Graph.GetValue(StringTable.GetString1643());
			float emf = Graph.GetValue(StringTable.GetString1346());
			for (int i = 0; i < stepCount; i++)
			{
				float loadResistance = table.GetResults()[StringTable.GetString1128()][i];
				// With fixed 2 and load 4, the parallel value is 8/6 ≈ 1.333. Emf 6 and internal
				// 0.5 then give main = 6/1.833 ≈ 3.27 and branch = 3.27 × 1.333 / 4 ≈ 1.09.
				float parallelResistance = fixedResistance * loadResistance / (fixedResistance + loadResistance);
				float mainCurrent = emf / (internalResistance + parallelResistance);
				float branchCurrent = mainCurrent * parallelResistance / loadResistance;
				table.GetResults()[StringTable.GetString1696()][i] = AcousticMath.RoundSignificant((double)mainCurrent);
				table.GetResults()[StringTable.GetString1697()][i] = AcousticMath.RoundSignificant((double)branchCurrent);
				// main/branch reduces to (fixed + load)/fixed = 1 + load/fixed. With fixed 2, the
				// loads 2, 4, 6, 8 and 10 give ratios 2, 3, 4, 5 and 6, which lie exactly on a
				// line whatever the emf and internal resistance.
				table.GetResults()[StringTable.GetString120()][i] = AcousticMath.RoundSignificant((double)(mainCurrent / branchCurrent));
			}
			return table;
		}

		/// <summary>
		/// Load resistance is the first variable and is swept from 2 to 10 in steps of 2. The other
		/// three columns start at 0 and are overwritten by CloneTable.
		/// </summary>
		protected override SweepTable CreateTable()
		{
			SweepTable table = new SweepTable();
			table.AddVariable(new ReadingItem(StringTable.GetString1128(), StringTable.GetString1692(), StringTable.GetString1395(), 0f, ConstantGroup.None, false));
			table.AddVariable(new ReadingItem(StringTable.GetString1696(), StringTable.GetString1698(), StringTable.GetString369(), 0f, ConstantGroup.None, false));
			table.AddVariable(new ReadingItem(StringTable.GetString1697(), StringTable.GetString1699(), StringTable.GetString369(), 0f, ConstantGroup.None, false));
			table.AddVariable(new ReadingItem(StringTable.GetString120(), StringTable.GetString1700(), StringTable.GetString0(), 0f, ConstantGroup.None, false));
			table.SetMinValue(2f);
			table.SetMaxValue(10f);
			table.SetStepValue(2f);
			return table;
		}

		/// <summary>
		/// Only the load resistance gets a range (1 to 20, step 1, start 3) and is added to
		/// VariableNames. The Min of 1 keeps the divisions by load away from zero. Internal 0.5,
		/// fixed 2 and emf 6 are added without a range.
		/// </summary>
		protected override ExperimentSession CreateGraph()
		{
			ExperimentSession session = new ExperimentSession();
			ReadingItem loadResistance = new ReadingItem(StringTable.GetString1128(), StringTable.GetString1693(), StringTable.GetString1395(), 3f, ConstantGroup.None, false);
			loadResistance.Max = 20f;
			loadResistance.Min = 1f;
			loadResistance.Step = 1f;
			session.AddVariable(loadResistance);
			session.VariableNames.Add(loadResistance.Key);
			ReadingItem internalResistance = new ReadingItem(StringTable.GetString1623(), StringTable.GetString1632(), StringTable.GetString1395(), 0.5f, ConstantGroup.None, false);
			ReadingItem fixedResistance = new ReadingItem(StringTable.GetString1643(), StringTable.GetString1633(), StringTable.GetString1395(), 2f, ConstantGroup.None, false);
			ReadingItem emf = new ReadingItem(StringTable.GetString1346(), StringTable.GetString1631(), StringTable.GetString126(), 6f, ConstantGroup.None, true);
			session.AddVariable(internalResistance);
			session.AddVariable(fixedResistance);
			session.AddVariable(emf);
			return session;
		}

		protected override void RenderEmpty()
		{
			this.mainCurrent = 0f;
			this.branchCurrent = 0f;
		}

		/// <summary>
		/// Applies the same arithmetic as CloneTable to the live values. With the defaults (load 3,
		/// fixed 2, internal 0.5, emf 6), the parallel value is 1.2, main = 6/1.7 ≈ 3.53, the
		/// shared voltage is ≈ 4.24 and branch ≈ 1.41.
		/// </summary>
		protected override void RenderLocked()
		{
			float internalResistance = Graph.GetValue(StringTable.GetString1623());
			float fixedResistance = Graph.GetValue(StringTable.GetString1643());
			float loadResistance = Graph.GetValue(StringTable.GetString1128());
			float emf = Graph.GetValue(StringTable.GetString1346());
			float parallelResistance = loadResistance * fixedResistance / (loadResistance + fixedResistance);
			this.mainCurrent = emf / (parallelResistance + internalResistance);
			float parallelVoltage = this.mainCurrent * parallelResistance;
			this.branchCurrent = parallelVoltage / loadResistance;
		}

		/// <summary>
		/// Builds a fresh table through CloneTable, so the fit reflects the current session values,
		/// and stores the rounded slope under key 0. Every row satisfies load = fixed × (ratio −
		/// 1), so the points are collinear. Fitted against the ratio, the slope is the fixed
		/// resistance (2 by default); fitted the other way round, it is the reciprocal.
		/// </summary>
		public override Dictionary<int, float> GetExtraValues()
		{
			Dictionary<int, float> results = new Dictionary<int, float>();
			SweepTable table = this.CloneTable();
			LinearFit fit = Series.Items[0].BuildLinearFunction(table);
			results[0] = AcousticMath.RoundSignificant((double)fit.Slope());
			return results;
		}
	}
}
