/*
 * Builds two refraction gauges and a family of needle meters on ScaleBase. Each prism gauge
 * measures a shape in the SVG document it is given and inserts a group with a random id that holds
 * one ray path. On every Refresh it recomputes that path from the current incidence angle using
 * sin r = sin i / n. On the first Refresh it also positions a separately created arc dial at the
 * ray's entry point, and every bitmap routine is handed that dial. The meter scales read marker
 * and tick sizes from their document and regenerate tick and label markup into their own group
 * whenever options are applied. They turn the step index into a needle rotation about a pivot at
 * the foot of the second marker.
 */
using App.Controls;
using Acoustics.Charting;
using App.Text;
using Controls;
using Experiments;

namespace App.Experiments
{
    partial class PrismArcGauge : ScaleBase
    {
        const string PrismKey = "prism";

        private string groupId;

        /// <summary>
        /// Refractive index n of the prism material; every refraction in BuildRayPath divides or
        /// multiplies by it.
        /// </summary>
        private float refractiveIndex;

        /// <summary>
        /// Number of steps. With StepSize 0.1 and StartValue 1 from ApplyOptions, the readings span
        /// 1 to 90.
        /// </summary>
        private int tickCount;

        private System.Drawing.RectangleF prismBounds;

        private System.Drawing.RectangleF rootBounds;

        /// <summary>
        /// Point where the ray meets the prism. BuildRayPath writes it, and the first Refresh reads
        /// it to position the dial.
        /// </summary>
        private System.Drawing.PointF entryPoint;

        /// <summary>
        /// Holds the dial's root element so that each RenderBitmap override can hand it to the
        /// document's bitmap routines.
        /// </summary>
        private System.Collections.Generic.List<SvgElement> dialElements;

        /// <summary>
        /// Set by the first Refresh, so the dial is positioned once rather than on every redraw.
        /// </summary>
        private bool dialPlaced;

        public PrismArcGauge(SvgDocument document, float refractiveIndex = 1.6f)
        {
            groupId = StringTable.GetString0();
            tickCount = 890;
            Precision = 0.02f;
            Drawing = document;
            this.refractiveIndex = refractiveIndex;
            SvgElement root = document.GetRootElement();
            SvgElement prism = document.GetElementById(StringTable.jqq());
            rootBounds = root.GetBounds2();
            prismBounds = prism.GetBounds2();
            groupId = RandomLetters(20);
            // The dial is created as a separate instrument, and only its root element is kept for
            // rendering.
            protractor = (ArcDialScale)ApparatusDefinition.CreateInstrument(StringTable.jdf());
            dialElements = new System.Collections.Generic.List<SvgElement>();
            dialElements.Add(protractor.Canvas.GetRootElement());
            // The group must be inserted under the root before ApplyOptions runs, because
            // ApplyOptions finds it by groupId and fills it with the ray path.
            root.AddChildFromXml(string.Format(StringTable.jwh(), groupId), 0);
            ApplyOptions(new System.Collections.Generic.Dictionary<string, object>());
        }

        /// <summary>
        /// The options dictionary is not read, so each call restores the same step size, unit and
        /// start value. The group is cleared before a fresh ray path is added, so repeated calls do
        /// not stack paths.
        /// </summary>
        public override void ApplyOptions(System.Collections.Generic.Dictionary<string, object> options)
        {
            StepSize = 0.1f;
            StepAngle = 1f;
            UnitLabel = StringTable.jky();
            SvgElement group = Drawing.GetElementById(groupId);
            group.UnregisterChildren();
            rayPath = (SvgPath)group.AddChildFromXml(StringTable.jwi(), -1);
            StartValue = 1f;
        }

