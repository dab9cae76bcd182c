/*
 * Represents an SVG ellipse. It derives the bounding rectangle from the centre and the two radii
 * and uses it for drawing, bounds and path. CircleShape overrides GetRect to use a single radius.
 */
using Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Path fragments of the ellipse
    /// 画图片段 椭圆
    /// </summary>
    class EllipseShape:SvgElement
    {
        public EllipseShape(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {

        }

        public virtual RectangleF GetRect()
        {
            // Example: centre x 50 with radius x 20 gives a left edge of 30 and a width of 40.
            return new RectangleF(Attributes.CenterX - Attributes.RadiusX, Attributes.CenterY - Attributes.RadiusY, Attributes.RadiusX * 2, Attributes.RadiusY * 2);
        }

        public override void RenderContent(Graphics g)
        {
            RectangleF rf = GetRect();

            // Fill is drawn before stroke so the outline stays on top.
            if (HasFill())
            {
                Brush brush = FillBrush();
                g.FillEllipse(brush, rf);
                brush.Dispose();
            }

            if (HasStroke())
            {
                Pen strokePen = CreateStrokePen();
                g.DrawEllipse(strokePen, rf);
                strokePen.Dispose();
            }
        }

        public override RectangleF GetBounds2()
        {
            return GetRect();
        }

        public override GraphicsPath BuildPath()
        {
            // The path uses the same rectangle as the drawing, so clip regions built from it match
            // the visible shape.
            GraphicsPath gps = new GraphicsPath();
            gps.AddEllipse(GetRect());

            return gps;
        }
    }
}
