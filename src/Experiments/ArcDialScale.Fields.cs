/*
 * Geometry for this partial class: one point and one rectangle.
 */
using System.Drawing;

namespace Experiments
{
    partial class ArcDialScale
    {
        private PointF origin;

        private RectangleF plotRect;
    }
}
