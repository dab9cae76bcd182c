using Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Path fragments of the circle
    /// 画图片段 圆
    /// </summary>
    class CircleShape:SvgElement
    {
        public CircleShape(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {

        }

        public RectangleF GetRect()
        {
            return new RectangleF(Attributes.CenterX - Attributes.Radius, Attributes.CenterY - Attributes.Radius, Attributes.Radius * 2, Attributes.Radius * 2);
        }

        public override void RenderContent(Graphics g)
        {
            RectangleF rf = GetRect();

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
            GraphicsPath gps = new GraphicsPath();
            gps.AddEllipse(GetRect());

            return gps;
        }
    }
}
