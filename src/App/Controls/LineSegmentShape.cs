/*
 * Represents an SVG line from (X1, Y1) to (X2, Y2). It draws only a stroke, since a line encloses
 * no area to fill.
 */
using Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Path fragments of the line
    /// 画图片段 直线
    /// </summary>
    class LineSegmentShape:SvgElement
    {
        public LineSegmentShape(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {

        }

        public override void RenderContent(Graphics g)
        {
            // Without a stroke nothing is drawn.
            if (HasStroke())
            {
                Pen strokePen = CreateStrokePen();
                g.DrawLine(strokePen, Attributes.X1, Attributes.Y1, Attributes.X2, Attributes.Y2);
                strokePen.Dispose();
            }
        }

        public override GraphicsPath BuildPath()
        {
            GraphicsPath gps = new GraphicsPath();
            // The single segment is what CompositePathShape.BuildPath adds when a line is a child
            // of a clip path.
            gps.AddLine(Attributes.X1, Attributes.Y1, Attributes.X2, Attributes.Y2);

            return gps;
        }
    }
}
