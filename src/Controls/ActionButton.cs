/*
 * Paints a flat button itself: a rounded face whose colour follows the enabled and hover state, an
 * optional image at the left, and the caption centred in the space to its right. Each setter and
 * the mouse enter and leave handlers only store state and invalidate. OnPaint redraws everything
 * from that state.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Controls
{
    /// <summary>
    /// Flat button with rounded corners: a filled face, an icon at the left and a centred caption
    /// </summary>
    internal class ActionButton : Button
    {
        private Color fillColor = Color.Gray;
        private int cornerRadius = 4;
        private int iconPadding = 8;
        private bool hovered;

        public void FillColor(Color value)
        {
            fillColor = value;
            Invalidate();
        }

        public void CornerRadius(int value)
        {
            cornerRadius = value;
            Invalidate();
        }

        public void IconPadding(int value)
        {
            iconPadding = value;
            Invalidate();
        }

        public ActionButton()
        {
            // With UserPaint set, OnPaint alone draws the control, and double buffering stops
            // flicker on hover repaints.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            hovered = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hovered = false;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // Filling with the parent's colour makes the corners outside the rounded path blend
            // into the parent.
            g.Clear(Parent != null ? Parent.BackColor : BackColor);

            // Disabled wins over hover: a disabled button is light grey even under the mouse.
            Color face = !Enabled ? ControlPaint.Light(Color.Gray) : hovered ? ControlPaint.Light(fillColor, 0.2f) : fillColor;
            // The radius is capped at half the smaller side: with a 30×20 button and cornerRadius
            // 15, the radius is 10, giving round ends.
            float radius = Math.Min(cornerRadius, Math.Min(Width, Height) / 2f);
            using (GraphicsPath path = ImageExtensions.CreateRoundedRectPath(0, 0, Width - 1, Height - 1, radius, radius))
            using (SolidBrush brush = new SolidBrush(face))
            {
                g.FillPath(brush, path);
            }

            int textLeft = 0;
            if (Image != null)
            {
                g.DrawImage(Image, iconPadding, (Height - Image.Height) / 2, Image.Width, Image.Height);
                textLeft = iconPadding + Image.Width;
            }
            // Without an image the caption is centred over the whole width. With one, it is
            // centred in the space right of the image.
            Rectangle textRect = new Rectangle(textLeft, 0, Width - textLeft, Height);
            TextRenderer.DrawText(g, Text, Font, textRect, ForeColor, Color.Transparent,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
