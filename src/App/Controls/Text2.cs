/*
 * Text element: when it has child elements, rendering, path building and bounds all defer to them;
 * otherwise it draws its own string with a font and origin taken from its computed styles. Styles
 * are computed the first time any of these needs them. The origin is the y attribute minus the
 * measured text height, so y marks the bottom of the text box.
 */
using Controls;
using System;
using System.Drawing;
using System.Xml.Linq;
using System.Drawing.Drawing2D;
using App.Text;

namespace App.Controls
{
    /// <summary>
    /// Text
    /// 文本
    /// </summary>
    partial class Text2:SvgElement
    {
        public Text2(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {
            // myText starts from a fixed string and is replaced by the element's text only when
            // there are no children, so an element with children keeps that starting value.
            myText = StringTable.GetString0();
            //Consider <text>text</text>
            if (Children.Count == 0)
            {
                myText = xElement.Value.ToString();
            }
        }

        public Font GetFont()
        {
            if (ComputedAttributes == null)
            {
                ComputeStyles(true);
            }

            return ComputedAttributes.CreateFont();
        }

        public PointF GetTextOrigin()
        {
            if (ComputedAttributes == null)
            {
                ComputeStyles(true);
            }

            SizeF sf = ComputedAttributes.MeasureText(myText);
            // E.g. y 100 with a measured height of 16 puts the top of the text box at 84.
            return new PointF(ComputedAttributes.X, ComputedAttributes.Y - sf.Height);
        }

        public override void RenderContent(Graphics g)
        {
            if (Children.Count > 0)
            {
                foreach (SvgElement subElement in Children)
                {
                    subElement.Render(g);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(myText))
                {
                    return;
                }
                           
                try
                {
                    Font f = GetFont();
                    Brush b = FillBrush();
                    g.DrawString(myText, f, b, GetTextOrigin(), StringFormat.GenericTypographic);
                    f.Dispose();
                    b.Dispose();
                }
                //Ignore drawing errors caused by an invalid font
                catch (Exception)
                { }
            }
        }

        public override RectangleF GetBounds2()
        {
            if (ComputedAttributes == null)
            {
                ComputeStyles(true);
            }
            
            if (Children.Count > 0)
            {
                // With children, the bounds are those of their combined outlines.
                return BuildPath().GetBounds(); 
            }

            // A leaf with empty text reports an empty rectangle at the origin.
            if (myText.Length == 0)
            {
                return new RectangleF();
            }

            SizeF sf = ComputedAttributes.MeasureText(myText);
            return new RectangleF(GetTextOrigin(), sf);
        }

        public override GraphicsPath BuildPath()
        {
            GraphicsPath gps = new GraphicsPath();
            if (Children.Count == 0)
            {
                if (string.IsNullOrEmpty(myText))
                {
                    return gps;
                }

                Font f = GetFont();
                // The text is added as an outline using the font's family and size, style 0, and
                // the same origin and format used for drawing.
                gps.AddString(myText, 
                    f.FontFamily, 0, f.Size, GetTextOrigin(), StringFormat.GenericTypographic);
                f.Dispose();
            }
            else
            { 
                foreach (SvgElement bdItem in Children)
                {
                    // Each child's outline is appended as a separate figure, so separate spans are
                    // not joined.
                    gps.AddPath(bdItem.BuildPath(), false); 
                }
            }

            return gps;
        }
    }
}
