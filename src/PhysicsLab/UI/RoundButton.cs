using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Controls
{
    /// <summary>
    /// Pill-shaped button: face in preColor, in postColor while the mouse is over it
    /// </summary>
    internal class RoundButton : Button
    {
        public Color preColor = Color.Gray;
        public Color postColor = Color.DarkGray;
        private bool hovered;

        public RoundButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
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
            g.Clear(Parent != null ? Parent.BackColor : BackColor);
            float radius = (Math.Min(Width, Height) - 1) / 2f;
            using (GraphicsPath path = ImageExtensions.CreateRoundedRectPath(0, 0, Width - 1, Height - 1, radius, radius))
            using (SolidBrush brush = new SolidBrush(hovered ? postColor : preColor))
            {
                g.FillPath(brush, path);
            }
            TextRenderer.DrawText(g, Text, Font, ClientRectangle, ForeColor, Color.Transparent,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