        /// <summary>
        /// Builds the ray as four line segments for the current incidence angle in degrees. The
        /// entry point sits half the prism width along a 60-degree edge from the bottom-left
        /// corner. Inside, the ray travels to the opposite face. There it either refracts out or,
        /// when its angle at that face exceeds the critical angle, is reflected to the bottom edge
        /// and leaves from there. As a side effect the method stores the entry point.
        /// </summary>
        SvgPathBuilder BuildRayPath()
        {
            float incidence = CurrentValue;
            float incidenceRad = (float)(incidence * System.Math.PI / 180.0);
            // Refraction at the first face: with incidence 30 and n 1.6, sin 30 / 1.6 = 0.3125,
            // which gives about 18.2 degrees.
            float refractedRad = (float)System.Math.Asin(System.Math.Sin(incidenceRad) / (double)refractiveIndex);
            float apexAngle = 60f;
            // With n 1.6 the critical angle is asin 0.625, about 38.7 degrees.
            float criticalAngle = ToDegrees((float)System.Math.Asin(1.0 / (double)refractiveIndex));
            float sinApex = (float)System.Math.Sin(System.Math.PI / 3.0);
            float cosApex = (float)System.Math.Cos(System.Math.PI / 3.0);
            float rayCos = (float)System.Math.Cos(ToRadians(apexAngle - (90f - incidence)));
            float raySin = (float)System.Math.Sin(ToRadians(apexAngle - (90f - incidence)));
            // This coordinate sum is used as the length of the incoming and outgoing segments.
            float rayLength = prismBounds.X + prismBounds.Width / 2f;
            System.Drawing.PointF entry = new System.Drawing.PointF(prismBounds.X + prismBounds.Width * 0.5f * cosApex, prismBounds.Bottom - prismBounds.Width * 0.5f * sinApex);
            System.Drawing.PointF start = new System.Drawing.PointF(entry.X - rayLength * rayCos, entry.Y + rayLength * raySin);
            // The angle at the second face is the apex angle minus the refraction angle. For
            // incidence 30 it is 60 - 18.2 = 41.8, which exceeds 38.7, so that ray is reflected.
            // For incidence 50 it is 60 - 28.6 = 31.4, so the ray refracts out.
            float innerAngle = apexAngle - ToDegrees(refractedRad);
            float complementAngle = apexAngle - innerAngle;
            bool totalReflection = innerAngle > criticalAngle;
            float exitAngle = 0f;
            // Math.Min keeps the Asin argument at most 1. In the reflected case complementAngle
            // equals the first refraction angle, so incidence 30 gives sin 18.2 times 1.6 = 0.5
            // and an exit angle of 30. In the direct case, 31.4 gives about 56.5.
            exitAngle = ((!totalReflection) ? ToDegrees((float)System.Math.Asin(System.Math.Min(1.0, System.Math.Sin(ToRadians(innerAngle)) * (double)refractiveIndex))) : ToDegrees((float)System.Math.Asin(System.Math.Min(1.0, System.Math.Sin(ToRadians(complementAngle)) * (double)refractiveIndex))));
            float exitDirection = 90f - exitAngle;
            float exitCos = (float)System.Math.Cos(ToRadians(exitDirection));
            float exitSin = (float)System.Math.Sin(ToRadians(exitDirection));
            float outCos = (float)System.Math.Cos(ToRadians(apexAngle - exitDirection));
            float outSin = (float)System.Math.Sin(ToRadians(apexAngle - exitDirection));
            float width = prismBounds.Width;
            float refractedDeg = ToDegrees(refractedRad);
            // A law-of-sines ratio of half the width, sin 60 and the angle 30 plus the refraction
            // angle gives the length of the inside segment along insideDirection.
            float insideLength = (float)(width / 2f * System.Math.Sin(ToRadians(apexAngle)) / System.Math.Sin(ToRadians(90f - apexAngle + refractedDeg)));
            float insideDirection = 90f - apexAngle - refractedDeg;
            System.Drawing.PointF secondPoint = new System.Drawing.PointF(entry.X + insideLength * (float)System.Math.Cos(ToRadians(insideDirection)), entry.Y + insideLength * (float)System.Math.Sin(ToRadians(insideDirection)));
            System.Drawing.PointF thirdPoint;
            System.Drawing.PointF endPoint;
            System.Drawing.PointF bottomRight = new System.Drawing.PointF(prismBounds.Right, prismBounds.Bottom);
            if (!totalReflection)
            {
                // On a direct exit the second point is repeated, so the path keeps the same four
                // segments and the third segment has zero length.
                thirdPoint = secondPoint;
                endPoint = new System.Drawing.PointF(secondPoint.X + rayLength * outCos, secondPoint.Y + rayLength * outSin);
            }
            else
            {
                // The reflected ray runs down to the prism's bottom edge. drop is the vertical
                // distance to that edge, and the horizontal shift follows from the tangent of the
                // reflected direction.
                float reflectAngle = 90f - apexAngle + innerAngle;
                float drop = bottomRight.Y - secondPoint.Y;
                thirdPoint = new System.Drawing.PointF(secondPoint.X - drop * (float)System.Math.Tan(ToRadians(90f - reflectAngle)), secondPoint.Y + drop);
                endPoint = new System.Drawing.PointF(thirdPoint.X - rayLength * exitCos, thirdPoint.Y + rayLength * exitSin);
            }
            // Refresh reads this value when it places the dial, so BuildRayPath must run before
            // the dial is positioned.
            entryPoint = entry;
            SvgPathBuilder path = new SvgPathBuilder(start);
            path.LineTo(entry, true);
            path.LineTo(secondPoint, true);
            path.LineTo(thirdPoint, true);
            path.LineTo(endPoint, true);
            return path;
        }

