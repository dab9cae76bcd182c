/*
 * Draws a prism-and-ray diagram into an SVG document and fills a sweep table whose fitted line
 * feeds one extra value. BuildLayout must run first: it reads group bounds, adds the triangle and
 * creates every line, label and dial, and stores the fixed points (apex, corners, pivot) and the
 * critical angle. On each UpdateView, ComputeGeometry turns the current graph values into ray,
 * normal and label points, and UpdateView moves the stored elements onto them. CloneTable derives
 * reflection, deviation and angle-sum columns from each incidence row, and GetExtraValues fits
 * that table with the series from CreateSeries. OnChangedFlagSet switches between the prism group
 * and the two dials.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;
using Experiment;

namespace Experiments
{
    internal partial class PrismDiagram : ExperimentBase
    {
        /// <summary>
        /// The ratios are fractions of the prism width used by ComputeGeometry to place points
        /// along rays; with a width of 100, OuterRatio 0.6 puts the ray start 60 units from the
        /// apex and RayGapRatio 0.2 makes rays 20 units long.
        /// </summary>
        public PrismDiagram(string name) : base(name)
        {
            ScalePercent = 1f;
            RayGapRatio = 0.2f;
            ShortRatio = 0.2f;
            MidRatio = 0.4f;
            InnerRatioA = 0.2f;
            InnerRatioB = 0.4f;
            OuterRatio = 0.6f;
            TipRatio = 0.5f;
            IsHighlighted = true;
        }

        public override void BuildLayout()
        {
            SvgElement source = Document.GetElementById(StringTable.SourceGroupId());
            SvgElement prism = Document.GetElementById(StringTable.PrismGroupId());
            SvgElement target = Document.GetElementById(StringTable.TargetGroupId());
            SvgElement extra = Document.GetElementById(StringTable.PrismAngleKey());
            SourceBounds = source.GetBounds2();
            TargetBounds = target.GetBounds2();
            ExtraBounds = extra.GetBounds2();
            // The triangle is half as wide as the source group and centred horizontally in it. For
            // a 200-wide source the side is 100 and its left edge sits at X + 100 - 50 = X + 50,
            // while Y is offset by half of the remaining vertical space.
            float container4Side = SourceBounds.Width / 2f;
            prism.AddChildFromXml(BuildTrianglePoints(container4Side, new PointF(SourceBounds.X + SourceBounds.Width / 2f - container4Side / 2f, SourceBounds.Y + (SourceBounds.Height / 2f - container4Side / 2f) / 2f)), -1);
            prism.SetAttribute(StringTable.GetString146(), 0.5f, true);
            // PrismBounds is read only after the triangle is added and the attribute is set, so
            // every later point is measured from the drawn prism.
            PrismBounds = prism.GetBounds2();

            float diameterOfTrueSimulation = Graph.GetValue(StringTable.GetString53());
            // Ratio of drawn prism width to the width value from the graph, as a percentage; a
            // 150-unit-wide drawing with a value of 15 gives 1000.
            ScalePercent = (100f * PrismBounds.Width / diameterOfTrueSimulation);

            SvgElement root = Document.GetRootElement();

            // These are cos 60° = 0.5 and sin 60° ≈ 0.866.
            float cosTheta = (float)Math.Cos(Math.PI / 3f);
            float sinTheta = (float)Math.Sin(Math.PI / 3f);
            float R = PrismBounds.Width / 2f;
            RayLength = RayGapRatio * PrismBounds.Width;
            TopPoint = new PointF(PrismBounds.X + container4Side * cosTheta, PrismBounds.Y);
            BottomRightPoint = new PointF(PrismBounds.Right, PrismBounds.Bottom);
            BottomLeftPoint = new PointF(PrismBounds.X, PrismBounds.Bottom);

            // ApexPoint sits half a width across and about 0.866 of a half-width up from the
            // bottom edge; for a width of 100 (R = 50) that is X + 25, Bottom - 43.3.
            ApexPoint = new PointF(PrismBounds.X + cosTheta * R, PrismBounds.Bottom - R * sinTheta);
            // The outline segment is centred on the apex and runs RayLength each way along (sin
            // 60°, cos 60°); with RayLength 20 its ends lie about 17.3 across and 10 down on
            // either side.
            PointF edgeStart = new PointF(ApexPoint.X - RayLength * sinTheta, ApexPoint.Y - RayLength * cosTheta);
            PointF edgeEnd = new PointF(ApexPoint.X + RayLength * sinTheta, ApexPoint.Y + RayLength * cosTheta);

            AddBackgroundRectangle(source, PrismBounds);
            SetLineEndpoints(AddOptionalBold(source, false, StringTable.OutlineClass()), edgeStart, edgeEnd);

            // These elements are created once and only repositioned by UpdateView; the two created
            // with true are the reference lines.
            IncidentRayLine = AddOptionalBold(source, false, StringTable.RayClass());
            ExitRayLine = AddOptionalBold(source, false, StringTable.RayClass());
            NormalLine = AddOptionalBold(source, false, StringTable.RayClass());
            ReflectedLine = AddOptionalBold(source, false, StringTable.RayClass());
            AngleArc = AddOptionalBold(source, false, StringTable.OutlineClass());
            ReferenceLineA = AddOptionalBold(source, true, StringTable.RayClass());
            ReferenceLineB = AddOptionalBold(source, true, StringTable.RayClass());

            AddBoldLabel(source, StringTable.GetString369(), TopPoint, ContentAlignment.BottomCenter);
            AddBoldLabel(source, StringTable.RightCornerLabel(), BottomRightPoint, ContentAlignment.MiddleLeft);
            AddBoldLabel(source, StringTable.LeftCornerLabel(), BottomLeftPoint, ContentAlignment.MiddleRight);
            AddBoldLabel(source, StringTable.ApexLabel(), ApexPoint, ContentAlignment.TopCenter);
            // All movable labels start at the apex and are realigned by UpdateView once the
            // geometry is known.
            TopRightLabel = AddBoldLabel(source, StringTable.RayStartLabel(), ApexPoint, ContentAlignment.TopRight);
            AngleLabel = AddBoldLabel(source, StringTable.GetString281(), ApexPoint, ContentAlignment.TopRight);
            LabelA = AddBoldLabel(source, StringTable.PointLabelA(), ApexPoint, ContentAlignment.TopRight);
            LabelB = AddBoldLabel(source, StringTable.PointLabelB(), ApexPoint, ContentAlignment.TopRight);
            LabelC = AddBoldLabel(source, StringTable.PointLabelC(), ApexPoint, ContentAlignment.TopRight);
            LabelD = AddBoldLabel(source, StringTable.PointLabelD(), ApexPoint, ContentAlignment.TopRight);
            LabelE = AddBoldLabel(source, StringTable.GetString120(), ApexPoint, ContentAlignment.TopRight);
            ValueLabelA = AddPositionedText(source, StringTable.ValueTextA(), ApexPoint, 6f);
            ValueLabelB = AddPositionedText(source, StringTable.ValueTextB(), ApexPoint, 6f);
            ValueLabelC = AddPositionedText(source, StringTable.ValueTextC(), ApexPoint, 6f);
            ValueLabelD = AddPositionedText(source, StringTable.ValueTextD(), ApexPoint, 6f);

            // These three elements go on the document root rather than the source group and share
            // one clip rectangle, so anything drawn outside TargetBounds is cut off.
            NormalDeviationLine = AddOptionalBold(root, false, StringTable.RayClass());
            DeviationSymbol = AddTextLabel(root, StringTable.ValueTextB());
            RayInsideLabel = AddTextLabel(root, StringTable.ValueTextA());

            GraphicsPath clipPath = new GraphicsPath();
            clipPath.AddRectangle(TargetBounds);
            NormalDeviationLine.ClipPath = clipPath;
            RayInsideLabel.ClipPath = clipPath;
            DeviationSymbol.ClipPath = clipPath;
            // Bottom-centre of the target area, the fixed origin for the arrow tips computed in
            // ComputeGeometry.
            PivotPoint = new PointF(TargetBounds.X + TargetBounds.Width / 2f, TargetBounds.Bottom);

            float refractiveIndex = Graph.GetValue(StringTable.RefractiveIndexKey());
            // The critical angle is asin(1/n) in degrees; for the default index 1.5 that is about
            // 41.8°. It is computed only here, so a later index change does not alter it until
            // BuildLayout runs again.
            CriticalAngle = ToDegrees((float)Math.Asin(1f / refractiveIndex));

            // The two dials start hidden and are added to Annotations; OnChangedFlagSet controls
            // when they appear.
            IncidenceHandle = (ArcDialScale)ApparatusDefinition.CreateInstrument(StringTable.DialApparatusName());
            EmergenceHandle = (ArcDialScale)ApparatusDefinition.CreateInstrument(StringTable.DialApparatusName());
            IncidenceHandle.Canvas.GetRootElement().SetVisibility(false);
            EmergenceHandle.Canvas.GetRootElement().SetVisibility(false);
            IncidenceHandle.SetLabelsScale(0.8f);
            EmergenceHandle.SetLabelsScale(0.2f);
            Annotations.Add(EmergenceHandle.Canvas.GetRootElement());
            Annotations.Add(IncidenceHandle.Canvas.GetRootElement());
        }

        public override void UpdateView()
        {
            // Computed styles are reset before elements are moved, and ComputeGeometry must run
            // before any SetLineEndpoints call because it refreshes every point used below.
            Document.GetRootElement().ResetComputedStyles();
            ComputeGeometry();
            SvgElement protractor = Document.GetElementById(StringTable.PrismAngleKey());

            SetLineEndpoints(IncidentRayLine, RayStartPoint, ApexPoint);
            SetLineEndpoints(ExitRayLine, ApexPoint, ExitPoint);
            SetLineEndpoints(ReflectedLine, NormalPoint, ArcPoint);
            SetLineEndpoints(AngleArc, ArcStartPoint, ArcEndPoint);
            SetLineEndpoints(ReferenceLineB, ApexPoint, ExitRayEnd);
            SetLineEndpoints(ReferenceLineA, NormalPoint, IncidentPoint);
            // The normal line only exists under total internal reflection, where it joins the exit
            // point on the face to the point dropped onto the bottom edge.
            if (TotalInternalReflection)
            {
                NormalLine.SetVisibility(true);
                SetLineEndpoints(NormalLine, ExitPoint, NormalPoint);
            }
            else
            {
                NormalLine.SetVisibility(false);
            }
            SetLineEndpoints(NormalDeviationLine, PivotPoint, ArrowTipC);

            ValueLabelA.AlignTo(NearLabelPosA, ContentAlignment.MiddleCenter, true);
            ValueLabelB.AlignTo(NearLabelPosB, ContentAlignment.MiddleCenter, true);
            ValueLabelC.AlignTo(NearLabelPosC, ContentAlignment.MiddleCenter, true);
            ValueLabelD.AlignTo(NearLabelPosD, ContentAlignment.MiddleCenter, true);
            // Clearing each transform first means the half-scale and the alignment below start
            // from an untransformed label on every update.
            RayInsideLabel.Attributes.Transform = null;
            DeviationSymbol.Attributes.Transform = null;
            RayInsideLabel.ScaleBy(0.5f, 0.5f, false);
            DeviationSymbol.ScaleBy(0.5f, 0.5f, false);
            RayInsideLabel.AlignTo(ArrowTipB, ContentAlignment.BottomCenter, true);
            DeviationSymbol.AlignTo(ArrowTipA, ContentAlignment.BottomCenter, true);
            TopRightLabel.AlignTo(RayStartPoint, ContentAlignment.MiddleRight, true);
            // Letters A and B sit 6 units up-left of the incident-ray points, C and D 6 units
            // up-right of the inner-ray points, so they clear the lines they mark.
            LabelA.AlignTo(new PointF(NearLabelPosA.X - 6f, NearLabelPosA.Y - 6f), ContentAlignment.BottomRight, true);
            LabelB.AlignTo(new PointF(NearLabelPosB.X - 6f, NearLabelPosB.Y - 6f), ContentAlignment.BottomRight, true);
            LabelC.AlignTo(new PointF(NearLabelPosC.X + 6f, NearLabelPosC.Y - 6f), ContentAlignment.BottomLeft, true);
            LabelD.AlignTo(new PointF(NearLabelPosD.X + 6f, NearLabelPosD.Y - 6f), ContentAlignment.BottomLeft, true);
            AngleLabel.AlignTo(NormalPoint, ContentAlignment.TopRight, true);
            LabelE.AlignTo(IncidentPoint, ContentAlignment.BottomCenter, true);

            // With an incidence of 5° this is 85, so the incidence dial below is turned to -60 +
            // 85 + 180 = 205.
            float rotateAngle = 90f - Graph.GetValueByName(StringTable.IncidenceAngleKey());
            protractor.Attributes.Transform = null;
            protractor.AlignTo(ArcPoint, ContentAlignment.MiddleCenter, true);
            // The slope of the C–D line is folded into 0–180 by adding 180 when negative (-30
            // becomes 150), so the protractor is rotated by a non-negative angle about ArcPoint.
            float slopeAngle = GetSlopeAngle(new PointF[] { NearLabelPosC, NearLabelPosD });
            if (slopeAngle < 0f)
            {
                slopeAngle += 180f;
            }
            protractor.Rotate(slopeAngle, ArcPoint, true);
            IncidenceHandle.RotateDial(IncidentPoint, 0.2f, -60f + rotateAngle + 180f);
            // The emergence dial uses a fixed 270 under total internal reflection and 150
            // otherwise.
            EmergenceHandle.RotateDial(NormalPoint, 0.2f, TotalInternalReflection ? 270f : 150f);
        }

        /// <summary>
        /// Computes all the detailed locations and bounds for the prism and its rays.
        /// </summary>
        private void ComputeGeometry()
        {
            // angle2 is 90 minus the incidence, so the direction 60 - angle2 used below equals
            // incidence - 30; for incidence 5, angle2 is 85 and the direction is -25°.
            float angle2 = 90f - Graph.GetValueByName(StringTable.IncidenceAngleKey());
            float prismAngle = Graph.GetValueByName(StringTable.PrismAngleKey());
            float refractiveIndex = Graph.GetValue(StringTable.RefractiveIndexKey());

            float cos2Minus60 = (float)Math.Cos(ToRadians(60f - angle2));
            float sin2Minus60 = (float)Math.Sin(ToRadians(60f - angle2));

            float ll = PrismBounds.Width;
            // RayStartPoint and label points A and B lie on one line through the apex at 0.6, 0.2
            // and 0.4 of the width. With width 100 and direction -25°, RayStartPoint is about 54.4
            // left of and 25.4 above the apex.
            RayStartPoint = new PointF(ApexPoint.X - OuterRatio * ll * cos2Minus60, ApexPoint.Y + OuterRatio * ll * sin2Minus60);
            NearLabelPosA = new PointF(ApexPoint.X - ShortRatio * ll * cos2Minus60, ApexPoint.Y + ShortRatio * ll * sin2Minus60);
            NearLabelPosB = new PointF(ApexPoint.X - MidRatio * ll * cos2Minus60, ApexPoint.Y + MidRatio * ll * sin2Minus60);
            // ComplementAngle works back to the incidence itself (90 - (90 - i)).
            ComplementAngle = 90f - angle2;
            float sinPhiValue = (float)Math.Sin(ToRadians(ComplementAngle));
            // Snell's law: for incidence 5° and n = 1.5, asin(0.0872 / 1.5) ≈ 3.33°. The internal
            // angle is then 60 - 3.33 = 56.67°, and SecondaryAngle returns to the refraction
            // angle.
            RefractionAngle = ToDegrees((float)Math.Asin(sinPhiValue / refractiveIndex));
            InternalAngle = 60f - RefractionAngle;
            SecondaryAngle = 60f - InternalAngle;
            // With the defaults, 56.67° exceeds the 41.8° critical angle, so the reflection branch
            // is taken.
            TotalInternalReflection = InternalAngle > CriticalAngle;
            // Math.Min caps the sine at 1 so Math.Asin stays within its domain; in the reflection
            // branch the secondary angle 3.33° gives asin(0.0582 × 1.5) ≈ 5.0°.
            if (!TotalInternalReflection) ExitAngle = ToDegrees((float)Math.Asin(Math.Min(1d, Math.Sin(ToRadians(InternalAngle)) * refractiveIndex)));
            else ExitAngle = ToDegrees((float)Math.Asin(Math.Min(1d, Math.Sin(ToRadians(SecondaryAngle)) * refractiveIndex)));
            float cosPrism = (float)Math.Cos(ToRadians(prismAngle));
            float sinPrism = (float)Math.Sin(ToRadians(prismAngle));
            float cosPrismMinus60 = (float)Math.Cos(ToRadians(60f - prismAngle));
            float sinPrismMinus60 = (float)Math.Sin(ToRadians(60f - prismAngle));
            // Law of sines in the triangle apex–half-width–exit: for width 100 and refraction
            // 3.33°, 50 × 0.866 / sin 33.33° ≈ 78.8. The exit point is that far from the apex at
            // 30 - 3.33 = 26.67°, about 70.4 right and 35.4 down.
            float center61 = (float)(ll / 2f * Math.Sin(ToRadians(60f)) / Math.Sin(ToRadians(30f + RefractionAngle)));
            float g61 = 30f - RefractionAngle;
            ExitPoint = new PointF(ApexPoint.X + center61 * (float)Math.Cos(ToRadians(g61)), ApexPoint.Y + center61 * (float)Math.Sin(ToRadians(g61)));

            if (!TotalInternalReflection)
            {
                // Without reflection the normal is taken at the exit point, and the arc segment
                // crosses it at ±RayLength along a 30° line.
                NormalPoint = ExitPoint;
                ArcStartPoint = new PointF(NormalPoint.X + RayLength * (float)Math.Cos(ToRadians(30f)), NormalPoint.Y - RayLength * (float)Math.Sin(ToRadians(30f)));
                ArcEndPoint = new PointF(NormalPoint.X - RayLength * (float)Math.Cos(ToRadians(30f)), NormalPoint.Y + RayLength * (float)Math.Sin(ToRadians(30f)));
                NearLabelPosC = new PointF(NormalPoint.X + InnerRatioA * ll * cosPrismMinus60, NormalPoint.Y + InnerRatioA * ll * sinPrismMinus60);
                NearLabelPosD = new PointF(NormalPoint.X + InnerRatioB * ll * cosPrismMinus60, NormalPoint.Y + InnerRatioB * ll * sinPrismMinus60);
                ArcPoint = new PointF(NormalPoint.X + TipRatio * ll * cosPrismMinus60, NormalPoint.Y + TipRatio * ll * sinPrismMinus60);
            }
            else
            {
                // The ray is carried from the exit point down to the bottom-edge height; addOne is
                // that drop and the horizontal shift is addOne × tan(90 - HAngle). With the
                // defaults, HAngle = 86.67, the drop is about 7.9 and the shift about 0.46 to the
                // left.
                float HAngle = 30f + InternalAngle;
                float addOne = BottomRightPoint.Y - ExitPoint.Y;
                NormalPoint = new PointF(ExitPoint.X - addOne * (float)Math.Tan(ToRadians(90f - HAngle)), ExitPoint.Y + addOne);
                // Under reflection the arc segment is vertical and the inner-ray points run left
                // along the prism angle instead of the 60 - prismAngle direction.
                ArcStartPoint = new PointF(NormalPoint.X, NormalPoint.Y - RayLength);
                ArcEndPoint = new PointF(NormalPoint.X, NormalPoint.Y + RayLength);
                NearLabelPosC = new PointF(NormalPoint.X - InnerRatioA * ll * cosPrism, NormalPoint.Y + InnerRatioA * ll * sinPrism);
                NearLabelPosD = new PointF(NormalPoint.X - InnerRatioB * ll * cosPrism, NormalPoint.Y + InnerRatioB * ll * sinPrism);
                ArcPoint = new PointF(NormalPoint.X - TipRatio * ll * cosPrism, NormalPoint.Y + TipRatio * ll * sinPrism);
            }

            // IncidentPoint is where the incident-ray line A–B meets the inner line C–D, and
            // ExitRayEnd is where A–B meets the right face from TopPoint to BottomRightPoint.
            IncidentPoint = IntersectLines(new PointF[] { NearLabelPosA, NearLabelPosB }, new PointF[] { NearLabelPosC, NearLabelPosD });
            ExitRayEnd = IntersectLines(new PointF[] { NearLabelPosA, NearLabelPosB }, new PointF[] { TopPoint, BottomRightPoint });
            // When the first crossing falls outside the horizontal span from apex to normal point,
            // the reference line ends at that crossing instead of the right face.
            if (IncidentPoint.X < ApexPoint.X || IncidentPoint.X > NormalPoint.X)
            {
                ExitRayEnd = IncidentPoint;
            }
            TempIntersection = GetAngleBetweenLines(new PointF[] { NearLabelPosA, NearLabelPosB }, new PointF[] { TopPoint, BottomRightPoint }, true);

            // Angle of the deviation arrow in radians. With exit 5° and prism 20°, 65° ≈ 1.134 rad
            // gives a length factor of 0.361 and tan ≈ 2.145. For RayLength 20, tip A is about
            // 15.5 left of and 7.2 above the pivot, tip B is 0.2 of that, and tip C uses a fixed
            // 0.5 instead of the length factor, about 21.4 and 10.
            double arrowAngle = (90f - ExitAngle - prismAngle) * Math.PI / 180d;
            float lengthFactor = (float)(Math.Abs(arrowAngle) / Math.PI);
            float arrowLength = RayLength;
            float arrowTan = (float)Math.Tan(arrowAngle);
            ArrowTipA = new PointF(PivotPoint.X - lengthFactor * arrowLength * arrowTan, PivotPoint.Y - lengthFactor * arrowLength);
            ArrowTipB = new PointF(PivotPoint.X - 0.2f * lengthFactor * arrowLength * arrowTan, PivotPoint.Y - 0.2f * lengthFactor * arrowLength);
            ArrowTipC = new PointF(PivotPoint.X - 0.5f * arrowLength * arrowTan, PivotPoint.Y - 0.5f * arrowLength);
        }

        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> lineRelationships = new List<KeyValuePair<string, string>>();
            List<LineShape> lineShapes = new List<LineShape>();
            lineShapes.Add(LineShape.LINEAR);
            // A single linear relationship between the angle-sum and deviation columns, fitted
            // with an intercept; GetExtraValues reads that intercept.
            lineRelationships.Add(new KeyValuePair<string, string>(StringTable.AngleSumKey(), StringTable.DeviationKey()));
            Chart2 trueSimulation = new Chart2(lineRelationships, lineShapes);
            trueSimulation.Items[0].HasIntercept = true;
            return trueSimulation;
        }

        public override SweepTable CloneTable()
        {
            SweepTable fieldsDataTable = Table.Clone();
            // The rows come from the first variable's min/max/step set in CreateTable, and the
            // other columns are overwritten from it.
            fieldsDataTable.FillFirstVariable();
            int rows = fieldsDataTable.CountSteps();
            int i;

            for (i = 0; i < rows; i++)
            {
                float angleOfIncidence = fieldsDataTable.GetResults()[StringTable.IncidenceAngleKey()][i];
                float angleOfReflection = angleOfIncidence;
                // Per row, reflection equals incidence, deviation is 2 × (60 - incidence) and the
                // sum is 2 × incidence; for 10 that gives 10, 100 and 20. Deviation is therefore
                // always 120 minus the sum.
                float totalAngle = 2f * (60f - angleOfIncidence);
                fieldsDataTable.GetResults()[StringTable.ReflectionAngleKey()][i] = AcousticMath.RoundSignificant((double)angleOfReflection);
                fieldsDataTable.GetResults()[StringTable.DeviationKey()][i] = AcousticMath.RoundSignificant((double)totalAngle);
                fieldsDataTable.GetResults()[StringTable.AngleSumKey()][i] = AcousticMath.RoundSignificant((double)(angleOfIncidence + angleOfReflection));
            }

            return fieldsDataTable;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.IncidenceAngleKey(), StringTable.IncidenceAngleName(), StringTable.DegreeUnit(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.ReflectionAngleKey(), StringTable.ReflectionAngleName(), StringTable.DegreeUnit(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.AngleSumKey(), StringTable.AngleSumName(), StringTable.DegreeUnit(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.DeviationKey(), StringTable.DeviationName(), StringTable.DegreeUnit(), 0f, ConstantGroup.None, false));
            // The incidence sweep runs from 5 to 25 in steps of 5.
            table.SetMinValue(5f);
            table.SetMaxValue(25f);
            table.SetStepValue(5f);
            return table;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession containedFields = new ExperimentSession();
            ReadingItem degreesTopField = new ReadingItem(StringTable.IncidenceAngleKey(), StringTable.IncidenceAngleName(), StringTable.DegreeUnit(), 5f, ConstantGroup.None, false);
            // Incidence is adjustable from 2 to 25 in steps of 0.1, starting at 5. Only this and
            // the prism angle are added to VariableNames.
            degreesTopField.Max = 25f;
            degreesTopField.Min = 2f;
            degreesTopField.Step = 0.1f;
            containedFields.AddVariable(degreesTopField);
            containedFields.VariableNames.Add(degreesTopField.Key);
            ReadingItem nonIsoscelesField = new ReadingItem(StringTable.PrismAngleKey(), StringTable.PrismAngleName(), StringTable.DegreeUnit(), 20f, ConstantGroup.None, false);
            nonIsoscelesField.Max = 86f;
            nonIsoscelesField.Min = 2f;
            nonIsoscelesField.Step = 0.1f;
            containedFields.AddVariable(nonIsoscelesField);
            containedFields.VariableNames.Add(nonIsoscelesField.Key);
            // Width (default 15) is the value BuildLayout divides into the drawn prism width for
            // ScalePercent. The index defaults to 1.5 and sets the critical angle.
            ReadingItem widthField = new ReadingItem(StringTable.GetString53(), StringTable.WidthName(), StringTable.WidthUnit(), 15f, ConstantGroup.None, true);
            ReadingItem indexOfRefractionField = new ReadingItem(StringTable.RefractiveIndexKey(), StringTable.RefractiveIndexName(), StringTable.GetString0(), 1.5f, ConstantGroup.RefractiveIndex, false);
            containedFields.AddVariable(widthField);
            containedFields.AddVariable(indexOfRefractionField);
            return containedFields;
        }

        public override void OnChangedFlagSet()
        {
            // The dials are shown and the prism group hidden while IsChanged is set, and the
            // reverse when it is cleared.
            IncidenceHandle.Canvas.GetRootElement().SetVisibility(IsChanged);
            EmergenceHandle.Canvas.GetRootElement().SetVisibility(IsChanged);
            Document.GetElementById(StringTable.PrismGroupId()).SetVisibility(!IsChanged);
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> initialValues = new Dictionary<int, float>();
            SweepTable fieldsDataTable = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(fieldsDataTable);
            // Because every row satisfies deviation = 120 - sum, the fitted intercept is 120
            // whichever column is the x-axis, so the stored value before rounding is 60.
            initialValues[0] = AcousticMath.RoundSignificant((double)(fit.Intercept() / 2f));
            return initialValues;
        }
    }
}
