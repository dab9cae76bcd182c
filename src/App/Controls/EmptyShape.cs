using Controls;
using System.Drawing.Drawing2D;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Definitions (defs), holds elements that are only referenced, draws nothing
    /// 定义, 不绘制
    /// </summary>
    class EmptyShape:SvgElement
    {
        public EmptyShape(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {
            // Turned off so this element is not drawn in the normal pass.
            RenderEnabled = false;
        }

        public override GraphicsPath BuildPath()
        {
            // Returns an empty path rather than null, so callers always get a usable path with no
            // figures.
            return new GraphicsPath();
        }
    }
}
