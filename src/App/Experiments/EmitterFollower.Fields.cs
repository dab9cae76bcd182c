/*
 * Holds EmitterFollower's drawing state: the lockOverlay element, bounds of the voltmeter, fixed
 * resistor and two resistance boxes, the source centre, the emfLabel text, a voltmeter scale,
 * three axes and the voltage value.
 */
using System.Drawing;
using App.Controls;
using Controls;

namespace App.Experiments
{
	internal partial class EmitterFollower
	{
		private SvgElement lockOverlay;
		private RectangleF voltmeterBounds;
		private RectangleF fixedResistorBounds;
		private RectangleF firstResistanceBoxBounds;
		private RectangleF secondResistanceBoxBounds;
		private PointF sourceCenter;
		private Text2 emfLabel;
		private MeterScaleCompact voltmeter;
		private LogLabelAxis fixedResistorDisplay;
		private LogTickAxis firstResistanceBox;
		private LogTickAxis secondResistanceBox;
		private float voltage;
	}
}
