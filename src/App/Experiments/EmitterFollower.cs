/*
 * Simulates a source of emf with internal resistance in series with a fixed resistance and a load
 * that two resistance boxes display, and reads the voltage across the fixed resistance on a
 * voltmeter. BuildLayout must run before UpdateView, because it creates the instruments and
 * renders them into the recorded bounds. RenderLocked stores the voltage field from the session
 * values, and RenderEmpty zeroes it; UpdateView copies that field and the load value onto the
 * instruments. CloneTable sweeps the load and adds a reciprocal-voltage column that the series
 * fits as a straight line, and GetExtraValues recovers a resistance from that line.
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
	internal partial class EmitterFollower : ChartSeries
	{
		public EmitterFollower(string _description) : base(_description)
		{
		}

		/// <summary>
		/// Every instrument is rendered into its bounds during layout, and the two boxes and the
		/// fixed-resistor display are refreshed once. The four placeholder frames are hidden; the
		/// source frame only supplies the centre for the emf label.
		/// </summary>
		public override void BuildLayout()
		{
			SvgElement voltmeterFrame = Document.GetElementById(StringTable.GetString927());
			SvgElement fixedResistorFrame = Document.GetElementById(StringTable.GetString1618());
			SvgElement firstBoxFrame = Document.GetElementById(StringTable.GetString1701());
			SvgElement secondBoxFrame = Document.GetElementById(StringTable.GetString1702());
			SvgElement sourceFrame = Document.GetElementById(StringTable.GetString1619());
			this.lockOverlay = Document.GetElementById(StringTable.GetString300());
			voltmeterFrame.SetVisibility(false);
			firstBoxFrame.SetVisibility(false);
			secondBoxFrame.SetVisibility(false);
			fixedResistorFrame.SetVisibility(false);
			this.voltmeterBounds = voltmeterFrame.GetBounds2();
			this.fixedResistorBounds = fixedResistorFrame.GetBounds2();
			this.firstResistanceBoxBounds = firstBoxFrame.GetBounds2();
			this.secondResistanceBoxBounds = secondBoxFrame.GetBounds2();
			RectangleF bounds = sourceFrame.GetTransformedPath().GetBounds();
			this.sourceCenter = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
			this.emfLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
			float emf = Graph.GetVariable(StringTable.GetString1346()).RoundedValue();
			this.emfLabel.Text = emf.ToString() + StringTable.GetString126();
			this.emfLabel.AlignTo(this.sourceCenter, ContentAlignment.MiddleCenter, true);
			this.voltmeter = (MeterScaleCompact)ApparatusDefinition.CreateInstrument(StringTable.GetString927());
			this.fixedResistorDisplay = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString934());
			this.firstResistanceBox = (LogTickAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString925());
			this.secondResistanceBox = (LogTickAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString925());
			Dictionary<string, object> options = new Dictionary<string, object>();
			options[StringTable.GetString1428()] = 10;
			options[StringTable.GetString1050()] = 6;
			this.voltmeter.ApplyOptions(options);
			this.Annotations.Add(this.firstResistanceBox.Canvas.GetRootElement());
			this.Annotations.Add(this.secondResistanceBox.Canvas.GetRootElement());
			this.Annotations.Add(this.voltmeter.Canvas.GetRootElement());
			this.Annotations.Add(this.fixedResistorDisplay.Canvas.GetRootElement());
			// The fixed-resistor display shows the session value at build time only, because
			// UpdateView does not set it.
			this.fixedResistorDisplay.CurrentValue = Graph.GetValue(StringTable.GetString1643());
			this.firstResistanceBox.RenderInBounds(this.firstResistanceBoxBounds, ContentAlignment.MiddleCenter);
			this.secondResistanceBox.RenderInBounds(this.secondResistanceBoxBounds, ContentAlignment.MiddleCenter);
			this.fixedResistorDisplay.RenderInBounds(this.fixedResistorBounds, ContentAlignment.MiddleCenter);
			this.voltmeter.RenderInBounds(this.voltmeterBounds, ContentAlignment.MiddleCenter);
			this.firstResistanceBox.RefreshDefault();
			this.secondResistanceBox.RefreshDefault();
			this.fixedResistorDisplay.RefreshDefault();
		}

		/// <summary>
		/// Both resistance boxes receive the same load value. Nothing is re-rendered into bounds
		/// here: only values change and are refreshed, relying on the placement done in
		/// BuildLayout.
		/// </summary>
		public override void UpdateView()
		{
			base.Render();
			Document.GetRootElement().ResetComputedStyles();
			float loadResistance = Graph.GetValue(StringTable.GetString1128());
			this.firstResistanceBox.CurrentValue = loadResistance;
			this.secondResistanceBox.CurrentValue = loadResistance;
			this.voltmeter.CurrentValue = this.voltage;
			this.lockOverlay.SetVisibility(IsLocked);
			this.voltmeter.RefreshDefault();
			this.firstResistanceBox.RefreshDefault();
			this.secondResistanceBox.RefreshDefault();
		}

		protected override Chart2 CreateSeries()
		{
			List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
			List<LineShape> shapes = new List<LineShape>
			{
				LineShape.LINEAR
			};
			// Pairs the load column with the reciprocal-voltage column. The reciprocal of the
			// voltage, unlike the voltage itself, is linear in the load.
			axes.Add(new KeyValuePair<string, string>(StringTable.GetString1128(), StringTable.GetString1622()));
			Chart2 chart = new Chart2(axes, shapes);
			chart.Items[0].HasSlope = true;
			chart.Items[0].HasIntercept = true;
			return chart;
		}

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
				// The load enters the series sum at half its value. With emf 3, internal 0.5,
				// fixed 2 and load 1, the voltage is 3 / 3.0 × 2 = 2; at load 5 it is 3/5 × 2 =
				// 1.2.
				float voltage = emf / (internalResistance + 0.5f * loadResistance + fixedResistance) * fixedResistance;
				table.GetResults()[StringTable.GetString126()][i] = AcousticMath.RoundSignificant((double)voltage);
				// 1/voltage = (internal + fixed + 0.5 × load)/(emf × fixed), so the rows lie on a
				// line of slope 0.5/(emf × fixed). For the two rows above, the reciprocals are 0.5
				// and ≈ 0.833.
				table.GetResults()[StringTable.GetString1622()][i] = AcousticMath.RoundSignificant((double)(1f / voltage));
			}
			return table;
		}

		/// <summary>
		/// Load is the first variable and is swept from 1 to 5 in steps of 1. The voltage and
		/// reciprocal columns start at 0 and are filled by CloneTable.
		/// </summary>
		protected override SweepTable CreateTable()
		{
			SweepTable table = new SweepTable();
			table.AddVariable(new ReadingItem(StringTable.GetString1128(), StringTable.GetString1692(), StringTable.GetString1395(), 0f, ConstantGroup.None, false));
			table.AddVariable(new ReadingItem(StringTable.GetString126(), StringTable.GetString1627(), StringTable.GetString126(), 0f, ConstantGroup.None, false));
			table.AddVariable(new ReadingItem(StringTable.GetString1622(), StringTable.GetString1630(), StringTable.GetString1703(), 0f, ConstantGroup.None, false));
			table.SetMinValue(1f);
			table.SetMaxValue(5f);
			table.SetStepValue(1f);
			return table;
		}

		/// <summary>
		/// Only the load gets a range (1 to 10, step 1, start 2) and is listed in VariableNames.
		/// Internal 0.5, fixed 2 and emf 3 are added without a range.
		/// </summary>
		protected override ExperimentSession CreateGraph()
		{
			ExperimentSession session = new ExperimentSession();
			ReadingItem loadResistance = new ReadingItem(StringTable.GetString1128(), StringTable.GetString1692(), StringTable.GetString1395(), 2f, ConstantGroup.None, false);
			loadResistance.Max = 10f;
			loadResistance.Min = 1f;
			loadResistance.Step = 1f;
			session.AddVariable(loadResistance);
			session.VariableNames.Add(loadResistance.Key);
			ReadingItem internalResistance = new ReadingItem(StringTable.GetString1623(), StringTable.GetString1632(), StringTable.GetString1395(), 0.5f, ConstantGroup.None, false);
			ReadingItem fixedResistance = new ReadingItem(StringTable.GetString1643(), StringTable.GetString1633(), StringTable.GetString1395(), 2f, ConstantGroup.None, false);
			ReadingItem emf = new ReadingItem(StringTable.GetString1346(), StringTable.GetString1631(), StringTable.GetString126(), 3f, ConstantGroup.None, true);
			session.AddVariable(internalResistance);
			session.AddVariable(fixedResistance);
			session.AddVariable(emf);
			return session;
		}

		protected override void RenderEmpty()
		{
			this.voltage = 0f;
		}

		/// <summary>
		/// Applies the CloneTable formula to the live load. With the defaults, the current is
		/// 3/(0.5 + 1 + 2) ≈ 0.857 and the voltage ≈ 1.71.
		/// </summary>
		protected override void RenderLocked()
		{
			float internalResistance = Graph.GetValue(StringTable.GetString1623());
			float fixedResistance = Graph.GetValue(StringTable.GetString1643());
			float loadResistance = Graph.GetValue(StringTable.GetString1128());
			float current = Graph.GetValue(StringTable.GetString1346()) / (internalResistance + 0.5f * loadResistance + fixedResistance);
			this.voltage = current * fixedResistance;
		}

		/// <summary>
		/// Inverts the fitted slope. Taking the slope as the change in 1/voltage per unit of load,
		/// it equals 0.5/(emf × fixed), so 0.5/slope/emf returns the fixed resistance: slope 0.5/6
		/// with emf 3 gives 2. The intercept is not used.
		/// </summary>
		public override Dictionary<int, float> GetExtraValues()
		{
			Dictionary<int, float> results = new Dictionary<int, float>();
			SweepTable table = this.CloneTable();
			LinearFit fit = Series.Items[0].BuildLinearFunction(table);
			float emf = Graph.GetValue(StringTable.GetString1346());
			results[0] = AcousticMath.RoundSignificant((0.5 / (double)fit.Slope()) / (double)emf);
			return results;
		}
	}
}
