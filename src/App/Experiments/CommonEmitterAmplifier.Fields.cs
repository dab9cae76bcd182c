/*
 * Holds CommonEmitterAmplifier's drawing state: the lockOverlay element, bounds of two ammeters,
 * the fixed resistor and resistance box, the source centre, the emfLabel text, two meter scales,
 * two axes and two current values.
 */
using System.Drawing;
using App.Controls;
using Controls;

namespace App.Experiments
{
	internal partial class CommonEmitterAmplifier
	{
		private SvgElement lockOverlay;
		private RectangleF mainAmmeterBounds;
		private RectangleF branchAmmeterBounds;
		private RectangleF fixedResistorBounds;
		private RectangleF resistanceBoxBounds;
		private PointF sourceCenter;
		private Text2 emfLabel;
		private MeterScaleStandard mainAmmeter;
		private MeterScaleStandard branchAmmeter;
		private LogLabelAxis fixedResistorDisplay;
		private LogTickAxis resistanceBox;
		private float mainCurrent;
		private float branchCurrent;
	}
}
