/*
 * Simulates a source of emf with internal resistance driving a load set on a resistance box, in
 * series with a full-length resistance wire, with an ammeter for the current and a voltmeter
 * across the wire. BuildLayout must run first to create the three instruments and record the
 * bounds that UpdateView renders them into. RenderLocked stores current and voltage from the
 * session, and RenderEmpty zeroes them. CloneTable sweeps the load through the same formula, and
 * GetExtraValues turns the slope of voltage against current back into a resistivity.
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
	internal partial class ResistorDividerStage : ChartSeries
	{
		public ResistorDividerStage(string _description) : base(_description)
		{
		}

		/// <summary>
		/// The three instrument frames are hidden and used only for their bounds. No instrument is
		/// rendered here, because UpdateView places them on every call.
		/// </summary>
		public override void BuildLayout()
		{
			SvgElement ammeterFrame = Document.GetElementById(StringTable.GetString921());
			SvgElement voltmeterFrame = Document.GetElementById(StringTable.GetString927());
			SvgElement resistanceBoxFrame = Document.GetElementById(StringTable.GetString925());
			SvgElement sourceFrame = Document.GetElementById(StringTable.GetString1619());
			this.lockOverlay = Document.GetElementById(StringTable.GetString300());
			ammeterFrame.SetVisibility(false);
			voltmeterFrame.SetVisibility(false);
			resistanceBoxFrame.SetVisibility(false);
			this.ammeterBounds = ammeterFrame.GetBounds2();
			this.voltmeterBounds = voltmeterFrame.GetBounds2();
			this.resistanceBoxBounds = resistanceBoxFrame.GetBounds2();
			this.sourceBounds = sourceFrame.GetTransformedPath().GetBounds();
			this.sourceCenter = new PointF(this.sourceBounds.X + this.sourceBounds.Width / 2f, this.sourceBounds.Y + this.sourceBounds.Height / 2f);
			this.emfLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
			float emf = Graph.GetVariable(StringTable.GetString1346()).RoundedValue();
			this.emfLabel.Text = emf.ToString() + StringTable.GetString126();
			this.emfLabel.AlignTo(this.sourceCenter, ContentAlignment.MiddleCenter, true);
			this.ammeter = (MeterScaleStandard)ApparatusDefinition.CreateInstrument(StringTable.GetString921());
			this.voltmeter = (MeterScaleCompact)ApparatusDefinition.CreateInstrument(StringTable.GetString927());
			this.resistanceBox = (LogTickAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString925());
			Dictionary<string, object> options = new Dictionary<string, object>();
			options[StringTable.GetString1428()] = 10;
			options[StringTable.GetString1050()] = 6;
			this.ammeter.ApplyOptions(options);
			this.voltmeter.ApplyOptions(options);
			this.Annotations.Add(this.resistanceBox.Canvas.GetRootElement());
			this.Annotations.Add(this.voltmeter.Canvas.GetRootElement());
			this.Annotations.Add(this.ammeter.Canvas.GetRootElement());
		}

		/// <summary>
		/// The resistance-box value is set from the live load before rendering. The meter values
		/// are assigned after rendering, and the refresh calls that follow display them.
		/// </summary>
		public override void UpdateView()
		{
			base.Render();
			Document.GetRootElement().ResetComputedStyles();
			float loadResistance = Graph.GetValue(StringTable.GetString1128());
			this.resistanceBox.CurrentValue = loadResistance;
			this.voltmeter.RenderInBounds(this.voltmeterBounds, ContentAlignment.MiddleCenter);
			this.ammeter.RenderInBounds(this.ammeterBounds, ContentAlignment.MiddleCenter);
			this.resistanceBox.RenderInBounds(this.resistanceBoxBounds, ContentAlignment.MiddleCenter);
			this.lockOverlay.SetVisibility(IsLocked);
			this.ammeter.CurrentValue = this.current;
			this.voltmeter.CurrentValue = this.voltage;
			this.resistanceBox.RefreshDefault();
			this.voltmeter.RefreshDefault();
			this.ammeter.RefreshDefault();
		}

		/// <summary>
		/// Pairs the current column with the voltage column. No slope or intercept flag is set
		/// here, although GetExtraValues reads the fit's slope.
		/// </summary>
		protected override Chart2 CreateSeries()
		{
			List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
			List<LineShape> shapes = new List<LineShape>
			{
				LineShape.LINEAR
			};
			axes.Add(new KeyValuePair<string, string>(StringTable.GetString1624(), StringTable.GetString126()));
			return new Chart2(axes, shapes);
		}

		/// <summary>
		/// The wire resistance depends only on session values, so it is computed once before the
		/// loop; only the load changes from row to row.
		/// </summary>
		public override SweepTable CloneTable()
		{
			SweepTable table = Table.Clone();
			table.FillFirstVariable();
			int stepCount = table.CountSteps();
			float internalResistance = Graph.GetValue(StringTable.GetString1623());
			float emf = Graph.GetValue(StringTable.GetString1346());
			float crossSection = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745()));
			float wireLength = Graph.GetValue(StringTable.GetString54());
			// Computed as resistivity × length × 0.01 / cross-section. The 0.01 scales the length
			// the same way RenderLocked and GetExtraValues do.
			float wireResistance = Graph.GetValue(StringTable.GetString1052()) * wireLength * 0.01f / crossSection;
			for (int i = 0; i < stepCount; i++)
			{
				float loadResistance = table.GetResults()[StringTable.GetString1128()][i];
				float current = emf / (internalResistance + wireResistance + loadResistance);
				// Voltage over current equals the wire resistance in every row, so the points lie
				// on a line through the origin whose slope is that resistance, whatever the load.
				// With emf 6, internal 0.5, wire resistance 2 and load 5: current = 6/7.5 = 0.8
				// and voltage = 1.6.
				float voltage = current * wireResistance;
				table.GetResults()[StringTable.GetString126()][i] = AcousticMath.RoundSignificant((double)voltage);
				table.GetResults()[StringTable.GetString1624()][i] = AcousticMath.RoundSignificant((double)current);
			}
			return table;
		}

		/// <summary>
		/// Load is the first variable and is swept from 5 to 25 in steps of 5. Current and voltage
		/// start at 0 and are filled by CloneTable.
		/// </summary>
		protected override SweepTable CreateTable()
		{
			SweepTable table = new SweepTable();
			table.AddVariable(new ReadingItem(StringTable.GetString1128(), StringTable.GetString1692(), StringTable.GetString1395(), 0f, ConstantGroup.None, false));
			table.AddVariable(new ReadingItem(StringTable.GetString1624(), StringTable.GetString1626(), StringTable.GetString369(), 0f, ConstantGroup.None, false));
			table.AddVariable(new ReadingItem(StringTable.GetString126(), StringTable.GetString1627(), StringTable.GetString126(), 0f, ConstantGroup.None, false));
			table.SetMinValue(5f);
			table.SetMaxValue(25f);
			table.SetStepValue(5f);
			return table;
		}

		/// <summary>
		/// Only the load gets a range (1 to 100, step 1, start 3), which keeps the denominator of
		/// the current above zero. Wire length 64 and diameter 0.4, together with the resistivity
		/// added under ConstantGroup.Resistivity, set the wire resistance.
		/// </summary>
		protected override ExperimentSession CreateGraph()
		{
			ExperimentSession session = new ExperimentSession();
			ReadingItem loadResistance = new ReadingItem(StringTable.GetString1128(), StringTable.GetString1693(), StringTable.GetString1395(), 3f, ConstantGroup.None, false);
			loadResistance.Max = 100f;
			loadResistance.Min = 1f;
			loadResistance.Step = 1f;
			session.AddVariable(loadResistance);
			session.VariableNames.Add(loadResistance.Key);
			ReadingItem internalResistance = new ReadingItem(StringTable.GetString1623(), StringTable.GetString1632(), StringTable.GetString1395(), 0.5f, ConstantGroup.None, false);
			ReadingItem emf = new ReadingItem(StringTable.GetString1346(), StringTable.GetString1631(), StringTable.GetString126(), 6f, ConstantGroup.None, true);
			ReadingItem resistivity = new ReadingItem(StringTable.GetString1052(), StringTable.GetString1680(), StringTable.GetString1660(), 4.9E-07f, ConstantGroup.Resistivity, false);
			ReadingItem wireDiameter = new ReadingItem(StringTable.GetString745(), StringTable.GetString1711(), StringTable.GetString1445(), 0.4f, ConstantGroup.None, true);
			ReadingItem wireLength = new ReadingItem(StringTable.GetString54(), StringTable.GetString1650(), StringTable.GetString1108(), 64f, ConstantGroup.None, true);
			session.AddVariable(internalResistance);
			session.AddVariable(emf);
			session.AddVariable(resistivity);
			session.AddVariable(wireDiameter);
			session.AddVariable(wireLength);
			return session;
		}

		protected override void RenderEmpty()
		{
			this.current = 0f;
			this.voltage = 0f;
		}

		/// <summary>
		/// Performs the same computation as CloneTable for the live load. The 0.01 factor is
		/// applied in a different order, but the value is the same up to float rounding.
		/// </summary>
		protected override void RenderLocked()
		{
			float crossSection = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745()));
			float resistivity = Graph.GetValue(StringTable.GetString1052());
			float internalResistance = Graph.GetValue(StringTable.GetString1623());
			float loadResistance = Graph.GetValue(StringTable.GetString1128());
			float wireLength = Graph.GetValue(StringTable.GetString54());
			float wireResistance = resistivity * (wireLength * 0.01f) / crossSection;
			float emf = Graph.GetValue(StringTable.GetString1346());
			this.current = emf / (internalResistance + loadResistance + wireResistance);
			this.voltage = this.current * wireResistance;
		}

		/// <summary>
		/// Reverses the wire-resistance formula: slope × cross-section / (length × 0.01) gives back
		/// the resistivity, which is then multiplied by 10^6. With the default resistivity of 4.9 ×
		/// 10^-7 and a slope equal to the wire resistance, the result is about 0.49 before
		/// RoundSignificant.
		/// </summary>
		public override Dictionary<int, float> GetExtraValues()
		{
			Dictionary<int, float> results = new Dictionary<int, float>();
			SweepTable table = this.CloneTable();
			LinearFit fit = Series.Items[0].BuildLinearFunction(table);
			float crossSection = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745()));
			float wireLength = Graph.GetValue(StringTable.GetString54());
			results[0] = AcousticMath.RoundSignificant((double)(fit.Slope() * crossSection / (wireLength * 0.01f) * 1E+06f));
			return results;
		}
	}
}
