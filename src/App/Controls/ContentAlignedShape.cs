using Controls;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;

namespace App.Controls
{
    /// <summary>
    /// Frame (x, y, width, height) that draws another element fitted and centred inside it
    /// 框架, 居中绘制内容
    /// </summary>
    class ContentAlignedShape:SvgElement
    {
        public ContentAlignedShape(ElementRegistry registry, XElement xElement, SvgElement parent, int num)
            : base(registry, xElement, parent, num)
        {

        }

        /// <summary>
        /// Element drawn inside the frame, e.g. the root of an instrument drawing
        /// </summary>
        public SvgElement Content { get; set; }

        public RectangleF GetRect()
        {
            return new RectangleF(Attributes.X, Attributes.Y, Attributes.Width, Attributes.Height);
        }

        /// <summary>
        /// Matrix from the coordinates of the content to the coordinates of the frame
        /// </summary>
        public Matrix ComputeFitMatrix()
        {
            RectangleF rect = GetRect();
            // Content must be non-null here. Zero-width or zero-height bounds make the scale
            // infinite.
            RectangleF bounds = Content.GetBounds2();
            // The smaller ratio keeps the aspect ratio. For a 200x100 frame and 50x50 content,
            // scale is 2, content becomes 100x100 and is offset 50 in x.
            float scale = Math.Min(rect.Width / bounds.Width, rect.Height / bounds.Height);

            Matrix matrix = new Matrix();
            // Order matters: move the content origin to zero, then scale, then centre in the
            // frame. Append applies each step after the previous one.
            matrix.Translate(-bounds.X, -bounds.Y);
            matrix.Scale(scale, scale, MatrixOrder.Append);
            matrix.Translate(rect.X + (rect.Width - bounds.Width * scale) / 2, rect.Y + (rect.Height - bounds.Height * scale) / 2, MatrixOrder.Append);
            return matrix;
        }

        public override void RenderContent(Graphics g)
        {
            if (Content == null)
            {
                return;
            }

            // The content's own transform is replaced, not combined, for this draw and then
            // restored. Computed styles are reset both times so they follow the current transform.
            Matrix contentTransform = Content.Attributes.Transform;
            Matrix matrix = ComputeFitMatrix();
            if (ComputedAttributes.Transform != null)
            {
                // The frame's own computed transform is applied after fitting.
                matrix.Multiply(ComputedAttributes.Transform, MatrixOrder.Append);
            }
            Content.Attributes.Transform = matrix;
            Content.ResetComputedStyles();
            Content.Render(g);
            Content.Attributes.Transform = contentTransform;
            Content.ResetComputedStyles();
        }

        public override RectangleF GetBounds2()
        {
            // Bounds are the frame itself, not the fitted content.
            return GetRect();
        }

        public override GraphicsPath BuildPath()
        {
            GraphicsPath gps = new GraphicsPath();
            gps.AddRectangle(GetRect());

            return gps;
        }
    }
}