        public float GetRefractedAngle()
        {
            // Uses the same refraction formula as BuildRayPath and returns degrees: incidence 30
            // with n 1.6 gives about 18.2.
            return System.Convert.ToSingle(System.Math.Asin(System.Math.Sin(CurrentValue * System.Math.PI / 180.0) / (double)refractiveIndex) * 180.0 / System.Math.PI);
        }

        public override string DisplayText()
        {
            // Rounds to one decimal place before formatting, so step 237 shows 24.7.
            return string.Format(StringTable.jwj(), (object)RoundForDisplay(CurrentValue, 1));
        }

        public override int TickCount()
        {
            return tickCount;
        }

        public override void Refresh(int width, int height)
        {
            SvgPathBuilder path = BuildRayPath();
            rayPath.Parse(path.ToString());
            // The width and height are not used. The ray path is rebuilt from the current step and
            // parsed into the existing path element. On the first call only, the dial is reset,
            // given smaller labels, and rotated about the entry point using the ratio of prism
            // height to dial height and -60 degrees.
            if (!dialPlaced)
            {
                dialPlaced = true;
                protractor.Canvas.GetRootElement().ResetComputedStyles();
                protractor.SetLabelsScale(0.3f);
                protractor.RotateDial(entryPoint, prismBounds.Height / protractor.Canvas.GetHeight(), -60f);
            }
        }

        /// <summary>
        /// The base overloads pass null where these overrides pass dialElements. This one also uses
        /// the top-left aligned routine instead of CreateBitmap.
        /// </summary>
        public override System.Drawing.Bitmap RenderBitmap(int width, int height)
        {
            Refresh(width, height);
            return Drawing.CreateAlignedBitmap(width, height, System.Drawing.ContentAlignment.TopLeft, dialElements, false);
        }

        public override System.Drawing.Bitmap RenderBitmap(int width, int height, System.Drawing.ContentAlignment alignment)
        {
            Refresh(width, height);
            return Drawing.CreateSizedBitmap(width, height, alignment, dialElements, false);
        }

        public override System.Drawing.Bitmap RenderBitmap(int width, int height, int shadowX, int shadowY, float shadowBlur, float shadowOpacity, System.Drawing.Color shadowColor, System.Drawing.ContentAlignment alignment)
        {
            Refresh(width, height);
            return Drawing.CreateShadowBitmap(width, height, shadowX, shadowY, shadowBlur, shadowOpacity, shadowColor, alignment, dialElements, false);
        }

        /// <summary>
        /// Draws an index below TickCount, converts it to a reading and snaps it by mode. Mode 1
        /// snaps to a multiple of 5. Mode 2 snaps to a whole number and nudges multiples of 5 up by
        /// 1. Mode 3 snaps to a half and nudges multiples of 5 up by 0.5. Other modes return the
        /// reading unsnapped. Index 237 gives 24.7, which mode 1 turns into 20, mode 2 into 24 and
        /// mode 3 into 24.5. A reading of 25.3 under mode 2 becomes 26.
        /// </summary>
        public override float PickRandomReading(int mode = 1, int digits = 3)
        {
            int index = System.Convert.ToInt32(random.Next(0, TickCount()));
            // With this class's values the cap is 0.1 * 890 + 1 = 90, the reading of the last
            // step.
            float maxReading = StepSize * TickCount() + StartValue;
            float reading = StepSize * index + StartValue;
            switch (mode)
            {
                case 1:
                    reading = (int)System.Math.Floor(reading / 5f) * 5;
                    break;
                case 2:
                    reading = (int)System.Math.Floor(reading);
                    if (reading % 5f == 0f)
                    {
                        reading += 1f;
                    }
                    break;
                case 3:
                    reading = (float)(int)System.Math.Floor(reading / 0.5f) * 0.5f;
                    if (reading % 5f == 0f)
                    {
                        reading += 0.5f;
                    }
                    break;
            }
            return System.Math.Min(reading, maxReading);
        }
    }

