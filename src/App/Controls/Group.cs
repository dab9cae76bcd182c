/*
 * Group element that draws nothing of its own: rendering its content renders each child in order,
 * and its own path is empty, so the children's outlines are not part of it.
 */
using Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Group
    /// 组合
    /// </summary>
    class Group:SvgElement
    {
        public Group(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {
            RenderEnabled = false;
        }

        public override void RenderContent(Graphics g)
        {
            foreach (SvgElement svgItem in Children)
            {
                svgItem.Render(g);
            }
        }

        public override GraphicsPath BuildPath()
        {
            return new GraphicsPath();
        }   
    }
}
