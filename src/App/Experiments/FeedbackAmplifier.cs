/*
 * Simulates a source of emf with internal resistance driving a fixed resistance and the part of a
 * resistance wire beyond a sliding contact, with an ammeter for the current and a voltmeter across
 * that wire section. BuildLayout must run first: it creates the meters, adds a grid path over the
 * wire and a lead line, and captures the bounds and anchor points that UpdateView uses to move the
 * contact along the wire by the slider percentage. RenderLocked stores current and voltage from
 * the session, and RenderEmpty zeroes them. CloneTable applies the same formula to a swept table,
 * and GetExtraValues derives three values from the straight-line fit of voltage against current.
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
	internal partial class FeedbackAmplifier : ChartSeries
	{
		public FeedbackAmplifier(string _description) : base(_description)
		{
		}

		/// <summary>
		/// The slider contact element is kept visible because UpdateView moves it; its bounds at
		/// layout time fix the vertical position it keeps. The wire frame is hidden, but its bounds
		/// give both the grid's extent and wireWidth. PercentToWireOffset depends on wireWidth, so
		/// BuildLayout must run before UpdateView.
		/// </summary>
		public override void BuildLayout()
		{
			SvgElement ammeterFrame = Document.GetElementById(StringTable.GetString921());
			SvgElement voltmeterFrame = Document.GetElementById(StringTable.GetString927());
			SvgElement fixedResistorFrame = Document.GetElementById(StringTable.GetString1618());
			SvgElement leadAnchorFrame = Document.GetElementById(StringTable.GetString1704());
			SvgElement wireFrame = Document.GetElementById(StringTable.GetString1174());
			this.sliderContact = Document.GetElementById(StringTable.GetString1636());
			SvgElement sourceFrame = Document.GetElementById(StringTable.GetString1619());
			this.lockOverlay = Document.GetElementById(StringTable.GetString300());
			SvgElement root = Document.GetRootElement();
			this.sliderLead = ExperimentBase.AddOptionalBold(root, false, StringTable.GetString1642());
			this.sliderLead.SetAttribute(StringTable.GetString154(), 5, false);
			ammeterFrame.SetVisibility(false);
			voltmeterFrame.SetVisibility(false);
			wireFrame.SetVisibility(false);
			fixedResistorFrame.SetVisibility(false);
			this.ammeterBounds = ammeterFrame.GetBounds2();
			this.voltmeterBounds = voltmeterFrame.GetBounds2();
			this.fixedResistorBounds = fixedResistorFrame.GetBounds2();
			this.leadAnchorBounds = leadAnchorFrame.GetBounds2();
			this.wireBounds = wireFrame.GetBounds2();
			this.sliderBounds = this.sliderContact.GetTransformedPath().GetBounds();
			this.sourceBounds = sourceFrame.GetTransformedPath().GetBounds();
			this.sourceCenter = new PointF(this.sourceBounds.X + this.sourceBounds.Width / 2f, this.sourceBounds.Y + this.sourceBounds.Height / 2f);
			// The lead line starts at the top-left corner of the anchor frame's bounds.
			this.leadStart = this.leadAnchorBounds.Location;
			this.emfLabel = ChartSeries.CreateCenterLabel(Document.GetRootElement());
			float emf = Graph.GetVariable(StringTable.GetString1346()).RoundedValue();
			this.emfLabel.Text = emf.ToString() + StringTable.GetString126();
			this.emfLabel.AlignTo(this.sourceCenter, ContentAlignment.MiddleCenter, true);
			this.wireScale = root.AddChildFromXml(GridAxis.BuildGridPath(this.wireBounds, StringTable.GetString0(), false, 5, 100), -1);
			this.ammeter = (MeterScaleStandard)ApparatusDefinition.CreateInstrument(StringTable.GetString921());
			this.voltmeter = (MeterScaleCompact)ApparatusDefinition.CreateInstrument(StringTable.GetString927());
			this.fixedResistorDisplay = (LogLabelAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString934());
			Dictionary<string, object> options = new Dictionary<string, object>();
			options[StringTable.GetString1428()] = 10;
			options[StringTable.GetString1050()] = 6;
			this.ammeter.ApplyOptions(options);
			this.voltmeter.ApplyOptions(options);
			this.ammeter.RenderInBounds(this.ammeterBounds, ContentAlignment.MiddleCenter);
			this.voltmeter.RenderInBounds(this.voltmeterBounds, ContentAlignment.MiddleCenter);
			this.fixedResistorDisplay.RenderInBounds(this.fixedResistorBounds, ContentAlignment.MiddleCenter);
			this.Annotations.Add(this.ammeter.Canvas.GetRootElement());
			this.Annotations.Add(this.voltmeter.Canvas.GetRootElement());
			this.Annotations.Add(this.fixedResistorDisplay.Canvas.GetRootElement());
			this.fixedResistorDisplay.CurrentValue = Graph.GetValue(StringTable.GetString1643());
			this.fixedResistorDisplay.RefreshDefault();
			this.wireWidth = this.wireBounds.Width;
		}

		/// <summary>
		/// Maps a percentage to a horizontal distance along the wire: 40 on a wire 250 wide gives
		/// 0.4 × 250 = 100. Values outside 0 to 100 would map beyond the wire; the session range of
		/// 1 to 100 keeps the offset inside it.
		/// </summary>
		private float PercentToWireOffset(float value)
		{
			return value / 100f * this.wireWidth;
		}

		/// <summary>
		/// Moves the contact on each call. Its top centre is placed at the wire's left edge plus
		/// the slider offset, at the height the contact had at layout, and the lead is redrawn from
		/// leadStart to that point. The meters are re-rendered into their bounds and then refreshed
		/// with the field values.
		/// </summary>
		public override void UpdateView()
		{
			base.Render();
			Document.GetRootElement().ResetComputedStyles();
			this.lockOverlay.SetVisibility(IsLocked);
			this.ammeter.CurrentValue = this.current;
			this.voltmeter.CurrentValue = this.voltage;
			float sliderPercent = Graph.GetValue(StringTable.GetString247());
			float offset = this.PercentToWireOffset(sliderPercent);
			this.sliderPosition = new PointF(this.wireBounds.X + offset, this.sliderBounds.Y);
			this.sliderContact.AlignTo(this.sliderPosition, ContentAlignment.TopCenter, true);
			ExperimentBase.SetLineEndpoints(this.sliderLead, this.leadStart, this.sliderPosition);
			this.ammeter.RenderInBounds(this.ammeterBounds, ContentAlignment.MiddleCenter);
			this.voltmeter.RenderInBounds(this.voltmeterBounds, ContentAlignment.MiddleCenter);
			this.ammeter.RefreshDefault();
			this.voltmeter.RefreshDefault();
		}

		protected override Chart2 CreateSeries()
		{
			List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
			List<LineShape> shapes = new List<LineShape>
			{
				LineShape.LINEAR
			};
			// Pairs the current column with the voltage column. Only the slope flag is enabled; no
			// intercept flag is set.
			axes.Add(new KeyValuePair<string, string>(StringTable.GetString1624(), StringTable.GetString126()));
			Chart2 chart = new Chart2(axes, shapes);
			chart.Items[0].HasSlope = true;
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
			float crossSection = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745()));
			float wireLength = Graph.GetValue(StringTable.GetString54());
			float resistivity = Graph.GetValue(StringTable.GetString1052());
			for (int i = 0; i < stepCount; i++)
			{
				float sliderPercent = table.GetResults()[StringTable.GetString247()][i];
				// Only the wire length beyond the slider counts, scaled by 0.01 before dividing by
				// the cross-section. At slider 100 with length 100, the wire resistance is 0, so
				// the voltage is 0.
				float wireResistance = resistivity * (wireLength - sliderPercent) * 0.01f / crossSection;
				float current = emf / (internalResistance + fixedResistance + wireResistance);
				// Because voltage = emf − current × (internal + fixed), every row lies exactly on
				// a line. With emf 3, internal 0.5, fixed 2 and a wire resistance of 2.5: current
				// = 3/5 = 0.6 and voltage = 1.5 = 3 − 0.6 × 2.5.
				float voltage = current * wireResistance;
				table.GetResults()[StringTable.GetString126()][i] = AcousticMath.RoundSignificant((double)voltage);
				table.GetResults()[StringTable.GetString1624()][i] = AcousticMath.RoundSignificant((double)current);
			}
			return table;
		}

		/// <summary>
		/// The slider percentage is the first variable and is swept from 40 to 80 in steps of 10.
		/// Voltage and current start at 0 and are filled by CloneTable.
		/// </summary>
		protected override SweepTable CreateTable()
		{
			SweepTable table = new SweepTable();
			table.AddVariable(new ReadingItem(StringTable.GetString247(), StringTable.GetString1705(), StringTable.GetString1108(), 0f, ConstantGroup.None, false));
			table.AddVariable(new ReadingItem(StringTable.GetString126(), StringTable.GetString1627(), StringTable.GetString126(), 0f, ConstantGroup.None, false));
			table.AddVariable(new ReadingItem(StringTable.GetString1624(), StringTable.GetString1706(), StringTable.GetString369(), 0f, ConstantGroup.None, false));
			table.SetMinValue(40f);
			table.SetMaxValue(80f);
			table.SetStepValue(10f);
			return table;
		}

		/// <summary>
		/// Only the slider percentage gets a range (1 to 100, step 1, start 40) and is listed in
		/// VariableNames. Resistivity (passed with ConstantGroup.Resistivity), wire diameter and a
		/// wire length of 100 feed the wire-resistance formula. With length 100, the remaining
		/// length equals 100 minus the slider value.
		/// </summary>
		protected override ExperimentSession CreateGraph()
		{
			ExperimentSession session = new ExperimentSession();
			ReadingItem sliderPercent = new ReadingItem(StringTable.GetString247(), StringTable.GetString1707(), StringTable.GetString1108(), 40f, ConstantGroup.None, false);
			sliderPercent.Max = 100f;
			sliderPercent.Min = 1f;
			sliderPercent.Step = 1f;
			session.AddVariable(sliderPercent);
			session.VariableNames.Add(sliderPercent.Key);
			ReadingItem internalResistance = new ReadingItem(StringTable.GetString1623(), StringTable.GetString1632(), StringTable.GetString1395(), 0.5f, ConstantGroup.None, false);
			ReadingItem fixedResistance = new ReadingItem(StringTable.GetString1643(), StringTable.GetString1633(), StringTable.GetString1395(), 2f, ConstantGroup.None, true);
			ReadingItem emf = new ReadingItem(StringTable.GetString1346(), StringTable.GetString1631(), StringTable.GetString126(), 3f, ConstantGroup.None, true);
			ReadingItem resistivity = new ReadingItem(StringTable.GetString1052(), StringTable.GetString1708(), StringTable.GetString1660(), 4.9E-07f, ConstantGroup.Resistivity, false);
			ReadingItem wireDiameter = new ReadingItem(StringTable.GetString745(), StringTable.GetString1709(), StringTable.GetString1445(), 0.4f, ConstantGroup.None, false);
			ReadingItem wireLength = new ReadingItem(StringTable.GetString54(), StringTable.GetString1710(), StringTable.GetString1108(), 100f, ConstantGroup.None, false);
			session.AddVariable(internalResistance);
			session.AddVariable(fixedResistance);
			session.AddVariable(emf);
			session.AddVariable(resistivity);
			session.AddVariable(wireDiameter);
			session.AddVariable(wireLength);
			return session;
		}

		protected override void RenderEmpty()
		{
			this.voltage = 0f;
			this.current = 0f;
		}

		/// <summary>
		/// Applies the same wire and circuit formula as CloneTable to the live slider value, so the
		/// meters agree with the table row for the same setting.
		/// </summary>
		protected override void RenderLocked()
		{
			float crossSection = AcousticMath.CrossSectionArea(Graph.GetValue(StringTable.GetString745()));
			float resistivity = Graph.GetValue(StringTable.GetString1052());
			float internalResistance = Graph.GetValue(StringTable.GetString1623());
			float fixedResistance = Graph.GetValue(StringTable.GetString1643());
			float sliderPercent = Graph.GetValue(StringTable.GetString247());
			float wireLength = Graph.GetValue(StringTable.GetString54());
			float wireResistance = resistivity * (wireLength - sliderPercent) * 0.01f / crossSection;
			float emf = Graph.GetValue(StringTable.GetString1346());
			this.current = emf / (internalResistance + wireResistance + fixedResistance);
			this.voltage = this.current * wireResistance;
		}

		/// <summary>
		/// Reads the fit as voltage against current, so the slope is −(internal + fixed). Negating
		/// it and subtracting the fixed resistance leaves the internal resistance: −(−2.5) − 2 =
		/// 0.5 with the defaults. Invert(0f) and Invert(1f) are taken on the fitted line. If they
		/// solve for current at voltage 0 and 1, the defaults give 3/2.5 = 1.2 and 0.8, so
		/// results[2] = 1.25.
		/// </summary>
		public override Dictionary<int, float> GetExtraValues()
		{
			Dictionary<int, float> results = new Dictionary<int, float>();
			SweepTable table = this.CloneTable();
			LinearFit fit = Series.Items[0].BuildLinearFunction(table);
			float fixedResistance = Graph.GetValue(StringTable.GetString1643());
			results[0] = AcousticMath.RoundSignificant((double)(-fit.Slope() - fixedResistance));
			results[1] = AcousticMath.RoundSignificant((double)fit.Invert(0f));
			float currentAtUnitVoltage = fit.Invert(1f);
			results[2] = AcousticMath.RoundSignificant((double)(1f / currentAtUnitVoltage));
			return results;
		}
	}
}
