/*
 * A WinForms control that paints itself as a filled ellipse across its whole client area. The
 * ellipse can have an outline, an image fitted inside it and its Text centred on top. Setting
 * FillColor or BorderColor invalidates the control, and so does resizing it, which makes OnPaint
 * run again. OnPaint turns on antialiasing and high-quality interpolation, then DrawCircle draws
 * the fill, border, image and text in that order, so each layer covers the one before it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Controls
{
    public class CircleControl : Control
    {
        private Color fillColor = Color.Gray;

        /// <summary>
        /// Color.Empty means no border, and DrawCircle skips the outline while the field holds it.
        /// </summary>
        private Color borderColor = Color.Empty;

        private Image image;

        private int borderWidth = 2;

        public Color FillColor
        {
            get
            {
                return this.fillColor;
            }
            set
            {
                // A Transparent value is ignored, which keeps the previous fill and does not
                // trigger a repaint.
                if (value == Color.Transparent)
                {
                    return;
                }
                this.fillColor = value;
                base.Invalidate();
            }
        }

        public Color BorderColor
        {
            get
            {
                return this.borderColor;
            }
            set
            {
                this.borderColor = value;
                base.Invalidate();
            }
        }

        public int BorderWidth
        {
            get
            {
                return this.borderWidth;
            }
            set
            {
                // Only stores the width and does not invalidate, so the new width appears at the
                // next repaint caused by something else.
                this.borderWidth = value;
            }
        }

        public CircleControl(Color? color = default)
        {
            // With no argument the field default Gray is used. Because the value goes through the
            // FillColor property, passing Transparent also leaves Gray in place.
            Color initialColor = (Color)(color ?? this.fillColor);
            this.FillColor = initialColor;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            base.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            this.DrawCircle(e.Graphics);
        }

        private void DrawCircle(Graphics graphics)
        {
            SolidBrush brush = new SolidBrush(this.fillColor);
            // One is subtracted from each side so the outline stays inside the last pixel row and
            // column; a 50x50 control gives the rectangle (0,0,49,49).
            Rectangle rectangle = new Rectangle(new Point(0, 0), new Size(base.Width - 1, base.Height - 1));
            graphics.FillEllipse(brush, rectangle);
            brush.Dispose();
            if (this.borderColor != Color.Empty)
            {
                Pen pen = new Pen(this.borderColor, (float)this.borderWidth);
                // Inset alignment keeps a wide pen inside the ellipse, so a thick border is not
                // clipped at the control edges.
                pen.Alignment = PenAlignment.Inset;
                graphics.DrawEllipse(pen, rectangle);
                pen.Dispose();
            }
            if (this.image != null)
            {
                ImageExtensions.DrawImageFitted(graphics, this.image, rectangle);
            }
            if (this.Text.Length > 0)
            {
                TextRenderer.DrawText(graphics, this.Text, this.Font, rectangle, this.ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
