/*
 * Builds a closed GDI+ path for a rectangle with elliptical corners, or a plain rectangle when
 * either corner radius is zero or negative.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace Controls
{
    public static class GraphicsExtensions
    {
        public static GraphicsPath RoundedRectanglePath(float x, float y, float width, float height, float cornerRadiusX, float cornerRadiusY)
        {
            GraphicsPath res = new GraphicsPath();
            if (cornerRadiusX <= 0.0f || cornerRadiusY <= 0.0f)
            {
                res.AddRectangle(new RectangleF(x, y, width, height));
                return res;
            }

            else
            {
                // Each corner arc sits in a box twice the radius in each direction. For x 0, y 0,
                // width 100, height 50 and radii 10 and 5, the boxes start at (0,0), (80,0),
                // (80,40) and (0,40), traced clockwise. GraphicsPath joins consecutive arcs with
                // straight edges, and CloseFigure adds the last edge.
                var widthX = cornerRadiusX * 2;
                var widthY = cornerRadiusY * 2;
                var rect = new RectangleF(x, y, widthX, widthY);
                //左上角
                res.AddArc(rect, 180, 90);
                //右上角
                rect.X = x + width - widthX;
                res.AddArc(rect, 270, 90);
                //右下角
                rect.Y = y + height - widthY;
                res.AddArc(rect, 0, 90);
                //左下角
                rect.X = x;
                res.AddArc(rect, 90, 90);
                res.CloseFigure();
                return res;
            }
        }

    }
}
