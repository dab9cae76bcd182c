/*
 * Draws a rounded bar with one equal-width segment per entry of Items, filling the selected one.
 * Clicks map the mouse x to a segment index. Setters invalidate; the Items list is returned
 * directly, so changing it needs a repaint to show.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Controls
{
    /// <summary>
    /// Rounded bar split into equal segments, one per item; a click selects the segment under the mouse
    /// before the MouseClick handlers run
    /// </summary>
    internal class SegmentedBar : Control
    {
        private List<string> items = new List<string>();
        private int selectedIndex;
        private Color selectedColor = Color.SteelBlue;
        private Color itemColor = Color.Gainsboro;
        private int cornerRadius;

        public List<string> Items
        {
            get { return items; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                Invalidate();
            }
        }

        public string SelectedItem
        {
            // An index outside the list, such as −1, gives null.
            get { return selectedIndex >= 0 && selectedIndex < items.Count ? items[selectedIndex] : null; }
            // An item not in the list sets −1, so no segment is highlighted.
            set { SelectedIndex = items.IndexOf(value); }
        }

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                selectedColor = value;
                Invalidate();
            }
        }

        public Color ItemColor
        {
            get { return itemColor; }
            set
            {
                itemColor = value;
                Invalidate();
            }
        }

        public int CornerRadius
        {
            get { return cornerRadius; }
            set
            {
                cornerRadius = value;
                Invalidate();
            }
        }

        public SegmentedBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (items.Count > 0 && Width > 0)
            {
                // Maps x to a segment: Width 300, 3 items, X 150 gives 150 × 3 / 300 = 1. The
                // clamp keeps X at or past the edges within 0..Count − 1. This runs before base,
                // so MouseClick handlers see the new selection.
                SelectedIndex = System.Math.Max(0, System.Math.Min(items.Count - 1, e.X * items.Count / Width));
            }
            base.OnMouseClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // The parent's colour fills the corners outside the rounded path.
            g.Clear(Parent != null ? Parent.BackColor : BackColor);
            // The radius is capped at half the height, giving round ends at most.
            float radius = System.Math.Min(cornerRadius, (Height - 1) / 2f);
            using (GraphicsPath path = ImageExtensions.CreateRoundedRectPath(0, 0, Width - 1, Height - 1, radius, radius))
            {
                using (SolidBrush brush = new SolidBrush(itemColor))
                {
                    g.FillPath(brush, path);
                }
                // With no items only the empty rounded bar is drawn.
                if (items.Count == 0)
                {
                    return;
                }
                float segment = (float) Width / items.Count;
                // Clipping to the rounded path lets the square segment fills follow the round
                // ends.
                g.SetClip(path);
                for (int i = 0; i < items.Count; i++)
                {
                    RectangleF rect = new RectangleF(i * segment, 0, segment, Height);
                    if (i == selectedIndex)
                    {
                        using (SolidBrush brush = new SolidBrush(selectedColor))
                        {
                            g.FillRectangle(brush, rect);
                        }
                    }
                    else if (i > 0 && i - 1 != selectedIndex)
                    {
                        using (Pen pen = new Pen(ControlPaint.Dark(itemColor, 0.1f)))
                        {
                            g.DrawLine(pen, rect.Left, Height / 4f, rect.Left, Height * 3 / 4f);
                        }
                    }
                    // Selected text is white to stand out on the selected colour.
                    TextRenderer.DrawText(g, items[i], Font, Rectangle.Round(rect), i == selectedIndex ? Color.White : ForeColor,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
                g.ResetClip();
            }
        }
    }
}
