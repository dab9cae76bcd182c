using Controls;
using System.Drawing;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Path fragments of the circle: an ellipse with one radius
    /// 画图片段 圆
    /// </summary>
    class CircleShape:EllipseShape
    {
        public CircleShape(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {

        }

        /// <summary>
        /// Uses the single Radius on both axes. For a centre of (10, 10) and radius 5 the rect is
        /// (5, 5, 10, 10).
        /// </summary>
        public override RectangleF GetRect()
        {
            return new RectangleF(Attributes.CenterX - Attributes.Radius, Attributes.CenterY - Attributes.Radius, Attributes.Radius * 2, Attributes.Radius * 2);
        }
    }
}
