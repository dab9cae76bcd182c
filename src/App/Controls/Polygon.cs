/*
 * Polygon element: turns the flat coordinate list from the attributes into points, fills and then
 * strokes the closed shape, and takes its bounds from a freshly built closed path that is disposed
 * after measuring.
 */
using Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Path fragments of the Polygon diagram
    /// 画图片段 Polygon
    /// </summary>
    class Polygon:SvgElement
    {
        public Polygon(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {

        }

        public PointF[] GetPolygonPoints()
        {
            int num = Attributes.Points.Length;
            // Numbers pair up as x,y, and integer halving drops an odd trailing number: 7 numbers
            // give 3 points, and num is reset to 6 so the loop never reads past the last full
            // pair.
            PointF[] pfs = new PointF[num / 2];
            int cnt = 0;
            num = pfs.Length * 2;
            for (int i = 0; i < num; i += 2)
            {
                pfs[cnt] = new PointF(Attributes.Points[i], Attributes.Points[i + 1]);
                cnt++;
            }

            return pfs;
        }

        public override void RenderContent(Graphics g)
        {
            PointF[] pfs = GetPolygonPoints();

            // Fill is painted before the stroke so the outline stays on top of the interior.
            if (HasFill())
            {
                Brush brush = FillBrush();
                g.FillPolygon(brush, pfs);
                brush.Dispose();
            }

            if (HasStroke())
            {
                Pen strokePen = CreateStrokePen();
                g.DrawPolygon(strokePen, pfs);
                strokePen.Dispose();
            }
        }

        public override RectangleF GetBounds2()
        {
            GraphicsPath gps = BuildPath();
            RectangleF rf = gps.GetBounds();
            gps.Dispose();
            return rf;
        }

        public override GraphicsPath BuildPath()
        {
            GraphicsPath gps = new GraphicsPath();
            gps.AddLines(GetPolygonPoints());
            gps.CloseFigure();

            return gps;
        }
    }
}
