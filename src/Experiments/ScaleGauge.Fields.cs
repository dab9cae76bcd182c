/*
 * State for this partial class: five flags, five rectangles, a plot height, one SvgElement and
 * three tick points.
 */
using System.Drawing;
using Controls;

namespace Experiments
{
    partial class ScaleGauge
    {
        /// <summary>
        /// Each bool here starts false, since none has an initialiser.
        /// </summary>
        private bool enableScale;

        private bool enableLabels;

        private bool startedPhase;

        private bool endedPhase;

        private bool wasOdd;

        private RectangleF yAxisBounds;

        private RectangleF chartBounds;

        private RectangleF leftBounds;

        private RectangleF rightBounds;

        private RectangleF labelRect;

        private float plotHeight;

        private SvgElement labelBox;

        private PointF tickPointA;

        private PointF tickPointB;

        private PointF tickPointC;
    }
}