    partial class PrismLinearGauge : ScaleBase
    {
        const string PrismKey = "prism";

        private string groupId;

        private float refractiveIndex;

        private int tickCount;

        /// <summary>
        /// Bounds of the element looked up with the same id as the prism; the ray enters its top
        /// edge and leaves its bottom edge.
        /// </summary>
        private System.Drawing.RectangleF slabBounds;

        private System.Drawing.RectangleF rootBounds;

        private System.Drawing.PointF entryPoint;

        private System.Collections.Generic.List<SvgElement> dialElements;

        private bool dialPlaced;

        public PrismLinearGauge(SvgDocument document, float refractiveIndex = 1.6f)
        {
            groupId = StringTable.GetString0();
            tickCount = 890;
            Precision = 0.02f;
            Drawing = document;
            this.refractiveIndex = refractiveIndex;
            SvgElement root = document.GetRootElement();
            SvgElement slab = document.GetElementById(StringTable.jqq());
            rootBounds = root.GetBounds2();
            slabBounds = slab.GetBounds2();
            groupId = RandomLetters(20);
            protractor = (ArcDialScale)ApparatusDefinition.CreateInstrument(StringTable.jdf());
            dialElements = new System.Collections.Generic.List<SvgElement>();
            dialElements.Add(protractor.Canvas.GetRootElement());
            root.AddChildFromXml(string.Format(StringTable.jwh(), groupId), 0);
            ApplyOptions(new System.Collections.Generic.Dictionary<string, object>());
        }

        /// <summary>
        /// Works like the prism version except that StartValue is never assigned in this class.
        /// Readings therefore start from the field default of 0, and the last step reads 89.
        /// </summary>
        public override void ApplyOptions(System.Collections.Generic.Dictionary<string, object> options)
        {
            StepSize = 0.1f;
            StepAngle = 1f;
            UnitLabel = StringTable.jky();
            SvgElement group = Drawing.GetElementById(groupId);
            group.UnregisterChildren();
            rayPath = (SvgPath)group.AddChildFromXml(StringTable.jwi(), -1);
        }

        /// <summary>
        /// Draws a ray through a parallel-sided block. The ray enters the top edge a third of the
        /// way across and bends by the refraction angle. It leaves the bottom edge shifted sideways
        /// by the height times the tangent of that angle, then continues in the incoming direction.
        /// With incidence 30 and n 1.6 the sideways shift is about 0.33 of the block height.
        /// </summary>
        SvgPathBuilder BuildRayPath()
        {
            float incidenceRad = (float)(CurrentValue * System.Math.PI / 180.0);
            float refractedRad = (float)System.Math.Asin(System.Math.Sin(incidenceRad) / (double)refractiveIndex);
            float entryX = slabBounds.X + slabBounds.Width / 3f;
            // The incoming segment has length entryX, measured back from the entry point along the
            // incidence direction, with the angle taken from the vertical.
            System.Drawing.PointF start = new System.Drawing.PointF(entryX - System.Convert.ToSingle((double)entryX * System.Math.Sin(incidenceRad)), slabBounds.Y - System.Convert.ToSingle((double)entryX * System.Math.Cos(incidenceRad)));
            System.Drawing.PointF entry = new System.Drawing.PointF(entryX, slabBounds.Y);
            System.Drawing.PointF exit = new System.Drawing.PointF(entryX + System.Convert.ToSingle((double)slabBounds.Height * System.Math.Tan(refractedRad)), slabBounds.Bottom);
            // Reusing the incidence sine and cosine makes the emerging segment parallel to the
            // incoming one.
            System.Drawing.PointF end = new System.Drawing.PointF(exit.X + System.Convert.ToSingle((double)entryX * System.Math.Sin(incidenceRad)), exit.Y + System.Convert.ToSingle((double)entryX * System.Math.Cos(incidenceRad)));
            entryPoint = entry;
            SvgPathBuilder path = new SvgPathBuilder(start);
            path.LineTo(entry, true);
            path.LineTo(exit, true);
            path.LineTo(end, true);
            return path;
        }

