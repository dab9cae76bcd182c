/*
 * Radial gradient paint server: builds a path-gradient brush over an ellipse filling the first
 * rectangle, with colors from its stop children, optionally joined with those of a referenced
 * gradient, and a center offset from the chosen rectangle's corner.
 */
using Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Xml.Linq;
using App.Controls;
using System.Drawing.Drawing2D;
using App.Text;

namespace App.Experiments
{
    class RadialGradient:SvgPaintServer
    {
        public RadialGradient(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {

        }

        public override Brush CreateBrush(RectangleF rf1, RectangleF rf2, SvgProperties properties=null)
        {
            List<SvgElement> subItems = new List<SvgElement>();

            if (!string.IsNullOrEmpty(Attributes.Href))
            {
                // The first character of the reference is dropped before lookup; the referenced
                // gradient's stops come first, then this element's own.
                SvgElement rad = Document.GetElement(Attributes.Href.Substring(1));
                subItems.AddRange(rad.Children);
                subItems.AddRange(this.Children);

                // Attributes set here override the referenced ones, and the merged set replaces
                // this element's attributes for later calls.
                SvgProperties merged = rad.Attributes.Clone();
                merged.CopyAttributesFrom(Attributes);
                Attributes = merged;
            }
            else
            {
                subItems = this.Children;
            }             
            
            RectangleF rfTmp = rf1;
            // When the gradient units equal the compared string, the second rectangle is the base
            // for the center; otherwise the first.
            if (!string.IsNullOrEmpty(Attributes.GradientUnits) && Attributes.GradientUnits.Equals(StringTable.jza()))
            {
                rfTmp = rf2;
            }

            float cx = rfTmp.X + Attributes.CenterX;
            float cy = rfTmp.Y + Attributes.CenterY;
            GraphicsPath gps = new GraphicsPath();
            gps.AddEllipse(rf1);
            
            PathGradientBrush pgb = new PathGradientBrush(gps);
            //Set the location of focus
            pgb.FocusScales = new PointF(0, 0);

            int num = subItems.Count;
            ColorBlend cb = new ColorBlend(num);
            Color[] colors = new Color[num];
            float[] floats = new float[num];
            for (int i = 0; i < num; i++)
            {
                // Every child is cast to Stop, so any other child type throws
                // InvalidCastException.
                Stop gradientStop = (Stop)subItems[i];
                colors[i] = gradientStop.GetColor(properties);
                // The first and last offsets are forced to 0 and 1; they are later flipped around
                // 1 and reversed with the colors, so offsets 0, 0.3, 1 become positions 0, 0.7, 1,
                // because blend position 0 is the edge and 1 the center.
                floats[i] = (i == 0 ? 0 : (i == (num-1) ? 1 : gradientStop.Attributes.Offset));
            }

            // With fewer than two stops no colors, blend or center point are assigned.
            if (num > 1)
            {
                cb.Colors = Enumerable.Reverse(colors).ToArray();
                cb.Positions = floats.Select(f => 1 - f).Reverse().ToArray();
                pgb.InterpolationColors = cb;
                //The default color location is outside
                pgb.SurroundColors = colors;
                //The color location of the center of the circle is center
                pgb.CenterColor = colors[0];
                pgb.CenterPoint = new PointF(cx, cy);
            }


            if (Attributes.GradientTransform != null)
            {
                pgb.MultiplyTransform(Attributes.GradientTransform, MatrixOrder.Append);
            }

            pgb.WrapMode = WrapMode.TileFlipXY;

            return pgb;
        }
    }
}
