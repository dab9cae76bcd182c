/*
 * Fields of the divider stage: rectangles and a centre point for its instruments and source, the
 * overlay and label elements, the meter and axis objects, and two float values.
 */
using System.Drawing;
using App.Controls;
using Controls;

namespace App.Experiments
{
	internal partial class ResistorDividerStage
	{
		private SvgElement lockOverlay;
		private RectangleF ammeterBounds;
		private RectangleF voltmeterBounds;
		private RectangleF resistanceBoxBounds;
		private RectangleF sourceBounds;
		private PointF sourceCenter;
		private Text2 emfLabel;
		private MeterScaleStandard ammeter;
		private MeterScaleCompact voltmeter;
		private LogTickAxis resistanceBox;
		private float current;
		private float voltage;
	}
}
