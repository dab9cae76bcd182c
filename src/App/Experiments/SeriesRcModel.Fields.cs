/*
 * Fields of the RC model: layout rectangles for the meter, two dials, panel, wire, slider and
 * battery; the SVG elements and label drawn on them; the compact meter and two log-label dials;
 * three points; the wire width; and a float reading.
 */
using System.Drawing;
using App.Controls;
using Controls;

namespace App.Experiments
{
    internal partial class SeriesRcModel
    {
        private RectangleF meterBounds;
        private RectangleF firstDialBounds;
        private RectangleF secondDialBounds;
        private RectangleF panelBounds;
        private RectangleF wireBounds;
        private RectangleF sliderBounds;
        private RectangleF batteryBounds;
        private SvgElement lockOverlay;
        private SvgElement contactLine;
        private SvgElement slider;
        private SvgElement gridElement;
        private Text2 valueLabel;
        private MeterScaleCompact meter;
        private LogLabelAxis firstDial;
        private LogLabelAxis secondDial;
        private PointF batteryCenter;
        private PointF terminalCenter;
        private PointF sliderPosition;
        private float wireWidth;
        private float reading;
    }
}
