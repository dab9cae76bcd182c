/*
 * Keeps the shared state and helpers of a stepped measuring scale drawn on an SVG document. A
 * reading is held as an integer step index and turned into a value through StepSize and
 * StartValue. Subclasses supply Refresh, which redraws the document for the current step, and
 * TickCount, which bounds the step range. Each RenderBitmap overload calls Refresh before
 * rasterizing, so the bitmap it returns reflects the current step. Static helpers measure text for
 * placing labels, build random identifiers, convert angles and round readings for display, and all
 * scales share one Random instance.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using App.Text;
using Controls;

namespace App.Controls
{
    abstract class ScaleBase
    {
        protected string UnitLabel = StringTable.GetString0();

        /// <summary>
        /// Smallest meaningful change in a reading, exposed through Resolution; the subclasses
        /// below replace this default with 0.02.
        /// </summary>
        protected float Precision = 0.0000001f;

        /// <summary>
        /// Document that a subclass measures, adds elements to and redraws; exposed as Canvas.
        /// </summary>
        protected SvgDocument Drawing;

        protected float StepSize;

        /// <summary>
        /// Position of the reading in steps. It is not clamped here, so each Refresh implementation
        /// decides how an out-of-range index is drawn.
        /// </summary>
        protected int StepIndex;

        protected float StepAngle;

        protected float StartValue;

        public const string ScaleKey = "scale";

        public const string SubdivisionKey = "subdivision";

        public const string MaxReadingKey = "max_reading";

        public const string DivisionKey = "division";

        public const string StartValueKey = "start_value";

        public const string UnitKey = "unit";

        public const string ReadingUnitKey = "reading_unit";

        public const string StepReadingKey = "step_reading";

        public const string AccelerationKey = "acceleration";

        public const string NoneKey = "none";

        public static float DefaultScale = 1.0f;

        public static string DefaultUnit = StringTable.ixz();

        /// <summary>
        /// One generator shared by every scale instance, used both for random group ids and for
        /// random readings.
        /// </summary>
        protected static Random random = new Random();

        public abstract void Refresh(int width, int height);

        public abstract int TickCount();

        public SvgDocument Canvas
        {
            get { return Drawing; }
        }

        public float Resolution
        {
            get { return Precision; }
        }

        public virtual void ApplyOptions(Dictionary<string, object> options)
        {
        }

        public string Unit
        {
            get { return UnitLabel; }
        }

        public float CurrentValue
        {
            get { return StepSize * StepIndex + StartValue; }
            // Converts a value back to the nearest step. Convert.ToInt32 rounds halves to even,
            // and StepSize must be nonzero, otherwise the division gives infinity or NaN and the
            // conversion throws. With StepSize 0.04 and StartValue 0, setting 1.0 stores step 25.
            set { StepIndex = Convert.ToInt32((value - StartValue) / StepSize); }
        }

        public int CurrentStep
        {
            get { return StepIndex; }
            set { StepIndex = value; }
        }

        /// <summary>
        /// Redraws at a fixed 500 by 500 size for callers that have no target size.
        /// </summary>
        public void RefreshDefault()
        {
            Refresh(500, 500);
        }

        public virtual string DisplayText()
        {
            // Uses the automatic precision of RoundForDisplay, so 12.3456 is shown as 12.35,
            // followed by the separator string and the unit label.
            return RoundForDisplay(CurrentValue, -1).ToString() + StringTable.GetString45() + UnitLabel;
        }

        public virtual Bitmap RenderBitmap(int width, int height)
        {
            Refresh(width, height);
            return Drawing.CreateBitmap(width, height);
        }

        public virtual Bitmap RenderBitmap(int width, int height, ContentAlignment alignment)
        {
            Refresh(width, height);
            return Drawing.CreateSizedBitmap(width, height, alignment, null, false);
        }

        public virtual Bitmap RenderBitmap(int width, int height, int shadowX, int shadowY, float shadowBlur, float shadowOpacity, Color shadowColor, ContentAlignment alignment)
        {
            Refresh(width, height);
            return Drawing.CreateShadowBitmap(width, height, shadowX, shadowY, shadowBlur, shadowOpacity, shadowColor, alignment, null, false);
        }

        /// <summary>
        /// Delegates to the virtual two-argument overload, so a subclass override of RenderBitmap
        /// applies here too.
        /// </summary>
        public virtual Bitmap RenderImage(int width, int height)
        {
            return RenderBitmap(width, height);
        }

        public virtual int MinorTickCount()
        {
            return 1;
        }

        public virtual int MajorTickCount()
        {
            return 10;
        }

        /// <summary>
        /// Fits the drawing to the size of the bounds first. It then prepends a translation to the
        /// root element's transform, which moves the fitted drawing to the bounds' top-left corner.
        /// </summary>
        public void RenderInBounds(RectangleF bounds, ContentAlignment alignment)
        {
            SvgElement root = Drawing.GetRootElement();
            Drawing.RenderFitted(bounds.Width, bounds.Height, alignment);
            Matrix matrix = new Matrix();
            matrix.Translate(bounds.X, bounds.Y);
            root.Attributes.PrependTransform(matrix);
            matrix.Dispose();
        }

        /// <summary>
        /// Each anchor helper measures the text with the typographic format at the origin. It
        /// returns (x, y) shifted left by all or half of the measured width and down by all or half
        /// of the measured height, as the helper's name says.
        /// </summary>
        public static PointF GetTopCenterAnchor(string text, float x, float y, Font font, Graphics graphics)
        {
            SizeF size = graphics.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);
            return new PointF(x - size.Width / 2.0f, y);
        }

        public static PointF GetBottomCenterAnchor(string text, float x, float y, Font font, Graphics graphics)
        {
            SizeF size = graphics.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);
            return new PointF(x - size.Width / 2.0f, y + size.Height);
        }

        public static PointF GetBottomLeftAnchor(string text, float x, float y, Font font, Graphics graphics)
        {
            SizeF size = graphics.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);
            return new PointF(x, y + size.Height);
        }

        /// <summary>
        /// Needs no measurement, so the point is returned unchanged.
        /// </summary>
        public static PointF GetTopLeftAnchor(string text, float x, float y, Font font, Graphics graphics)
        {
            return new PointF(x, y);
        }

        public static PointF GetBottomRightAnchor(string text, float x, float y, Font font, Graphics graphics)
        {
            SizeF size = graphics.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);
            return new PointF(x - size.Width, y + size.Height);
        }

        public static PointF GetTopRightAnchor(string text, float x, float y, Font font, Graphics graphics)
        {
            SizeF size = graphics.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);
            return new PointF(x - size.Width, y);
        }

        public static PointF GetMiddleCenterAnchor(string text, float x, float y, Font font, Graphics graphics)
        {
            SizeF size = graphics.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);
            return new PointF(x - size.Width / 2.0f, y + size.Height / 2.0f);
        }

        public static PointF GetMiddleLeftAnchor(string text, float x, float y, Font font, Graphics graphics)
        {
            SizeF size = graphics.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);
            return new PointF(x, y + size.Height / 2.0f);
        }

        public static PointF GetMiddleRightAnchor(string text, float x, float y, Font font, Graphics graphics)
        {
            SizeF size = graphics.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);
            return new PointF(x - size.Width, y + size.Height / 2.0f);
        }

        /// <summary>
        /// Appends the given number of random capital letters to the table string. The character
        /// codes run from 65 to 90 because Next excludes its upper bound. The result names
        /// generated SVG groups.
        /// </summary>
        public static string RandomLetters(int length = 20)
        {
            string text = StringTable.GetString0();
            for (int i = 0; i < length; i++)
            {
                text += ((char)random.Next(65, 91)).ToString();
            }
            return text;
        }

        protected static float ToRadians(float degrees)
        {
            return (float)(System.Math.PI * degrees / 180.0);
        }

        protected static float ToDegrees(float radians)
        {
            return (float)(180.0f * radians / System.Math.PI);
        }

        /// <summary>
        /// A non-negative digits value rounds to exactly that many places. Otherwise the number of
        /// places grows as the magnitude shrinks, from 1 place at 100 or more to 5 places below
        /// 0.05. So 123.456 becomes 123.5 and 3.14159 becomes 3.142. Math.Round rounds midpoints to
        /// even.
        /// </summary>
        public static float RoundForDisplay(double value, int digits = -1)
        {
            if (digits >= 0)
            {
                return Convert.ToSingle(System.Math.Round(value, digits));
            }
            double magnitude = System.Math.Abs(value);
            if (magnitude >= 100.0)
            {
                return Convert.ToSingle(System.Math.Round(value, 1));
            }
            if (magnitude >= 10.0)
            {
                return Convert.ToSingle(System.Math.Round(value, 2));
            }
            if (magnitude >= 1.0)
            {
                return Convert.ToSingle(System.Math.Round(value, 3));
            }
            if (magnitude >= 0.05)
            {
                return Convert.ToSingle(System.Math.Round(value, 4));
            }
            return Convert.ToSingle(System.Math.Round(value, 5));
        }

        /// <summary>
        /// Picks a step index from 0 to TickCount inclusive, because Next excludes its upper bound
        /// and one is added to it. The mode and digits arguments are ignored here.
        /// </summary>
        public virtual float PickRandomReading(int mode = 1, int digits = 3)
        {
            int index = random.Next(0, TickCount() + 1);
            return StepSize * index + StartValue;
        }
    }
}
