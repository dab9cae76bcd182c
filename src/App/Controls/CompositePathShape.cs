/*
 * Represents an SVG clip path that is never drawn itself and acts only as a definition. ToRegion
 * unions its children's transformed paths into a clipping region, and BuildPath joins their
 * untransformed paths.
 */
using Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Clip path (clipPath), the union of its child shapes, not drawn itself
    /// 剪切路径
    /// </summary>
    class CompositePathShape:SvgElement
    {
        public CompositePathShape(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {
            IsDefinition = true;
            RenderEnabled = false;
        }

        public Region ToRegion()
        {
            Region region = new Region();
            // A new Region is infinite, so it must be emptied before the unions.
            region.MakeEmpty();
            foreach (SvgElement svgItem in Children)
            {
                GraphicsPath gpsItem = svgItem.GetTransformedPath();
                // Each child's path is disposed right after use; only the region is returned to
                // the caller, who must dispose it.
                region.Union(gpsItem);
                gpsItem.Dispose();
            }

            return region;
        }

        public override GraphicsPath BuildPath()
        {
            GraphicsPath gps = new GraphicsPath();
            foreach (SvgElement svgItem in Children)
            {
                GraphicsPath gpsItem = svgItem.BuildPath();
                // Children with no points are skipped, and connect=false keeps each child's
                // figures separate.
                if (gpsItem.PointCount > 0)
                {
                    gps.AddPath(gpsItem, false);
                }

                gpsItem.Dispose();
            }

            return gps;
        }
    }
}
