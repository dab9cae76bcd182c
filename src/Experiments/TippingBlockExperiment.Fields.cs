/*
 * Geometry for this partial class: two rectangles, four points, a tilt angle and a
 * pixels-per-metre factor.
 */
using System.Drawing;

namespace Experiments
{
    partial class TippingBlockExperiment
    {
        private RectangleF barBounds;

        private RectangleF supportBounds;

        private PointF barTopLeft;

        private PointF firstHangerPoint;

        private PointF secondHangerPoint;

        private float tiltAngle;

        private PointF pivotPoint;

        private float pixelsPerMetre;
    }
}
