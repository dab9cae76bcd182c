/*
 * Parses SVG markup into an SvgElement tree, draws it scaled to fit a target size onto a caller's
 * Graphics or into new bitmaps, and finds elements under a point. Each drawing path asks
 * ComputeFitRect for the fitted rectangle, derives a uniform scale from it, and stores the matrix
 * on the registry's transformTarget before rendering the root. The bitmap methods clear that
 * transform afterwards, while Render, RenderToGraphics and RenderFitted leave it in place.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using App.Text;
namespace Controls
{
    class SvgDocument
    {
        private bool isRendering;
        private SvgElement rootElement;
        public ElementRegistry registry;
        public SvgDocument(string svg)
        {
            // Only this first rewrite ignores case; the markup must still be well-formed XML
            // afterwards or XDocument.Parse throws.
            var regex = new Regex(StringTable.GetString189(), RegexOptions.IgnoreCase);
            svg = regex.Replace(svg, StringTable.GetString45());
            svg = Regex.Replace(svg, StringTable.GetString190(), StringTable.GetString0());
            svg = Regex.Replace(svg, StringTable.GetString191(), StringTable.GetString192());
            XElement doc = XDocument.Parse(svg).Root;
            this.registry = new ElementRegistry();
            this.rootElement = SvgElement.CreateElement(this.registry, doc, null, 0);
        }
        public SvgElement GetRootElement()
        {
            return this.rootElement;
        }
        public SvgElement GetElementById(string key)
        {
            // Throws KeyNotFoundException for an unregistered key instead of returning null.
            return this.registry.GetElement(key);
        }
        public RectangleF GetBounds()
        {
            return this.rootElement.GetBounds2();
        }
        public float GetWidth()
        {
            var size = this.rootElement.Attributes.Width;
            return size;
        }
        public float GetHeight()
        {
            var size = this.rootElement.Attributes.Height;
            return size;
        }
        /// <summary>
        /// Only drawsize's width and height are used, so the offset comes solely from the
        /// alignment. The translation is appended, so it moves the already scaled drawing: with
        /// scale 2 and rect at (10, 0), document point (5, 5) lands at (20, 10).
        /// </summary>
        public void Render(RectangleF drawsize, Graphics g, ContentAlignment alignment)
        {
            this.isRendering = true;
            var rect = this.ComputeFitRect(drawsize.Width, drawsize.Height, alignment);
            var svgw = this.rootElement.Attributes.Width;
            var r = rect.Width / svgw;
            var matrix = new Matrix();
            matrix.Scale(r, r);
            matrix.Translate(rect.X, rect.Y, MatrixOrder.Append);
            this.registry.transformTarget.Attributes.Transform = matrix;
            this.rootElement.Render(g);
            GC.Collect();
            this.isRendering = false;
        }
        public void RenderToGraphics(Graphics g, ContentAlignment alignment)
        {
            this.isRendering = true;
            // The target is the clip's size, but the fitted rectangle is still placed from the
            // origin rather than from the clip's X and Y.
            var clip = g.VisibleClipBounds;
            var rect = this.ComputeFitRect(clip.Width, clip.Height, alignment);
            var svgw = this.rootElement.Attributes.Width;
            var r = rect.Width / svgw;
            var matrix = new Matrix();
            matrix.Scale(r, r);
            matrix.Translate(rect.X, rect.Y, MatrixOrder.Append);
            this.registry.transformTarget.Attributes.Transform = matrix;
            this.rootElement.Render(g);
            GC.Collect();
            this.isRendering = false;
        }
        /// <summary>
        /// Scales uniformly by the smaller axis ratio, then places the result by alignment; a
        /// target size of zero or less falls back to the document's own size. Example: a 200x100
        /// document in a 400x400 target gives scalex 2, scaley 4, scale 2, a 400x200 rectangle with
        /// 200 spare vertically, and MiddleCenter sets y to 100.
        /// </summary>
        public RectangleF ComputeFitRect(float targetWidth, float targetHeight, ContentAlignment alignment)
        {
            var sourceWidth = this.rootElement.Attributes.Width;
            var sourceHeight = this.rootElement.Attributes.Height;
            float width = sourceWidth;
            float height = sourceHeight;
            targetWidth = targetWidth <= 0 ? width : targetWidth;
            targetHeight = targetHeight <= 0 ? height : targetHeight;
            if (targetWidth > 0)
            {
                var scalex = (float)targetWidth / (float)sourceWidth;
                var scaley = (float)targetHeight / (float)sourceHeight;
                var scale = Math.Min(scalex, scaley);
                width *= scale;
                height *= scale;
            }
            // With positive source sizes, one of these is zero up to rounding, since the smaller
            // ratio fills that axis exactly.
            float semptyx = targetWidth - width;
            float semptyy = targetHeight - height;
            float x = 0;
            float y = 0;
            // TopLeft and any alignment not listed here keep x and y at 0.
            if (alignment == ContentAlignment.TopCenter)
            {
                x = semptyx / 2;
            } else if (alignment == ContentAlignment.TopRight) {
                    x = semptyx;
                    } else if (alignment == ContentAlignment.MiddleLeft){
                        y = semptyy / 2;
                        } else if (alignment == ContentAlignment.MiddleCenter)
                        {
                            x = semptyx / 2;
                            y = semptyy / 2;
                        } else if (alignment == ContentAlignment.MiddleRight)
                        {
                            x = semptyx;
                            y = semptyy / 2;
                        } else if (alignment == ContentAlignment.BottomLeft)
                        {
                            y = semptyy;
                        } else if (alignment == ContentAlignment.BottomCenter)
                        {
                            x = semptyx / 2;
                            y = semptyy;
                        } else if (alignment == ContentAlignment.BottomRight)
                        {
                            x = semptyx;
                            y = semptyy;
                        }
            return new RectangleF(x, y, width, height);
        }
        /// <summary>
        /// Only sets transformTarget's transform, as Render does, and draws nothing.
        /// </summary>
        public void RenderFitted(float w, float h, ContentAlignment alignment)
        {
            var rect = this.ComputeFitRect(w, h, alignment);
            var svgw = this.rootElement.Attributes.Width;
            var r = rect.Width / svgw;
            var matrix = new Matrix();
            matrix.Scale(r, r);
            matrix.Translate(rect.X, rect.Y, MatrixOrder.Append);
            this.registry.transformTarget.Attributes.Transform = matrix;
        }
        /// <summary>
        /// The arguments become the target width and height, not offsets, so the default zeros give
        /// the natural size at top-left.
        /// </summary>
        public void RenderTopLeft(float translateX = 0, float translateY = 0)
        {
            this.RenderFitted(translateX, translateY, ContentAlignment.TopLeft);
        }
        public Bitmap CreateBitmap(int bmpWidth = 0, int bmpHeight = 0)
        {
            var ss = this.CreateAlignedBitmap(bmpWidth, bmpHeight, ContentAlignment.TopLeft, null);
            return ss;
        }
        /// <summary>
        /// The bitmap is exactly the fitted rectangle's size and the matrix has no translation, so
        /// rect.X and rect.Y, the only things alignment changes, go unused. Sizes are rounded by
        /// Convert.ToInt32, with ties going to even.
        /// </summary>
        public Bitmap CreateAlignedBitmap(int bmpWidth, int bmpHeight, ContentAlignment alignment, List<SvgElement> labels = null, bool appendTransform = false)
        {
            this.isRendering = true;
            var rect = this.ComputeFitRect(bmpWidth, bmpHeight, alignment);
            var svgw = this.rootElement.Attributes.Width;
            var r = rect.Width / svgw;
            var rw = rect.Width;
            var rh = rect.Height;
            var matrix = new Matrix();
            matrix.Scale(r, r);
            // With appendTransform the scale is combined with transformTarget's existing transform
            // instead of replacing it.
            if (appendTransform)
            {
                this.registry.transformTarget.Attributes.PrependTransform(matrix);
            } else
            {
                this.registry.transformTarget.Attributes.Transform = matrix;
            }
            Bitmap bm = new Bitmap(Convert.ToInt32(rw), Convert.ToInt32(rh));
            Graphics g = Graphics.FromImage(bm);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            this.rootElement.Render(g);
            if (labels != null)
            {
                // Each label gets the matrix only for its own render, then its previous transform
                // is restored so repeated calls do not compound the scaling.
                foreach (var label in labels)
                {
                    var savedTransform = label.Attributes.Transform;
                    label.Attributes.PrependTransform(matrix);
                    label.Render(g);
                    label.Attributes.Transform = savedTransform;
                }
            }
            g.Dispose();
            GC.Collect();
            this.registry.transformTarget.Attributes.Transform = null;
            this.isRendering = false;
            return bm;
        }
        /// <summary>
        /// Unlike CreateAlignedBitmap, the bitmap has the full requested size and the matrix
        /// includes the alignment offset. Both sizes must be positive, because new Bitmap rejects
        /// zero.
        /// </summary>
        public Bitmap CreateSizedBitmap(int bmpWidth, int bmpHeight, ContentAlignment alignment, List<SvgElement> labels = null, bool appendTransform = false)
        {
            this.isRendering = true;
            var rect = this.ComputeFitRect(bmpWidth, bmpHeight, alignment);
            var svgw = this.rootElement.Attributes.Width;
            var r = rect.Width / svgw;
            var matrix = new Matrix();
            matrix.Scale(r, r);
            matrix.Translate(rect.X, rect.Y, MatrixOrder.Append);
            if (appendTransform)
            {
                this.registry.transformTarget.Attributes.PrependTransform(matrix);
            }
            else
            {
                this.registry.transformTarget.Attributes.Transform = matrix;
            }
            Bitmap bm = new Bitmap(bmpWidth, bmpHeight);
            Graphics g = Graphics.FromImage(bm);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            this.rootElement.Render(g);
            if (labels != null)
            {
                foreach (var label in labels)
                {
                    var savedTransform = label.Attributes.Transform;
                    label.Attributes.PrependTransform(matrix);
                    label.Render(g);
                    label.Attributes.Transform = savedTransform;
                }
            }
            g.Dispose();
            GC.Collect();
            this.registry.transformTarget.Attributes.Transform = null;
            this.isRendering = false;
            return bm;
        }
        /// <summary>
        /// Draws a Width by Height circular view: the output is clipped to an ellipse filled with
        /// backColor, content is drawn inside it, and a 6-pixel inset gradient ring is drawn on top
        /// last.
        /// </summary>
        public Bitmap CreateShadowBitmap(int bmpWidth, int bmpHeight, int Width, int Height, float offsetLeft, float offsetTop, Color backColor, ContentAlignment alignment, List<SvgElement> labels = null, bool appendTransform = false)
        {
            this.isRendering = true;
            var rect = this.ComputeFitRect(bmpWidth, bmpHeight, alignment);
            // The document width is rounded to an integer first, so r can differ slightly from the
            // fit scale when the width is fractional.
            var svgw = Convert.ToInt32(this.rootElement.Attributes.Width);
            var r = rect.Width / svgw;
            var matrix = new Matrix();
            matrix.Scale(r, r);

            // The point at fraction offsetLeft/offsetTop of the fitted canvas is moved to the
            // output's centre. Example: bmpWidth 400, offsetLeft 0.25, Width 100 and rect.X 0 give
            // -100 + 50 = -50, so canvas x 100 lands at 50.
            var offsetX = -1 * (offsetLeft * bmpWidth) + (Width / 2) + rect.X;
            var offsetY = -1 * (offsetTop * bmpHeight) + (Height / 2) + rect.Y;
            matrix.Translate(offsetX, offsetY, MatrixOrder.Append);
            if (appendTransform)
            {
                this.registry.transformTarget.Attributes.PrependTransform(matrix);
            }
            else
            {
                this.registry.transformTarget.Attributes.Transform = matrix;
            }

            Bitmap bm = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(bm);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.CompositingQuality = CompositingQuality.HighQuality;
            Brush backBrush = new SolidBrush(backColor);
            GraphicsPath grPath = new GraphicsPath();
            grPath.AddEllipse(new RectangleF(0, 0, Width, Height));
            // The ring pen's gradient runs from nearly opaque white at the centre to nearly opaque
            // black at the edge.
            PathGradientBrush pthGr = new PathGradientBrush(grPath);
            pthGr.CenterColor = Color.FromArgb(250, Color.White);
            pthGr.CenterPoint = new PointF(Width / 2, Height / 2);
            pthGr.SurroundColors = new Color[1] { Color.FromArgb(240, Color.Black) };

            var rectop = new RectangleF(0, 0, Width, Height);
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(rectop);
            // Clipping before the fill keeps the background, document and labels inside the
            // ellipse.
            g.SetClip(path, CombineMode.Replace);
            g.FillEllipse(backBrush, rectop);
            Pen p = new Pen(pthGr);
            p.Width = 6;
            p.Alignment = PenAlignment.Inset;

            this.rootElement.Render(g);
            if (labels != null)
            {
                foreach (var label in labels)
                {
                    var savedTransform = label.Attributes.Transform;
                    label.Attributes.PrependTransform(matrix);
                    label.Render(g);
                    label.Attributes.Transform = savedTransform;
                }
            }
            g.DrawEllipse(p, rectop);
            backBrush.Dispose();
            p.Dispose();
            pthGr.Dispose();
            g.Dispose();

            grPath.Dispose();
            path.Dispose();
            matrix.Dispose();
            GC.Collect();
            this.registry.transformTarget.Attributes.Transform = null;
            this.isRendering = false;
            return bm;
        }
        /// <summary>
        /// Keeps the ids, in input order, whose element's HitTest accepts the point; duplicates
        /// stay, and an unregistered id throws KeyNotFoundException.
        /// </summary>
        public List<string> FilterIdsInside(float x, float y, List<string> ids)
        {
            List<string> rl = new List<string>();
            foreach (var id in ids)
            {
                var item = this.registry.GetElement(id);
                if (item.HitTest(x, y))
                {
                    rl.Add(id);
                }
            }
            return rl;
        }
        public SvgElement HitTest(PointF point, bool requireSkipRendering = false, bool requireId = false)
        {
            return this.HitTestElement(point.X, point.Y, requireSkipRendering, requireId);
        }
        /// <summary>
        /// Searches depth-first with an explicit stack from the root's children, so the root itself
        /// is never returned. Invisible or non-renderable elements are skipped with their subtrees,
        /// while failing the other checks still searches the children. A hit clears the stack but
        /// still pushes its own children, so a deeper match inside it replaces it; null means no
        /// match.
        /// </summary>
        public SvgElement HitTestElement(float x, float y, bool requireSkipRendering = false, bool requireId = false)
        {
            SvgElement rel = null;
            List<SvgElement> cl = new List<SvgElement>(this.rootElement.Children);
            while (cl.Count > 0)
            {
                // Popping from the end examines later siblings first, so the last overlapping
                // sibling wins.
                SvgElement c = cl[cl.Count - 1];
                cl.RemoveAt(cl.Count - 1);
                if (c.IsRenderable && c.IsVisible2)
                {
                    // requireSkipRendering admits only elements with SkipRendering set; requireId
                    // admits only those reporting an id.
                    if (c.SkipRendering || !requireSkipRendering)
                    {
                        if (c.HasId() || !requireId)
                        {
                            if (c.BoundsContainPoint(x, y))
                            {
                                rel = c;
                                cl.Clear();
                            }
                        }
                    }
                    cl.AddRange(c.Children);
                }
            }
            return rel;
        }
        public void ResetTransform()
        {
            // Clears the matrix that Render, RenderToGraphics and RenderFitted leave behind, as
            // the bitmap methods do.
            this.registry.transformTarget.Attributes.Transform = null;
        }
    }
}
