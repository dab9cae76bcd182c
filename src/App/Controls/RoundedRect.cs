/*
 * Rectangle element: rendering draws an outline with corner radii built from x, y, width, height
 * and the two radii, while bounds and BuildPath use the plain rectangle without rounding.
 */
using Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;


namespace App.Controls
{
    /// <summary>
    /// Path fragments of the rectangle, optionally with rounded corners
    /// 画图片段 矩形
    /// </summary>
    class RoundedRect:SvgElement
    {
        public RoundedRect(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {

        }

        public RectangleF GetRect()
        {
            return new RectangleF(Attributes.X, Attributes.Y, Attributes.Width, Attributes.Height);
        }

        public GraphicsPath CreateRoundedPath()
        {
            float x = Attributes.X;
            float y = Attributes.Y;
            float rx = Attributes.RadiusX;
            float ry = Attributes.RadiusY;
            // A radius given on one axis only is copied to the other, e.g. rx 0 and ry 5 become 5
            // and 5; when both are zero both stay zero.
            if (rx == 0 && ry > 0)
            {
                rx = ry;
            }
            else if (ry == 0 && rx > 0)
            {
                ry = rx;
            }

            float wid = Attributes.Width;
            float hei = Attributes.Height;
            return GraphicsExtensions.RoundedRectanglePath(x, y, wid, hei, rx, ry);
        }

        public override void RenderContent(Graphics g)
        {
            // One path serves both fill and stroke and is disposed once both have drawn.
            GraphicsPath gps = CreateRoundedPath();

            if (HasFill())
            {
                Brush brush = FillBrush();
                g.FillPath(brush, gps);
                brush.Dispose();
            }

            if (HasStroke())
            {
                Pen strokePen = CreateStrokePen();
                g.DrawPath(strokePen, gps);
                strokePen.Dispose();
            }

            gps.Dispose(); 
        }

        public override RectangleF GetBounds2()
        {
            // The attribute rectangle is returned as is, so rounded corners do not shrink the
            // bounds.
            return GetRect();
        }

        public override GraphicsPath BuildPath()
        {
            GraphicsPath gps = new GraphicsPath();
            gps.AddRectangle(GetRect());
            gps.CloseFigure();

            return gps;
        }
    }
}
