/*
 * Renders a text element's content string, read from the XML element at construction, and supplies
 * its font, origin, bounds and outline path to the SvgElement drawing code. Computed styles are
 * built on first use by whichever method needs them. LinkedItem draws or outlines another element
 * named by its Href by temporarily swapping that element's attributes for a merged copy.
 */
using App.Text;
using Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;
namespace App.Controls
{
    
    class TextLabel : SvgElement
    {
        private string message;

        public TextLabel(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            message = element.Value.ToString();
        }

        public  Font GetFont()
        {
            // Styles are computed lazily, so any of these methods may be the first to trigger
            // ComputeStyles.
            if (ComputedAttributes == null)
            {
                ComputeStyles(true);
            }
            return ComputedAttributes.CreateFont();
        }



        public PointF GetOrigin()
        {
            if (ComputedAttributes == null)
            {
                ComputeStyles(true);
            }

            System.Drawing.SizeF size = ComputedAttributes.MeasureText(message);
            // The computed Y is treated as the bottom of the text, so the drawing origin is raised
            // by the measured height.
            return new PointF(ComputedAttributes.X, ComputedAttributes.Y - size.Height);
        }


        public override void RenderContent(Graphics g)
        {

            if (message.Length != 0)
            {
                Font font_ = GetFont();
                Brush brush = FillBrush();
                g.DrawString(message, font_, brush, GetOrigin(), StringFormat.GenericTypographic);
                // The brush is created per call by FillBrush and disposed once the string is
                // drawn.
                brush.Dispose();
            }


        }


        public override RectangleF GetBounds2()
        {
            // An empty message reports an empty rectangle without computing styles.
            if (message.Length == 0)
                return new RectangleF();
            if (ComputedAttributes == null)
            {
                ComputeStyles(true);
            }
            SizeF size = ComputedAttributes.MeasureText(message);
            return new RectangleF(GetOrigin(), size);
        }



        public override GraphicsPath BuildPath()
        {
            var path = new GraphicsPath();
            Font font_ = GetFont();
            // Style 0 is FontStyle.Regular, and this uses GenericDefault formatting while
            // RenderContent draws with GenericTypographic.
            path.AddString(message, font_.FontFamily, 0, font_.Size, GetOrigin(),
            StringFormat.GenericDefault);
            return path;
        }

 
    }


    class LinkedItem : SvgElement
    {
        public LinkedItem(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {

        }

        public override void RenderContent(Graphics g)
        {
            // The first character of Href is dropped before lookup by id.
            SvgElement test = Document.GetElement(Attributes.Href.Substring(1));
            // The target's own attributes are overlaid with this element's computed ones and Href
            // is replaced, then the target renders with them and its original attributes are put
            // back.
            SvgProperties ss = test.Attributes.Clone();
            ss.CopyAttributesFrom(ComputedAttributes);
            ss.Href = StringTable.GetString0();
            SvgProperties ss1 = test.Attributes;
            test.Attributes = ss;
            test.Render(g);
            test.Attributes = ss1;
        }



        public override GraphicsPath BuildPath()
        {

            SvgElement test = Document.GetElement(Attributes.Href.Substring(1));

            SvgProperties ss = test.Attributes.Clone();
            // Unlike RenderContent, the overlay here uses this element's raw Attributes rather
            // than ComputedAttributes.
            ss.CopyAttributesFrom(Attributes);

            ss.Href = StringTable.GetString0();

            SvgProperties ss1 = test.Attributes;
            test.Attributes = ss;
            GraphicsPath ww = test.BuildPath();
            test.Attributes = ss1;
            return ww;
        }
    }
}
