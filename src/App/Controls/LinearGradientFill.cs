/*
 * Turns an SVG linear gradient into a GDI+ brush. When Href is set, it first merges the referenced
 * gradient's stops and attributes with its own. It then places the start and end points in user
 * space or relative to the element bounds rf1, maps each stop to a colour and position, and
 * applies the gradient transform.
 */
using Controls;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;
using App.Text;

namespace App.Controls
{
    /// <summary>
    /// Linear gradient (linearGradient) from (x1,y1) to (x2,y2)
    /// 线性渐变
    /// </summary>
    class LinearGradientFill:SvgPaintServer
    {
        public LinearGradientFill(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {

        }

        public override Brush CreateBrush(RectangleF rf1, RectangleF rf2, SvgProperties properties = null)
        {
            List<SvgElement> subItems = new List<SvgElement>();

            if (!string.IsNullOrEmpty(Attributes.Href))
            {
                // Drops the leading fragment marker of the reference to look up the referenced
                // element by id.
                SvgElement lin = Document.GetElement(Attributes.Href.Substring(1));
                subItems.AddRange(lin.Children);
                // The referenced gradient's stops come first, followed by this element's own
                // stops.
                subItems.AddRange(this.Children);

                SvgProperties merged = lin.Attributes.Clone();
                // This element's own attributes override the referenced ones, and Attributes is
                // replaced by the merged copy.
                merged.CopyAttributesFrom(Attributes);
                Attributes = merged;
            }
            else
            {
                subItems = this.Children;
            }

            PointF start;
            PointF end;
            if (!string.IsNullOrEmpty(Attributes.GradientUnits) && Attributes.GradientUnits.Equals(StringTable.jza()))
            {
                //User space: the coordinates are points of the drawing
                start = new PointF(Attributes.X1, Attributes.Y1);
                end = new PointF(Attributes.X2, Attributes.Y2);
            }
            else
            {
                //Bounding box: the coordinates are fractions (or percentages) of the element bounds, default left to right
                bool horizontal = Attributes.X1 == 0 && Attributes.X2 == 0 && Attributes.Y1 == 0 && Attributes.Y2 == 0;
                start = new PointF(rf1.X + Fraction(StringTable.GetString135(), Attributes.X1) * rf1.Width, rf1.Y + Fraction(StringTable.GetString137(), Attributes.Y1) * rf1.Height);
                end = new PointF(rf1.X + (horizontal ? 1 : Fraction(StringTable.GetString136(), Attributes.X2)) * rf1.Width, rf1.Y + Fraction(StringTable.GetString138(), Attributes.Y2) * rf1.Height);
            }

            int num = subItems.Count;
            Color[] colors = new Color[num];
            float[] floats = new float[num];
            for (int i = 0; i < num; i++)
            {
                // Every child must be a Stop, or the cast throws.
                Stop gradientStop = (Stop)subItems[i];
                colors[i] = gradientStop.GetColor(properties);
                // The first position is forced to 0 and the last to 1, as ColorBlend requires.
                // Middle offsets are read as percentages when the unit is a percentage. Example:
                // offsets 0.2, 50 % and 0.9 become 0, 0.5 and 1.
                floats[i] = (i == 0 ? 0 : (i == (num - 1) ? 1 : gradientStop.Attributes.IsNoneValue(StringTable.GetString151()) ? gradientStop.Attributes.Offset / 100 : gradientStop.Attributes.Offset));
            }

            LinearGradientBrush lgb = new LinearGradientBrush(start, end, colors[0], colors[num - 1]);
            if (num > 1)
            {
                // With a single stop the two-colour brush above already fills with that colour.
                ColorBlend cb = new ColorBlend(num);
                cb.Colors = colors;
                cb.Positions = floats;
                lgb.InterpolationColors = cb;
            }

            if (Attributes.GradientTransform != null)
            {
                // Append applies the gradient transform after the brush's own mapping.
                lgb.MultiplyTransform(Attributes.GradientTransform, MatrixOrder.Append);
            }

            // Outside the start–end span the gradient repeats mirrored instead of being clamped.
            lgb.WrapMode = WrapMode.TileFlipXY;

            return lgb;
        }

        private float Fraction(string name, float value)
        {
            //A percentage unit gives a fraction of the bounds
            return Attributes.IsNoneValue(name) ? value / 100 : value;
        }
    }
}
