/*
 * Draws a caption at the left and a horizontal bar from just after it to the right edge, centred
 * vertically. Each property setter and text change invalidates, and OnPaint measures the caption
 * again on every paint to find where the bar starts.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Controls
{
    /// <summary>
    /// Caption followed by a horizontal line that fills the rest of the width
    /// </summary>
    internal class Divider : Control
    {
        private Color lineColor = Color.Gray;
        private int lineThickness = 1;
        private int textGap = 8;

        public Color LineColor
        {
            get { return lineColor; }
            set
            {
                lineColor = value;
                Invalidate();
            }
        }

        public int LineThickness
        {
            get { return lineThickness; }
            set
            {
                lineThickness = value;
                Invalidate();
            }
        }

        public int TextGap
        {
            get { return textGap; }
            set
            {
                textGap = value;
                Invalidate();
            }
        }

        public Divider()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
            // SupportsTransparentBackColor, set above, is needed for a Transparent BackColor to be
            // accepted.
            BackColor = Color.Transparent;
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int lineLeft = 0;
            if (!string.IsNullOrEmpty(Text))
            {
                // Measured with NoPadding, like the drawing below, so the bar starts exactly
                // textGap pixels after the glyphs.
                Size textSize = TextRenderer.MeasureText(e.Graphics, Text, Font, ClientSize, TextFormatFlags.NoPadding);
                TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(0, 0, textSize.Width, Height), ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                lineLeft = textSize.Width + textGap;
            }
            // Nothing is drawn for a non-positive thickness, or when the caption and gap already
            // reach the right edge.
            if (lineThickness <= 0 || lineLeft >= Width)
            {
                return;
            }
            using (SolidBrush brush = new SolidBrush(lineColor))
            {
                // Integer division centres the bar: Height 20 and thickness 2 put its top at y =
                // 9.
                e.Graphics.FillRectangle(brush, lineLeft, (Height - lineThickness) / 2, Width - lineLeft, lineThickness);
            }
        }
    }
}
