/*
 * Drawing state for this partial class, visible to every part of it. It holds three ratios, two
 * rectangles, a size and many points for layout. It also holds SvgElement references for labels
 * and items, two angles, and two ArcDialScale instances.
 */
using System.Drawing;
using Controls;

namespace Experiments {

internal partial class MirrorReflectionExperiment {
private float innerRatio;
private float middleRatio;
private float outerRatio;
private RectangleF sourceBounds;
private RectangleF apertureBounds;
private SizeF upperSize;
private PointF center;
private PointF leftPoint;
private PointF rightPoint;
private PointF bottomPoint;
private PointF anchor;
private PointF incidentEnd;
private PointF reflectedEnd;
private PointF normalEnd;
private PointF arcPointA;
private PointF arcPointB;
private PointF arcPointC;
private PointF arcPointD;
private PointF arcMarkA;
private PointF arcMarkB;
private PointF arcMarkC;
/// <summary>
/// These reference fields have no initialiser, so each is null until another part of the class
/// assigns it.
/// </summary>
private SvgElement ray1Label;
private SvgElement ray2Label;
private SvgElement incidentLabel;
private SvgElement reflectedLabel;
private SvgElement leftArcLabel;
private SvgElement rightArcLabel;
private SvgElement leftEdgeLabel;
private SvgElement rightEdgeLabel;
private SvgElement centerLabelA;
private SvgElement centerLabelB;
private SvgElement centerLabelC;
private SvgElement centerLabelD;
private SvgElement clipItem;
private SvgElement titleLabel;
private SvgElement upperItem;
private SvgElement lowerItem;
/// <summary>
/// As floats without initialisers, both angles start at 0.
/// </summary>
private float angleDegrees;
private float complementAngle;
private ArcDialScale leftGraphic;
private ArcDialScale rightGraphic;
}

}
