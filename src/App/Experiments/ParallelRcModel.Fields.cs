/*
 * Holds ParallelRcModel's drawing state: bounds of the meter, dial, panel, wire, slider and
 * battery; four drawing elements and a Text2 label; a meter scale and a log label axis; the
 * battery, terminal and slider points; and the wire width and reading.
 */
using System.Drawing;
using App.Controls;
using Controls;

namespace App.Experiments
{
    internal partial class ParallelRcModel
    {
        private RectangleF meterBounds;
        private RectangleF dialBounds;
        private RectangleF panelBounds;
        private RectangleF wireBounds;
        private RectangleF sliderBounds;
        private RectangleF batteryBounds;
        private SvgElement lockOverlay;
        private SvgElement contactLine;
        private SvgElement slider;
        private SvgElement gridElement;
        private Text2 valueLabel;
        private MeterScaleStandard meter;
        private LogLabelAxis dial;
        private PointF batteryCenter;
        private PointF terminalCenter;
        private PointF sliderPosition;
        private float wireWidth;
        private float reading;
    }
}
