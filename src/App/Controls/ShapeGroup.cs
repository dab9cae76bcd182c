/*
 * Treats a group element as the union of its children. Drawing renders each child in list order.
 * BuildPath merges the children's outlines into one new GraphicsPath, each outline first moved by
 * that child's own transform.
 */
using Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Group of shapes (g)
    /// 组合图形
    /// </summary>
    class ShapeGroup:SvgElement
    {
        public ShapeGroup(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {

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
            GraphicsPath gps = new GraphicsPath();
            foreach (SvgElement svgItem in Children)
            {
                // Nulls and style, defs, clip-path and definition nodes add no outline to the
                // group.
                if (svgItem != null && !svgItem.IsStyleTag && !svgItem.IsDefsTag && !svgItem.IsClipPathTag && !svgItem.IsDefinitionNode)
                {
                    GraphicsPath gpsItem = svgItem.BuildPath();
                    //The own transform of the child places it in the group
                    if (svgItem.Attributes.Transform != null)
                    {
                        gpsItem.Transform(svgItem.Attributes.Transform);
                    }
                    if (gpsItem.PointCount > 0)
                    {
                        // connect is false, so each child stays a separate figure instead of being
                        // joined to the previous one's last point.
                        gps.AddPath(gpsItem, false);
                    }

                    // AddPath has already copied the child's figures, so its path is freed here;
                    // the returned path belongs to the caller.
                    gpsItem.Dispose();
                }
            }

            return gps;
        }
    }
}
