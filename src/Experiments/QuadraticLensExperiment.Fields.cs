/*
 * Layout state for this partial class: two rectangles, four points, a gap width and two float
 * factors.
 */
using System.Drawing;

namespace Experiments {

internal partial class QuadraticLensExperiment {
private RectangleF leftBounds;
private RectangleF rightBounds;
private float gapWidth;
private PointF arrowPoint;
private PointF leftLocation;
private PointF rightLocation;
private PointF labelPoint;
private float intensity;
private float magnification;
}

}
