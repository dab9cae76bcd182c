/*
 * Holds FeedbackAmplifier's drawing state: overlay, slider contact, slider lead and wire scale
 * elements; bounds of both meters, fixed resistor, lead anchor, wire, slider and source; the
 * source centre, lead start and slider points; the emfLabel text; two meter scales; a log label
 * axis; and the wire width, voltage and current values.
 */
using System.Drawing;
using App.Controls;
using Controls;

namespace App.Experiments
{
	internal partial class FeedbackAmplifier
	{
		private SvgElement lockOverlay;
		private SvgElement sliderContact;
		private SvgElement sliderLead;
		private SvgElement wireScale;
		private RectangleF ammeterBounds;
		private RectangleF voltmeterBounds;
		private RectangleF fixedResistorBounds;
		private RectangleF leadAnchorBounds;
		private RectangleF wireBounds;
		private RectangleF sliderBounds;
		private RectangleF sourceBounds;
		private PointF sourceCenter;
		private PointF leadStart;
		private PointF sliderPosition;
		private Text2 emfLabel;
		private MeterScaleStandard ammeter;
		private MeterScaleCompact voltmeter;
		private LogLabelAxis fixedResistorDisplay;
		private float wireWidth;
		private float voltage;
		private float current;
	}
}
