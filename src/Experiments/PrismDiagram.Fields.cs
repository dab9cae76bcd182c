/*
 * Drawing state for this partial class, shared by every part of it. It holds float ratios and
 * angles, a flag, four rectangles, a long run of points, SvgElement references for lines, labels
 * and symbols, and two ArcDialScale instances. The names are capitalised like properties, but each
 * one is a plain private field.
 */
using System.Drawing;
using Controls;

namespace Experiments
{
    internal partial class PrismDiagram
    {
        /// <summary>
        /// Every float here starts at 0, since none has an initialiser.
        /// </summary>
        private float ScalePercent;
        private float RayGapRatio;
        private float ShortRatio;
        private float MidRatio;
        private float InnerRatioA;
        private float InnerRatioB;
        private float OuterRatio;
        private float TipRatio;
        private float RayLength;
        private float CriticalAngle;
        private float ComplementAngle;
        private float RefractionAngle;
        private float InternalAngle;
        private float SecondaryAngle;
        private float ExitAngle;
        private float TempIntersection;
        /// <summary>
        /// Starts false, the default for a bool field.
        /// </summary>
        private bool TotalInternalReflection;

        /// <summary>
        /// Each RectangleF and PointF is a struct, so it starts as an all-zero value rather than
        /// null.
        /// </summary>
        private RectangleF SourceBounds;
        private RectangleF TargetBounds;
        private RectangleF ExtraBounds;
        private RectangleF PrismBounds;

        private PointF TopPoint;
        private PointF BottomRightPoint;
        private PointF BottomLeftPoint;
        private PointF ApexPoint;
        private PointF RayStartPoint;
        private PointF ExitPoint;
        private PointF NormalPoint;
        private PointF ArcStartPoint;
        private PointF ArcEndPoint;
        private PointF ArcPoint;
        private PointF NearLabelPosA;
        private PointF NearLabelPosB;
        private PointF NearLabelPosC;
        private PointF NearLabelPosD;
        private PointF IncidentPoint;
        private PointF ExitRayEnd;
        private PointF PivotPoint;
        private PointF ArrowTipA;
        private PointF ArrowTipB;
        private PointF ArrowTipC;

        /// <summary>
        /// Every SvgElement field starts as null until another part of the class assigns it.
        /// </summary>
        private SvgElement IncidentRayLine;
        private SvgElement ExitRayLine;
        private SvgElement NormalLine;
        private SvgElement ReflectedLine;
        private SvgElement AngleArc;
        private SvgElement ReferenceLineA;
        private SvgElement ReferenceLineB;
        private SvgElement NormalDeviationLine;
        private SvgElement TopRightLabel;
        private SvgElement AngleLabel;
        private SvgElement LabelA;
        private SvgElement LabelB;
        private SvgElement LabelC;
        private SvgElement LabelD;
        private SvgElement LabelE;
        private SvgElement ValueLabelA;
        private SvgElement ValueLabelB;
        private SvgElement ValueLabelC;
        private SvgElement ValueLabelD;
        private SvgElement DeviationSymbol;
        private SvgElement RayInsideLabel;

        /// <summary>
        /// Both ArcDialScale fields start as null for the same reason.
        /// </summary>
        private ArcDialScale IncidenceHandle;
        private ArcDialScale EmergenceHandle;
    }
}
