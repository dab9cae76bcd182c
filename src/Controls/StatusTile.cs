/*
 * A clickable tile control drawn entirely in OnPaint from three flags and five colours. The
 * Engaged, ShowBorder and Selected setters each call Invalidate, so a flag change repaints at
 * once. The colour setter methods only store the colour, so a new colour shows at the next
 * repaint. Index is stored and returned without a repaint and plays no part in drawing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Controls
{
    /// <summary>
    /// Numbered page tile: filled when selected, bordered by the right/wrong state once shown
    /// </summary>
    internal class StatusTile : Control
    {
        private Color activeColor = Color.Green;
        private Color baseColor = Color.Gray;
        private Color highlightColor = Color.LightGray;
        private Color activeBorderColor = Color.Green;
        private Color inactiveBorderColor = Color.Red;
        private int index;
        private bool engaged;
        private bool showBorder;
        private bool selected;

        public void ActiveColor(Color value)
        {
            activeColor = value;
        }

        public void BaseColor(Color value)
        {
            baseColor = value;
        }

        public void HighlightColor(Color value)
        {
            highlightColor = value;
        }

        public void ActiveBorderColor(Color value)
        {
            activeBorderColor = value;
        }

        public void InactiveBorderColor(Color value)
        {
            inactiveBorderColor = value;
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public bool Engaged
        {
            get { return engaged; }
            set
            {
                engaged = value;
                Invalidate();
            }
        }

        public bool ShowBorder
        {
            get { return showBorder; }
            set
            {
                showBorder = value;
                Invalidate();
            }
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                Invalidate();
            }
        }

        public StatusTile()
        {
            // UserPaint with AllPaintingInWmPaint leaves all drawing to OnPaint, ResizeRedraw
            // repaints the whole tile on a size change, and OptimizedDoubleBuffer stops the
            // repaint from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
            Cursor = Cursors.Hand;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Selected wins over Engaged: a tile that is both gets highlightColor, an engaged-only
            // tile gets activeColor, and a tile that is neither gets baseColor.
            Color fill = selected ? highlightColor : engaged ? activeColor : baseColor;
            using (SolidBrush brush = new SolidBrush(fill))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            if (showBorder)
            {
                // The border colour follows only Engaged, never Selected.
                using (Pen pen = new Pen(engaged ? activeBorderColor : inactiveBorderColor, 3f))
                {
                    // A 3-pixel pen is centred on its path, so the inset of 1 and the size minus 3
                    // keep the stroke inside the client area. With Width 40 the path runs from x 1
                    // to 38 and the stroke covers about 0 to 39.
                    e.Graphics.DrawRectangle(pen, 1, 1, Width - 3, Height - 3);
                }
            }
            // Text is drawn last so it sits above the fill and the border.
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