        public float GetRefractedAngle()
        {
            return System.Convert.ToSingle(System.Math.Asin(System.Math.Sin(CurrentValue * System.Math.PI / 180.0) / (double)refractiveIndex) * 180.0 / System.Math.PI);
        }

        public override string DisplayText()
        {
            return string.Format(StringTable.jwj(), (object)RoundForDisplay(CurrentValue, 1));
        }

        public override int TickCount()
        {
            return tickCount;
        }

        public override void Refresh(int width, int height)
        {
            SvgPathBuilder path = BuildRayPath();
            rayPath.Parse(path.ToString());
            // On the first call only, the dial is placed at the entry point using the ratio of the
            // block's top coordinate to the dial height, with no rotation.
            if (!dialPlaced)
            {
                dialPlaced = true;
                protractor.Canvas.GetRootElement().ResetComputedStyles();
                protractor.SetLabelsScale(0.3f);
                protractor.RotateDial(entryPoint, slabBounds.Y / protractor.Canvas.GetHeight(), 0f);
            }
        }

        public override System.Drawing.Bitmap RenderBitmap(int width, int height)
        {
            Refresh(width, height);
            return Drawing.CreateAlignedBitmap(width, height, System.Drawing.ContentAlignment.TopLeft, dialElements, false);
        }

        public override System.Drawing.Bitmap RenderBitmap(int width, int height, System.Drawing.ContentAlignment alignment)
        {
            Refresh(width, height);
            return Drawing.CreateSizedBitmap(width, height, alignment, dialElements, false);
        }

        public override System.Drawing.Bitmap RenderBitmap(int width, int height, int shadowX, int shadowY, float shadowBlur, float shadowOpacity, System.Drawing.Color shadowColor, System.Drawing.ContentAlignment alignment)
        {
            Refresh(width, height);
            return Drawing.CreateShadowBitmap(width, height, shadowX, shadowY, shadowBlur, shadowOpacity, shadowColor, alignment, dialElements, false);
        }

        /// <summary>
        /// Uses the same snapping as the prism gauge. Because StartValue stays 0 here, the cap is
        /// 0.1 * 890 = 89.
        /// </summary>
        public override float PickRandomReading(int mode = 1, int digits = 3)
        {
            int index = System.Convert.ToInt32(random.Next(0, TickCount()));
            float maxReading = StepSize * TickCount() + StartValue;
            float reading = StepSize * index + StartValue;
            switch (mode)
            {
                case 1:
                    reading = (int)System.Math.Floor(reading / 5f) * 5;
                    break;
                case 2:
                    reading = (int)System.Math.Floor(reading);
                    if (reading % 5f == 0f)
                    {
                        reading += 1f;
                    }
                    break;
                case 3:
                    reading = (float)(int)System.Math.Floor(reading / 0.5f) * 0.5f;
                    if (reading % 5f == 0f)
                    {
                        reading += 0.5f;
                    }
                    break;
            }
            return System.Math.Min(reading, maxReading);
        }
    }

    /// <summary>
    /// Meter whose scale text and unit label both come from one fixed table string; its start value
    /// is the base default of 0.
    /// </summary>
    class MeterScaleStandard : MeterScaleBase
    {
        public MeterScaleStandard(SvgDocument document, int majorDivisions = 10, int minorPerMajor = 5, int subdivisionsPerTick = 1, float scaleFactor = 1f)
            : base(document, StringTable.GetString369(), majorDivisions, minorPerMajor, subdivisionsPerTick, scaleFactor)
        {
        }
    }

    /// <summary>
    /// Needle meter. The two marker elements give the dial geometry, ApplyOptions derives the step
    /// size, angles and tick markup, and Refresh rotates the needle element about the pivot.
    /// </summary>
    abstract class MeterScaleBase : ScaleBase
    {
        private string scaleGroupId;

        /// <summary>
        /// Measured from the two marker elements, which are then hidden. The second marker's height
        /// is the tick radius, and the midpoint of its bottom edge is the pivot.
        /// </summary>
        protected System.Drawing.RectangleF Marker1Bounds;

        protected System.Drawing.RectangleF Marker2Bounds;

        /// <summary>
        /// Lengths of the two reference tick elements. BuildTickMarkup draws minor ticks at the
        /// first length and major ticks 1.4 times longer.
        /// </summary>
        protected float[] TickLengths;

        /// <summary>
        /// Number of needle steps across the whole arc. It is finer than the drawn ticks by
        /// SubdivisionsPerTick times TicksPerDivision.
        /// </summary>
        protected int TotalDivisions;

