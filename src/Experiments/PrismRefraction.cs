/*
 * Draws a light ray through a 60-degree prism on a paper element, with pins on the incident and
 * emergent rays and a small view panel with a sight line. BuildLayout runs once: it creates the
 * triangle, empty line and label elements and two dials, and stores the prism's corners and entry
 * point. UpdateView calls ComputeRays, which derives the angles and every ray and pin point from
 * the surface angle, bottom angle and refractive index, then places the shapes. Past the critical
 * angle, the ray reflects to the base. CloneTable and GetExtraValues turn a surface-angle sweep
 * into emergence and deviation data and a refractive index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;

namespace Experiments
{
    /// <summary>
    /// 光的折射
    /// </summary>
    class PrismRefraction : ExperimentBase
    {
        /// <summary>
        /// Screen units per 100 physical units; BuildLayout sets it so the side-length variable
        /// spans the prism's width. For example, a 200-unit-wide prism with side length 15 gives
        /// about 1333.3.
        /// </summary>
        private float screenScale;
        /// <summary>
        /// Fractions of the prism width. normalRatio sets each normal's half-length; the pin ratios
        /// put two pins on each ray at 0.2 and 0.4 widths from the face; incidentRatio and
        /// emergentRatio give drawn ray lengths of 0.6 widths.
        /// </summary>
        private float normalRatio;
        private float pin1Ratio;
        private float pin2Ratio;
        private float pin3Ratio;
        private float pin4Ratio;
        private float incidentRatio;
        private float emergentRatio;

        private RectangleF prismBounds;
        private RectangleF viewBounds;
        private RectangleF paperBounds;
        private RectangleF markerBounds;
        private float normalLength;

        /// <summary>
        /// Prism corners and the midpoint of the left face where the ray enters, fixed in
        /// BuildLayout.
        /// </summary>
        private PointF apex;
        private PointF bottomRight;
        private PointF bottomLeft;
        private PointF entryPoint;
        /// <summary>
        /// Ray, pin and normal points recomputed by ComputeRays on every UpdateView.
        /// </summary>
        private PointF incidentStart;
        private PointF pin1;
        private PointF pin2;
        private PointF pin3;
        private PointF pin4;
        private PointF innerHit;
        private PointF exitPoint;
        private PointF exitNormalStart;
        private PointF exitNormalEnd;
        private PointF emergentEnd;
        private PointF deviationPoint;
        private PointF incidentExtensionEnd;
        /// <summary>
        /// Points in the view panel: two marker positions, the eye at the panel's bottom centre,
        /// and the sight line's end.
        /// </summary>
        private PointF viewPin1;
        private PointF viewPin2;
        private PointF viewEye;
        private PointF viewLineEnd;

        private SvgElement incidentRay;
        private SvgElement innerRay;
        private SvgElement reflectedRay;
        private SvgElement emergentRay;
        private SvgElement exitNormal;
        private SvgElement incidentExtension;
        private SvgElement emergentExtension;
        private SvgElement incidentLabel;
        private SvgElement exitLabel;
        private SvgElement pin1Label;
        private SvgElement pin2Label;
        private SvgElement pin3Label;
        private SvgElement pin4Label;
        private SvgElement deviationLabel;
        private SvgElement pin1Marker;
        private SvgElement pin2Marker;
        private SvgElement pin3Marker;
        private SvgElement pin4Marker;
        private SvgElement viewLine;
        private SvgElement viewPin1Marker;
        private SvgElement viewPin2Marker;

        /// <summary>
        /// Angles in degrees. innerAngle is the ray's angle to the normal at the second face.
        /// complementAngle works out to refractionAngle, since 60 − (60 − r) = r.
        /// </summary>
        private float incidenceAngle;
        private float refractionAngle;
        private float innerAngle;
        private float complementAngle;
        private float emergenceAngle;
        /// <summary>
        /// asin(1/n), set in BuildLayout from the index at that time; 41.8 degrees for n = 1.5.
        /// </summary>
        private float criticalAngle;
        private bool isTotalReflection;
        private float crossingAngle;

        private ArcDialScale deviationDial;
        private ArcDialScale exitDial;

        /// <summary>新建实验室
        /// </summary>
        /// <param name="名称">名称</param>
        public PrismRefraction(string 名称) : base(名称)
        {
            // 初始化变量
            screenScale = 1f;
            normalRatio = 0.2f;
            pin1Ratio = 0.2f;
            pin2Ratio = 0.4f;
            pin3Ratio = 0.2f;
            pin4Ratio = 0.4f;
            incidentRatio = 0.6f;
            emergentRatio = 0.6f;
            IsHighlighted = true;
        }

        /// <summary>
        /// Builds the static drawing: the triangle and scale, the fixed normal at the entry point,
        /// empty ray and label elements for UpdateView to place, the clipped view-panel elements
        /// and the two dials.
        /// </summary>
        public override void BuildLayout()
        {
            SvgElement paper = Document.GetElementById(StringTable.jrm());
            SvgElement prism = Document.GetElementById(StringTable.jqq());
            SvgElement view = Document.GetElementById(StringTable.jrn());
            SvgElement marker = Document.GetElementById(StringTable.jro());

            paperBounds = paper.GetBounds2();
            viewBounds = view.GetBounds2();
            markerBounds = marker.GetBounds2();
            float side = paperBounds.Width / 2;
            // The side is half the paper width, and the point passed is the paper's centre shifted
            // up and left by half a side.
            prism.AddChildFromXml(BuildTrianglePoints(side, new PointF(paperBounds.X + paperBounds.Width / 2f - side / 2, paperBounds.Y + paperBounds.Height / 2f - side / 2)), -1);
            prism.SetAttribute(StringTable.GetString146(), 0.5f, true);
            // Bounds are read back after the triangle is added; all later geometry is measured
            // from them.
            prismBounds = prism.GetBounds2();
            float sideLength = Graph.GetValue(StringTable.GetString53());
            screenScale = 100 * prismBounds.Width / sideLength;
            SvgElement root = Document.GetRootElement();
            float cos60 = (float)Math.Cos(Math.PI / 3);
            float sin60 = (float)Math.Sin(Math.PI / 3);
            float halfWidth = prismBounds.Width / 2;
            normalLength = normalRatio * prismBounds.Width;
            // With y growing downward, the apex sits at the top and the base corners at the
            // bottom. entryPoint is reached by stepping half a side from bottomLeft at 60 degrees.
            apex = new PointF(prismBounds.X + side * cos60, prismBounds.Y);
            bottomRight = new PointF(prismBounds.Right, prismBounds.Bottom);
            bottomLeft = new PointF(prismBounds.X, prismBounds.Bottom);
            entryPoint = new PointF(prismBounds.X + cos60 * halfWidth, prismBounds.Bottom - sin60 * halfWidth);
            // The normal is perpendicular to the left face: the face direction (cos60, −sin60) and
            // the offset (sin60, cos60) have a zero dot product. It extends normalLength each way.
            PointF normalStart = new PointF(entryPoint.X - normalLength * sin60, entryPoint.Y - normalLength * cos60);
            PointF normalEnd = new PointF(entryPoint.X + normalLength * sin60, entryPoint.Y + normalLength * cos60);

            AddBackgroundRectangle(paper, prismBounds);
            SetLineEndpoints(AddOptionalBold(paper, false, StringTable.ixz()), normalStart, normalEnd);

            // Ray elements start without endpoints and are placed in UpdateView; only the two
            // extensions pass true to AddOptionalBold.
            incidentRay = AddOptionalBold(paper, false, StringTable.jrq());
            innerRay = AddOptionalBold(paper, false, StringTable.jrq());
            reflectedRay = AddOptionalBold(paper, false, StringTable.jrq());
            emergentRay = AddOptionalBold(paper, false, StringTable.jrq());
            exitNormal = AddOptionalBold(paper, false, StringTable.ixz());
            emergentExtension = AddOptionalBold(paper, true, StringTable.jrq());
            incidentExtension = AddOptionalBold(paper, true, StringTable.jrq());
            // The corner and entry labels stay where they are placed here; the labels after them
            // start at entryPoint and are moved in UpdateView.
            AddBoldLabel(paper, StringTable.GetString369(), apex, ContentAlignment.BottomCenter);
            AddBoldLabel(paper, StringTable.iif(), bottomRight, ContentAlignment.MiddleLeft);
            AddBoldLabel(paper, StringTable.ipd(), bottomLeft, ContentAlignment.MiddleRight);
            AddBoldLabel(paper, StringTable.jlp(), entryPoint, ContentAlignment.TopCenter);
            incidentLabel = AddBoldLabel(paper, StringTable.jlj(), entryPoint, ContentAlignment.TopRight);
            exitLabel = AddBoldLabel(paper, StringTable.GetString281(), entryPoint, ContentAlignment.TopRight);
            pin1Label = AddBoldLabel(paper, StringTable.jrr(), entryPoint, ContentAlignment.TopRight);
            pin2Label = AddBoldLabel(paper, StringTable.jrs(), entryPoint, ContentAlignment.TopRight);
            pin3Label = AddBoldLabel(paper, StringTable.jrt(), entryPoint, ContentAlignment.TopRight);
            pin4Label = AddBoldLabel(paper, StringTable.jru(), entryPoint, ContentAlignment.TopRight);
            deviationLabel = AddBoldLabel(paper, StringTable.GetString120(), entryPoint, ContentAlignment.TopRight);
            pin1Marker = AddPositionedText(paper, StringTable.jrv(), entryPoint, 6f);
            pin2Marker = AddPositionedText(paper, StringTable.jrw(), entryPoint, 6f);
            pin3Marker = AddPositionedText(paper, StringTable.jrx(), entryPoint, 6f);
            pin4Marker = AddPositionedText(paper, StringTable.jry(), entryPoint, 6f);
            viewLine = AddOptionalBold(root, false, StringTable.jrq());
            viewPin2Marker = AddTextLabel(root, StringTable.jrw());
            viewPin1Marker = AddTextLabel(root, StringTable.jrv());
            // One rectangle clip, shared by the sight line and both view markers, confines them to
            // the view panel's bounds.
            GraphicsPath clip = new GraphicsPath();
            clip.AddRectangle(viewBounds);
            viewLine.ClipPath = clip;
            viewPin1Marker.ClipPath = clip;
            viewPin2Marker.ClipPath = clip;

            viewEye = new PointF(viewBounds.X + viewBounds.Width / 2, viewBounds.Bottom);
            float refractiveIndex = Graph.GetValue(StringTable.jkl());
            criticalAngle = ToDegrees((float)Math.Asin(1f / refractiveIndex));

            // Both dials come from the same instrument definition, start hidden, differ only in
            // label scale, and are shown by OnChangedFlagSet.
            deviationDial = (ArcDialScale)ApparatusDefinition.CreateInstrument(StringTable.jdf());
            exitDial = (ArcDialScale)ApparatusDefinition.CreateInstrument(StringTable.jdf());
            deviationDial.Canvas.GetRootElement().SetVisibility(false);
            exitDial.Canvas.GetRootElement().SetVisibility(false);
            deviationDial.SetLabelsScale(0.6f);
            exitDial.SetLabelsScale(0.2f);
            Annotations.Add(exitDial.Canvas.GetRootElement());
            Annotations.Add(deviationDial.Canvas.GetRootElement());
        }

        /// <summary>物理单位转换为屏幕单位
        /// </summary>
        /// <param name="单位">物理单位</param>
        private float ToScreenUnits(float 单位)
        {
            // Reverses the scale from BuildLayout: with side length 15 spanning a 200-unit-wide
            // prism, ToScreenUnits(15) returns 200.
            return 单位 * screenScale / 100;
        }

        public override void UpdateView()
        {
            Document.GetRootElement().ResetComputedStyles();
            // Must run before any placement below, since every point used comes from it.
            ComputeRays();

            SvgElement paper = Document.GetElementById(StringTable.jrm());
            SvgElement marker = Document.GetElementById(StringTable.jro());

            // 放置器件
            SetLineEndpoints(incidentRay, incidentStart, entryPoint);
            SetLineEndpoints(innerRay, entryPoint, innerHit);
            SetLineEndpoints(emergentRay, exitPoint, emergentEnd);
            SetLineEndpoints(exitNormal, exitNormalStart, exitNormalEnd);
            SetLineEndpoints(incidentExtension, entryPoint, incidentExtensionEnd);
            SetLineEndpoints(emergentExtension, exitPoint, deviationPoint);
            // The reflected segment exists only under total reflection, running from the
            // right-face hit to the exit on the base. Otherwise it is hidden and exitPoint equals
            // innerHit.
            if (isTotalReflection)
            {
                reflectedRay.SetVisibility(true);
                SetLineEndpoints(reflectedRay, innerHit, exitPoint);
            }
            else
            {
                reflectedRay.SetVisibility(false);
            }
            SetLineEndpoints(viewLine, viewEye, viewLineEnd);
            pin1Marker.AlignTo(pin1, ContentAlignment.MiddleCenter, true);
            pin2Marker.AlignTo(pin2, ContentAlignment.MiddleCenter, true);
            pin3Marker.AlignTo(pin3, ContentAlignment.MiddleCenter, true);
            pin4Marker.AlignTo(pin4, ContentAlignment.MiddleCenter, true);
            // Transforms are cleared before the half-size scale; without this each update would
            // halve the markers again.
            viewPin1Marker.Attributes.Transform = null;
            viewPin2Marker.Attributes.Transform = null;
            viewPin1Marker.ScaleBy(0.5f, 0.5f, false);
            viewPin2Marker.ScaleBy(0.5f, 0.5f, false);
            viewPin1Marker.AlignTo(viewPin1, ContentAlignment.BottomCenter, true);
            viewPin2Marker.AlignTo(viewPin2, ContentAlignment.BottomCenter, true);
            // Labels sit 6 units above each pin: left of the incident pins and right of the
            // emergent ones.
            pin1Label.AlignTo(new PointF(pin1.X - 6, pin1.Y - 6), ContentAlignment.BottomRight, true);
            pin2Label.AlignTo(new PointF(pin2.X - 6, pin2.Y - 6), ContentAlignment.BottomRight, true);
            pin3Label.AlignTo(new PointF(pin3.X + 6, pin3.Y - 6), ContentAlignment.BottomLeft, true);
            pin4Label.AlignTo(new PointF(pin4.X + 6, pin4.Y - 6), ContentAlignment.BottomLeft, true);
            incidentLabel.AlignTo(incidentStart, ContentAlignment.MiddleRight, true);
            exitLabel.AlignTo(exitPoint, ContentAlignment.TopRight, true);
            deviationLabel.AlignTo(deviationPoint, ContentAlignment.BottomCenter, true);

            float surfaceAngle = Graph.GetValueByName(StringTable.jjm());
            Graph.GetValueByName(StringTable.jro());
            marker.Attributes.Transform = null;
            marker.AlignTo(emergentEnd, ContentAlignment.MiddleCenter, true);
            // Turns the marker to lie along the pin3–pin4 line. Adding 180 to a negative angle
            // keeps the rotation within 0–180, so −30 becomes 150.
            float slopeAngle = GetSlopeAngle(new PointF[] { pin3, pin4 });
            if (slopeAngle < 0) {
                slopeAngle += 180;
            }
            marker.Rotate(slopeAngle, emergentEnd, true);

            // The deviation dial's angle is 120 + surfaceAngle, which is 155 at the default 35.
            // The exit dial uses 180 under total reflection and 150 otherwise.
            deviationDial.RotateDial(deviationPoint, 0.3f, -60 + surfaceAngle + 180);
            exitDial.RotateDial(exitPoint, 0.3f, isTotalReflection ? 180 : 150);
        }

        /// <summary>
        /// Derives every angle and point from the current surface angle, bottom angle and
        /// refractive index.
        /// </summary>
        private void ComputeRays()
        {
            float surfaceAngle = Graph.GetValueByName(StringTable.jjm());
            float bottomAngle = Graph.GetValueByName(StringTable.jro());
            float refractiveIndex = Graph.GetValue(StringTable.jkl());

            // The incident ray meets the left face at surfaceAngle, so it runs 60 − surfaceAngle
            // off the horizontal. incidentStart and the pins lie behind entryPoint along it, to
            // the lower left while surfaceAngle is below 60.
            float incidentCos = (float)Math.Cos(ToRadians(60 - surfaceAngle));
            float incidentSin = (float)Math.Sin(ToRadians(60 - surfaceAngle));
            float width = prismBounds.Width;
            incidentStart = new PointF(entryPoint.X - incidentRatio * width * incidentCos, entryPoint.Y + incidentRatio * width * incidentSin);
            pin1 = new PointF(entryPoint.X - pin1Ratio * width * incidentCos, entryPoint.Y + pin1Ratio * width * incidentSin);
            pin2 = new PointF(entryPoint.X - pin2Ratio * width * incidentCos, entryPoint.Y + pin2Ratio * width * incidentSin);

            // Incidence is measured from the normal. With n = 1.5 and surfaceAngle 35: incidence
            // 55, refraction asin(sin55/1.5) ≈ 33.1, and innerAngle ≈ 26.9, which is below the
            // 41.8 critical angle.
            incidenceAngle = 90 - surfaceAngle;
            float incidenceSin = (float)Math.Sin(ToRadians(incidenceAngle));
            refractionAngle = ToDegrees((float)Math.Asin(incidenceSin / refractiveIndex));
            innerAngle = 60 - refractionAngle;
            complementAngle = 60 - innerAngle;
            // Total reflection needs refraction below about 18.2; with n = 1.5 that happens once
            // surfaceAngle passes about 62.1.
            isTotalReflection = innerAngle > criticalAngle;
            if (!isTotalReflection)
            {
                // Min(1, …) caps the Math.Asin argument at 1, beyond which it would return NaN.
                // With the defaults, emergence = asin(1.5 · sin26.9) ≈ 42.7.
                emergenceAngle = ToDegrees((float)Math.Asin(Math.Min(1, Math.Sin(ToRadians(innerAngle)) * refractiveIndex)));
            }
            else
            {
                // Uses complementAngle, which equals refraction. At surfaceAngle 70: incidence 20,
                // refraction ≈ 13.2, innerAngle ≈ 46.8, and emergence comes back to 20 since 1.5 ·
                // sin13.2 ≈ sin20.
                emergenceAngle = ToDegrees((float)Math.Asin(Math.Min(1, Math.Sin(ToRadians(complementAngle)) * refractiveIndex)));
            }

            // The emergent direction comes from the bottomAngle variable: 60 − bottomAngle off the
            // horizontal from the right face, or bottomAngle itself from the base.
            float bottomCos = (float)Math.Cos(ToRadians(bottomAngle));
            float bottomSin = (float)Math.Sin(ToRadians(bottomAngle));
            float exitCos = (float)Math.Cos(ToRadians(60 - bottomAngle));
            float exitSin = (float)Math.Sin(ToRadians(60 - bottomAngle));

            // 通过正弦定理确定线段长度
            float innerLength = (float)(width / 2 * Math.Sin(ToRadians(60)) / Math.Sin(ToRadians(30 + refractionAngle)));
            // The inner ray runs 30 − refraction off the horizontal: about −3.1 with the defaults,
            // slightly upward on screen.
            float innerDirection = 30 - refractionAngle;
            innerHit = new PointF(entryPoint.X + innerLength * (float)Math.Cos(ToRadians(innerDirection)), entryPoint.Y + innerLength * (float)Math.Sin(ToRadians(innerDirection)));

            if (!isTotalReflection)
            {
                exitPoint = innerHit;

                // 法线
                exitNormalStart = new PointF(exitPoint.X + normalLength * (float)Math.Cos(ToRadians(30)), exitPoint.Y - normalLength * (float)Math.Sin(ToRadians(30)));
                exitNormalEnd = new PointF(exitPoint.X - normalLength * (float)Math.Cos(ToRadians(30)), exitPoint.Y + normalLength * (float)Math.Sin(ToRadians(30)));

                // The emergent pins and ray end lie beyond exitPoint at 0.2, 0.4 and 0.6 widths.
                pin3 = new PointF(exitPoint.X + pin3Ratio * width * exitCos, exitPoint.Y + pin3Ratio * width * exitSin);
                pin4 = new PointF(exitPoint.X + pin4Ratio * width * exitCos, exitPoint.Y + pin4Ratio * width * exitSin);
                emergentEnd = new PointF(exitPoint.X + emergentRatio * width * exitCos, exitPoint.Y + emergentRatio * width * exitSin);
            }
            else
            {
                // The reflected ray is carried down by the drop to the base, so exitPoint lands on
                // the bottom edge, shifted left by drop·tan(90 − (30 + innerAngle)). At innerAngle
                // 46.8 the shift is about 0.23·drop.
                float reflectedDirection = 30 + innerAngle;
                float drop = bottomRight.Y - innerHit.Y;
                exitPoint = new PointF(innerHit.X - drop * (float)Math.Tan(ToRadians(90 - reflectedDirection)), innerHit.Y + drop);

                // 法线
                exitNormalStart = new PointF(exitPoint.X, exitPoint.Y - normalLength);
                exitNormalEnd = new PointF(exitPoint.X, exitPoint.Y + normalLength);

                // The pins leave the base toward the lower left at bottomAngle below the
                // horizontal.
                pin3 = new PointF(exitPoint.X - pin3Ratio * width * bottomCos, exitPoint.Y + pin3Ratio * width * bottomSin);
                pin4 = new PointF(exitPoint.X - pin4Ratio * width * bottomCos, exitPoint.Y + pin4Ratio * width * bottomSin);
                emergentEnd = new PointF(exitPoint.X - emergentRatio * width * bottomCos, exitPoint.Y + emergentRatio * width * bottomSin);
            }

            // deviationPoint is where the lines through the two pin pairs cross. The incident
            // extension normally ends on the right-face line, but if that crossing falls outside
            // entryPoint.X to exitPoint.X it ends at the crossing instead.
            deviationPoint = IntersectLines(new PointF[] { pin1, pin2 }, new PointF[] { pin3, pin4 });
            incidentExtensionEnd = IntersectLines(new PointF[] { pin1, pin2 }, new PointF[] { apex, bottomRight });
            if (deviationPoint.X < entryPoint.X || deviationPoint.X > exitPoint.X)
            {
                incidentExtensionEnd = deviationPoint;
            }
            crossingAngle = GetAngleBetweenLines(new PointF[] { pin1, pin2 }, new PointF[] { apex, bottomRight }, true);
            // viewAngle is 90 − emergence − bottomAngle in radians. viewDepth is its size as a
            // fraction of π: 0 at 0 degrees, 0.5 at 90, and about 0.151 with the defaults (42.7
            // and 20 give about 27.3 degrees).
            double viewAngle = (90 - emergenceAngle - bottomAngle) * Math.PI / 180;
            float viewDepth = (float)(Math.Abs(viewAngle) / Math.PI);
            float viewLength = normalLength;
            float viewTan = (float)Math.Tan(viewAngle);
            // The points rise above the eye and shift sideways by tan(viewAngle) per unit of
            // height. viewPin2 sits at viewDepth·normalLength, viewPin1 at a fifth of that, and
            // the line end at half of normalLength.
            viewPin2 = new PointF(viewEye.X - viewDepth * viewLength * viewTan, viewEye.Y - viewDepth * viewLength);
            viewPin1 = new PointF(viewEye.X - 0.2f * viewDepth * viewLength * viewTan, viewEye.Y - 0.2f * viewDepth * viewLength);
            viewLineEnd = new PointF(viewEye.X - 0.5f * viewLength * viewTan, viewEye.Y - 0.5f * viewLength);
        }

        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
            List<Experiment.LineShape> shapes = new List<Experiment.LineShape>();
            // A quadratic fit pairing the jcu column with the iwq column, which CloneTable fills
            // with emergence and deviation; GetExtraValues reads its vertex.
            shapes.Add(Experiment.LineShape.QUADRATIC);
            axes.Add(new KeyValuePair<string, string>(StringTable.jcu(), StringTable.iwq()));
            return new Chart2(axes, shapes);
        }

        public override SweepTable CloneTable()
        {
            // Works on a clone; after FillFirstVariable each row's surface angle is read from the
            // jjm column.
            SweepTable table = Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            float refractiveIndex = Graph.GetValue(StringTable.jkl());
            Graph.GetValue(StringTable.GetString53());
            for (int i = 0; i < steps; i++)
            {
                float surfaceAngle = table.GetResults()[StringTable.jjm()][i];
                // Uses the same Snell relations as ComputeRays but has no total-reflection branch;
                // deviation is incidence + emergence − 60. At surfaceAngle 15 this gives
                // refraction ≈ 40.1, emergence ≈ 30.7 and deviation ≈ 45.7. Over 15–50 at n = 1.5,
                // innerAngle peaks near 34.6, below the critical angle.
                float incidence = 90 - surfaceAngle;
                float refraction = (float)(Math.Asin((float)Math.Sin(incidence * Math.PI / 180) / refractiveIndex) * 180 / Math.PI);
                float emergence = (float)(Math.Asin((float)Math.Sin((60 - refraction) * Math.PI / 180) * refractiveIndex) * 180 / Math.PI);
                float deviation = incidence + emergence - 60;
                table.GetResults()[StringTable.jcu()][i] = AcousticMath.RoundSignificant(emergence);
                table.GetResults()[StringTable.iwq()][i] = AcousticMath.RoundSignificant(deviation);
            }

            return table;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.jjm(), StringTable.jto(), StringTable.jky(), 0, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.jcu(), StringTable.jsb(), StringTable.jky(), 0, Experiment.ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.iwq(), StringTable.jsa(), StringTable.jky(), 0, Experiment.ConstantGroup.None, false));
            // Surface angles from 15 to 50 in steps of 5.
            table.SetMinValue(15);
            table.SetMaxValue(50);
            table.SetStepValue(5);
            return table;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // surfaceAngle starts at 35 within 5–80, and bottomAngle at 20 within 2–80, both in
            // steps of 0.1 and both listed in VariableNames. Side length 15 and refractive index
            // 1.5 are added without entries.
            ReadingItem surfaceAngle = new ReadingItem(StringTable.jjm(), StringTable.jto(), StringTable.jky(), 35, Experiment.ConstantGroup.None, false);
            surfaceAngle.Max = 80;
            surfaceAngle.Min = 5;
            surfaceAngle.Step = 0.1f;
            session.AddVariable(surfaceAngle);
            session.VariableNames.Add(surfaceAngle.Key);
            ReadingItem bottomAngle = new ReadingItem(StringTable.jro(), StringTable.jsc(), StringTable.jky(), 20, Experiment.ConstantGroup.None, false);
            bottomAngle.Max = 80;
            bottomAngle.Min = 2;
            bottomAngle.Step = 0.1f;
            session.AddVariable(bottomAngle);
            session.VariableNames.Add(bottomAngle.Key);
            ReadingItem sideLength = new ReadingItem(StringTable.GetString53(), StringTable.jsd(), StringTable.jkp(), 15, Experiment.ConstantGroup.None, true);
            ReadingItem refractiveIndex = new ReadingItem(StringTable.jkl(), StringTable.jse(), StringTable.GetString0(), 1.5f, Experiment.ConstantGroup.RefractiveIndex, false);
            session.AddVariable(sideLength);
            session.AddVariable(refractiveIndex);
            return session;
        }

        public override void OnChangedFlagSet()
        {
            // While IsChanged is set, both dials are shown and the prism element is hidden;
            // clearing it reverses both.
            deviationDial.Canvas.GetRootElement().SetVisibility(IsChanged);
            exitDial.Canvas.GetRootElement().SetVisibility(IsChanged);
            Document.GetElementById(StringTable.jqq()).SetVisibility(!IsChanged);
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> results = new Dictionary<int, float>();

            var table = CloneTable();
            // The quadratic's vertex value is taken as the minimum deviation D, and the index is n
            // = sin((60 + D)/2) / sin30. For n = 1.5 the true minimum is about 37.2, since sin48.6
            // ≈ 0.75 = 1.5 × 0.5.
            float minDeviation = Series.Items[0].BuildQuadraticFunction(table).ValueAtVertex();

            double refractiveIndex = Math.Sin((60 + minDeviation) / 2 * Math.PI / 180) / Math.Sin(Math.PI / 6);
            results[0] = AcousticMath.RoundSignificant(refractiveIndex);

            return results;
        }
    }
}
