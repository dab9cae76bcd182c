/*
 * Draws a row of chevron-shaped steps, one for each entry of SegmentStates. On each paint, the
 * arrow angle gives the depth of the tip, and the remaining width is shared equally between steps.
 * Each step's fill is chosen from its done flag, the group colours and SelectedIndex. None of the
 * setters repaint the control; only Reset does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Controls
{
    /// <summary>
    /// Progress bar of chevrons, one per step: a done step takes the colour of its group
    /// (SegmentsPerItem steps a group), the current step the highlight colour, the others the inactive colour
    /// </summary>
    internal class ChevronBar : Control
    {
        private int gap = 2;
        private Color inactiveColor = Color.LightGray;
        private Color highlightColor = Color.Gray;
        private Color outlineColor = Color.DarkGray;
        private float arrowAngle = 90f;
        private int segmentsPerItem = 1;
        private List<Color> segmentColors = new List<Color>();
        private List<bool> segmentStates = new List<bool>();
        private int selectedIndex;

        /// <summary>
        /// Only stores the value; like the other setters here it does not invalidate, so the change
        /// shows at the next repaint.
        /// </summary>
        public new void Margin(int value)
        {
            gap = value;
        }

        public void InactiveColor(Color value)
        {
            inactiveColor = value;
        }

        public void HighlightColor(Color value)
        {
            highlightColor = value;
        }

        public void OutlineColor(Color value)
        {
            outlineColor = value;
        }

        public void ArrowAngle(float value)
        {
            arrowAngle = value;
        }

        public int SegmentsPerItem()
        {
            return segmentsPerItem;
        }

        public void SegmentsPerItem(int value)
        {
            segmentsPerItem = value;
        }

        public List<Color> SegmentColors()
        {
            return segmentColors;
        }

        /// <summary>
        /// Returns the list itself, so changes to it reach the drawing. Its count is the number of
        /// chevrons.
        /// </summary>
        public List<bool> SegmentStates
        {
            get { return segmentStates; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { selectedIndex = value; }
        }

        public ChevronBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Clears every done flag in place, keeping the count, and selects the first step.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < segmentStates.Count; i++)
            {
                segmentStates[i] = false;
            }
            selectedIndex = 0;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int count = segmentStates.Count;
            if (count == 0)
            {
                return;
            }
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            float h = Height - 1;
            // arrowAngle is in degrees; × π/360 gives half of it in radians. The tip depth is half
            // the height over that tangent: at 90° and Height 21, h = 20 and tip = 10.
            float tip = (float) (h / 2 / Math.Tan(arrowAngle * Math.PI / 360));
            // Steps share what is left after one tip and the gaps: Width 101, 3 steps and gap 2
            // give (100 − 10 − 4) / 3 ≈ 28.7 each.
            float width = (Width - 1 - tip - gap * (count - 1)) / count;
            using (Pen pen = new Pen(outlineColor))
            {
                for (int i = 0; i < count; i++)
                {
                    float x = i * (width + gap);
                    // The right point juts out by tip, and the left edge has a notch of the same
                    // depth, so each chevron nests into the one before.
                    PointF[] points =
                    {
                        new PointF(x, 0), new PointF(x + width, 0), new PointF(x + width + tip, h / 2),
                        new PointF(x + width, h), new PointF(x, h), new PointF(x + tip, h / 2)
                    };
                    Color fill = inactiveColor;
                    // A done step wins over the highlight. With SegmentsPerItem 2, step 3 takes
                    // colour 3 / 2 = 1, and steps past the last colour reuse it. With no colours,
                    // a done step falls through as if not done.
                    if (segmentStates[i] && segmentColors.Count > 0)
                    {
                        fill = segmentColors[Math.Min(segmentColors.Count - 1, i / Math.Max(1, segmentsPerItem))];
                    }
                    else if (i == selectedIndex)
                    {
                        fill = highlightColor;
                    }
                    using (SolidBrush brush = new SolidBrush(fill))
                    {
                        g.FillPolygon(brush, points);
                    }
                    g.DrawPolygon(pen, points);
                }
            }
        }
    }
}