        protected int MajorDivisions;

        protected int MinorPerMajor;

        protected int SubdivisionsPerTick;

        /// <summary>
        /// Fixed at 5 by the constructor; no option changes it.
        /// </summary>
        protected int TicksPerDivision;

        protected float ScaleFactor;

        protected float StartAngle;

        protected float EndAngle;

        protected float PivotX;

        protected float PivotY;

        protected string ScaleText;

        protected const string Marker1Key = "marker_1";

        protected const string Marker2Key = "marker_2";

        protected const string RectangleKey = "rectangle";

        protected const string VerticalLineKey = "vertical_line";

        protected const string MarkersKey = "markers";

        protected const string TickKey = "tick";

        protected const string MeterTextKey = "meter_text";

        /// <summary>
        /// Order matters here. The marker bounds and tick lengths must be read, and the scale group
        /// added, before ApplyOptions runs, because ApplyOptions uses all of them.
        /// </summary>
        public MeterScaleBase(SvgDocument document, string scaleText, int majorDivisions = 10, int minorPerMajor = 5, int subdivisionsPerTick = 1, float scaleFactor = 1f, float startValue = 0f)
        {
            scaleGroupId = StringTable.GetString0();
            TotalDivisions = 1;
            TicksPerDivision = 5;
            ScaleFactor = 1f;
            ScaleText = StringTable.GetString0();
            Precision = 0.02f;
            Drawing = document;
            MajorDivisions = majorDivisions;
            MinorPerMajor = minorPerMajor;
            SubdivisionsPerTick = subdivisionsPerTick;
            ScaleFactor = scaleFactor;
            ScaleText = scaleText;
            UnitLabel = scaleText;
            StartValue = startValue;
            SvgElement marker1 = document.registry.GetElement(StringTable.jwv());
            Marker1Bounds = marker1.GetBounds2();
            SvgElement marker2 = document.registry.GetElement(StringTable.jww());
            Marker2Bounds = marker2.GetBounds2();
            marker1.SetVisibility(false);
            marker2.SetVisibility(false);
            TickLengths = new float[2];
            TickLengths[0] = document.registry.GetElement(StringTable.juj()).GetLength();
            TickLengths[1] = document.registry.GetElement(StringTable.juk()).GetLength();
            scaleGroupId = RandomLetters(20);
            // The group with a random id receives the generated tick markup; ApplyOptions finds it
            // again through the registry.
            document.registry.transformTarget.AddChildFromXml(string.Format(StringTable.jwh(), scaleGroupId), -1);
            ApplyOptions(new System.Collections.Generic.Dictionary<string, object>());
        }

