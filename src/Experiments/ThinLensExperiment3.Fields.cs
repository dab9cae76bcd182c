/*
 * Layout state for this partial class: two rectangles, four points, a gap width and two float
 * factors.
 */
using System.Drawing;

namespace Experiments {

internal partial class ThinLensExperiment3 {
private RectangleF objectBounds;
private RectangleF lensBounds;
private float gapWidth;
private PointF sourceLocation;
private PointF leftLocation;
private PointF rightLocation;
private PointF labelPoint;
private float intensity;
private float scaleFactor;
}

}
