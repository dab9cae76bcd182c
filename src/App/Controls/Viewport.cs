/*
 * Root viewport element: a zero width or height is replaced by the matching view box size at
 * construction, rendering draws each child in order, bounds are that size at the origin, and the
 * path combines the outlines of the children that draw.
 */
using Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Viewport
    /// </summary>
    class Viewport : SvgElement
    {
        public Viewport(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {
            InitSize();
        }

        private void InitSize()
        {
            // E.g. width 0 with a view box 200 wide gives width 200; a nonzero width is kept even
            // if it differs from the view box.
            if (Attributes.Width == 0)
            {
                Attributes.Width = Attributes.ViewBox.Width;
            }

            if (Attributes.Height == 0)
            {
                Attributes.Height = Attributes.ViewBox.Height;
            }
        }

        public override void RenderContent(Graphics g)
        {
            foreach (SvgElement svgItem in Children)
            {
                svgItem.Render(g);
            }
        }

        public override RectangleF GetBounds2()
        {
            return new RectangleF(0, 0, Attributes.Width, Attributes.Height); 
        }

        public override GraphicsPath BuildPath()
        {
            GraphicsPath gps = new GraphicsPath();
            foreach (SvgElement svgItem in Children)
            {
                // Children that are null or flagged by any of these four properties are left out;
                // empty child paths are not appended, and each child path built here is disposed
                // after copying.
                if (svgItem!=null && !svgItem.IsStyleTag && !svgItem.IsDefsTag && !svgItem.IsClipPathTag && !svgItem.IsDefinitionNode)
                {
                    GraphicsPath gpsItem = svgItem.BuildPath();
                    if (gpsItem.PointCount > 0)
                    {
                        gps.AddPath(gpsItem, false);
                    }

                    gpsItem.Dispose(); 
                }
            }

            return gps;
        }   
    }
}