        /// <summary>
        /// Each option is optional and keeps the current value when absent. Afterwards every
        /// derived value is recomputed and the ticks and label are rebuilt, so a second call
        /// replaces the markup rather than adding to it. With the defaults 10, 5 and 1 and a scale
        /// of 1, StepSize is 1 / 5 / 1 / 5 = 0.04 and TotalDivisions is 250, so the last step reads
        /// 10.
        /// </summary>
        public override void ApplyOptions(System.Collections.Generic.Dictionary<string, object> options)
        {
            if (options.ContainsKey(StringTable.jij()))
            {
                MajorDivisions = System.Convert.ToInt32(options[StringTable.jij()]);
            }
            if (options.ContainsKey(StringTable.jwx()))
            {
                MinorPerMajor = System.Convert.ToInt32(options[StringTable.jwx()]);
            }
            if (options.ContainsKey(StringTable.jwy()))
            {
                SubdivisionsPerTick = System.Convert.ToInt32(options[StringTable.jwy()]);
            }
            if (options.ContainsKey(StringTable.GetString217()))
            {
                ScaleFactor = System.Convert.ToSingle(options[StringTable.GetString217()]);
            }
            if (options.ContainsKey(StringTable.jaq()))
            {
                ScaleText = options[StringTable.jaq()].ToString();
            }
            if (options.ContainsKey(StringTable.jwz()))
            {
                UnitLabel = options[StringTable.jwz()].ToString();
            }
            if (options.ContainsKey(StringTable.jjj()))
            {
                StartValue = System.Convert.ToSingle(options[StringTable.jjj()]);
            }
            StepSize = 1f * ScaleFactor / (float)MinorPerMajor / (float)SubdivisionsPerTick / (float)TicksPerDivision;
            // The start angle comes from the height difference between the two markers and half
            // the first marker's width. The end angle mirrors it, so the arc is symmetric about
            // the vertical.
            StartAngle = System.Convert.ToSingle(System.Math.Atan2(Marker2Bounds.Height - Marker1Bounds.Height, Marker1Bounds.Width / 2f));
            EndAngle = (float)System.Math.PI - StartAngle;
            TotalDivisions = MajorDivisions * MinorPerMajor * SubdivisionsPerTick * TicksPerDivision;
            // Spreads the arc evenly over all steps. Step 25 of 250 therefore lands on the same
            // angle as drawn tick 5 of 50, whose label is 1.
            StepAngle = System.Convert.ToSingle((System.Math.PI - 2f * StartAngle) / (double)TotalDivisions);
            PivotX = Marker2Bounds.X;
            PivotY = Marker2Bounds.Y + Marker2Bounds.Height;
            SvgElement group = Drawing.registry.GetElement(scaleGroupId);
            group.UnregisterChildren();
            group.AddChildFromXml(BuildTickMarkup(), -1);
            // The label is given its text, loses its old transform and is restyled. It is then
            // measured so it can be centred horizontally on the pivot and placed half the marker
            // height above it, offset by half its own height.
            Text2 label = (Text2)Drawing.registry.GetElement(StringTable.jxa());
            label.Text = ScaleText;
            label.Attributes.Transform = null;
            label.Attributes.SetProperty(StringTable.GetString172(), Theme.FontFamilyName, true);
            label.Attributes.SetProperty(StringTable.GetString161(), Theme.FontSizeLarge.ToString() ?? StringTable.GetString0(), true);
            label.Attributes.SetProperty(StringTable.GetString173(), StringTable.GetString183(), true);
            System.Drawing.SizeF labelSize = label.Attributes.MeasureText(ScaleText);
            label.Attributes.SetProperty(StringTable.GetString247(), (PivotX - labelSize.Width / 2f).ToString() ?? StringTable.GetString0(), true);
            label.Attributes.SetProperty(StringTable.GetString304(), (PivotY - Marker2Bounds.Height / 2f + labelSize.Height / 2f).ToString() ?? StringTable.GetString0(), true);
        }

        /// <summary>
        /// Generates one tick per minor division, MajorDivisions * MinorPerMajor + 1 of them (51 by
        /// default), spaced evenly from StartAngle to EndAngle. Each tick starts at the second
        /// marker's height from the pivot and runs further out by its length. Every
        /// MinorPerMajor-th tick is longer and gets a value label one medium font size beyond its
        /// far end. The label is rotated by -90 plus the tick angle in degrees, which is 0 at the
        /// top of the arc.
        /// </summary>
        protected string BuildTickMarkup()
        {
            int tickTotal = MajorDivisions * MinorPerMajor + 1;
            float angleStep = System.Convert.ToSingle((EndAngle - StartAngle) / (float)(MajorDivisions * MinorPerMajor));
            float centerX = PivotX;
            float centerY = PivotY;
            float radius = Marker2Bounds.Height;
            string ticks = StringTable.GetString0();
            string labels = StringTable.GetString0();
            System.Drawing.Font font = new System.Drawing.Font(Theme.FontFamilyName, Theme.FontSizeMedium, System.Drawing.FontStyle.Regular);
            // A tiny bitmap exists only to supply a Graphics object, so that GetMiddleCenterAnchor
            // can measure label text. It is disposed after the loop.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(2, 2);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
            for (int i = 0; i < tickTotal; i++)
            {
                // Label value for tick i is i / MinorPerMajor, scaled and then offset, so tick 35
                // with the defaults reads 7.
                float value = (float)i / (float)MinorPerMajor * ScaleFactor + StartValue;
                float angle = StartAngle + (float)i * angleStep;
                float outerX = System.Convert.ToSingle(centerX - System.Math.Cos(angle) * (double)radius);
                float outerY = System.Convert.ToSingle(centerY - System.Math.Sin(angle) * (double)radius);
                float tickLength = i % MinorPerMajor == 0 ? (TickLengths[0] * 1.4f) : TickLengths[0];
                float innerX = System.Convert.ToSingle(outerX - System.Math.Cos(angle) * (double)tickLength);
                float innerY = System.Convert.ToSingle(outerY - System.Math.Sin(angle) * (double)tickLength);
                if (i % MinorPerMajor == 0)
                {
                    float labelOffset = Theme.FontSizeMedium;
                    float labelX = System.Convert.ToSingle(innerX - System.Math.Cos(angle) * (double)labelOffset);
                    float labelY = System.Convert.ToSingle(innerY - System.Math.Sin(angle) * (double)labelOffset);
                    System.Drawing.PointF anchor = GetMiddleCenterAnchor(value.ToString() ?? StringTable.GetString0(), labelX, labelY, font, graphics);
                    labels += string.Format(StringTable.jxb(), value, DefaultUnit, anchor.X, anchor.Y, Theme.FontFamilyName, labelOffset, -90f + angle * 180f / (float)System.Math.PI, labelX, labelY);
                }
                ticks += string.Format(StringTable.jvk(), outerX, outerY, innerX, innerY);
            }
            graphics.Dispose();
            bitmap.Dispose();
            return string.Format(StringTable.jvo(), ticks, DefaultUnit, DefaultScale, labels);
        }

