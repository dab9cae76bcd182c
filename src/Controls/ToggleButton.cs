/*
 * A CheckBox subclass that paints itself as a switch: a rounded track coloured by Enabled and
 * Checked, with a white round knob at the left or right end. OnPaint does not call the base
 * painting, so the standard check glyph and text never appear.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Controls
{
    /// <summary>
    /// Check box drawn as an on/off switch: a rounded track, coloured when checked, with a round knob
    /// </summary>
    internal class ToggleButton : CheckBox
    {
        private Color checkedColor = Color.Green;

        public void CheckedColor(Color value)
        {
            checkedColor = value;
            // Unlike a plain field store, this repaints at once so the new track colour shows.
            Invalidate();
        }

        public ToggleButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
            // Without this, a CheckBox would size itself to its text and override the switch size
            // set by the caller.
            AutoSize = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // Clearing to the parent's colour blends the corners outside the rounded track into
            // the background.
            g.Clear(Parent != null ? Parent.BackColor : BackColor);

            // A radius of half the height makes both ends of the track semicircles.
            float radius = (Height - 1) / 2f;
            Color track = !Enabled ? Color.Gainsboro : Checked ? checkedColor : Color.DarkGray;
            using (GraphicsPath path = ImageExtensions.CreateRoundedRectPath(0, 0, Width - 1, Height - 1, radius, radius))
            using (SolidBrush brush = new SolidBrush(track))
            {
                g.FillPath(brush, path);
            }

            float knob = Height - 7;
            // Example with Height 20 and Width 44: the knob is 13 across, sitting at x 3 when off
            // and at x 27 when on, so its right edge stops 4 pixels short of the edge.
            float knobLeft = Checked ? Width - knob - 4 : 3;
            using (SolidBrush brush = new SolidBrush(Color.White))
            {
                g.FillEllipse(brush, knobLeft, 3, knob, knob);
            }
        }
    }
}