        public override int TickCount()
        {
            return TotalDivisions;
        }

        /// <summary>
        /// Width and height are ignored. The step index maps to an angle that is clamped to the
        /// arc, so step 300 of 250 pins the needle at EndAngle and a negative step pins it at
        /// StartAngle. Each call gives the needle a new rotation matrix about the pivot, which
        /// replaces its previous transform.
        /// </summary>
        public override void Refresh(int width, int height)
        {
            float angle = StartAngle + StepAngle * (float)StepIndex;
            angle = System.Math.Max(System.Math.Min(EndAngle, angle), StartAngle);
            float degrees = System.Convert.ToSingle(180.0 * ((double)angle + 4.71238898038469) / System.Math.PI);
            SvgElement needle = Drawing.registry.GetElement(StringTable.jxc());
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            matrix.RotateAt(degrees, new System.Drawing.PointF(PivotX, PivotY));
            needle.Attributes.Transform = matrix;
        }

        /// <summary>
        /// Draws an index below TickCount and snaps the reading by mode. Mode 1 truncates to a
        /// whole number. Mode 2 floors to a multiple of 0.2 and moves whole numbers up by 0.2. Mode
        /// 3 floors to a multiple of 0.1. Other modes leave the reading unsnapped, and the result
        /// is capped at the reading of the last step. With the defaults, index 137 gives 5.48,
        /// which mode 1 makes 5 and modes 2 and 3 make 5.4. Index 126 gives 5.04, which mode 2
        /// floors to 5 and then moves to 5.2.
        /// </summary>
        public override float PickRandomReading(int mode = 1, int digits = 3)
        {
            int index = System.Convert.ToInt32(random.Next(0, TickCount()));
            float maxReading = StepSize * TickCount() + StartValue;
            float reading = StepSize * index + StartValue;
            switch (mode)
            {
                case 1:
                    reading = (int)reading;
                    break;
                case 2:
                    reading = (float)System.Math.Floor(reading / 0.2f) * 0.2f;
                    if (reading == (float)(int)reading)
                    {
                        reading += 0.2f;
                    }
                    break;
                case 3:
                    reading = (float)System.Math.Floor(reading / 0.1f) * 0.1f;
                    break;
            }
            return System.Math.Min(reading, maxReading);
        }
    }

    /// <summary>
    /// Meter identical to MeterScaleBase except for the table string it uses as scale text and unit
    /// label.
    /// </summary>
    class MeterScaleAlternate : MeterScaleBase
    {
        public MeterScaleAlternate(SvgDocument document, int majorDivisions = 10, int minorPerMajor = 5, int subdivisionsPerTick = 1, float scaleFactor = 1f)
            : base(document, StringTable.jvq(), majorDivisions, minorPerMajor, subdivisionsPerTick, scaleFactor)
        {
        }
    }

    /// <summary>
    /// Meter identical to MeterScaleBase except for the table string it uses as scale text and unit
    /// label.
    /// </summary>
    class MeterScaleCompact : MeterScaleBase
    {
        public MeterScaleCompact(SvgDocument document, int majorDivisions = 10, int minorPerMajor = 5, int subdivisionsPerTick = 1, float scaleFactor = 1f)
            : base(document, StringTable.GetString126(), majorDivisions, minorPerMajor, subdivisionsPerTick, scaleFactor)
        {
        }
    }
}
