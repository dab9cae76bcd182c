/*
 * Button whose back colour swaps between two public colours on mouse enter and leave. On each
 * resize its Region is clipped to a pill shape.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Controls
{
    /// <summary>
    /// Pill-shaped button: face in preColor, in postColor while the mouse is over it
    /// </summary>
    internal class RoundButton : Button
    {
        /// <summary>
        /// Public fields with no repaint: a change shows only at the next enter, leave or control
        /// creation.
        /// </summary>
        public Color preColor = Color.Gray;
        public Color postColor = Color.DarkGray;

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            BackColor = preColor;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            BackColor = postColor;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            BackColor = preColor;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            float radius = Math.Min(Width, Height) / 2f;
            // Radius is half the smaller side, so a 100×30 button gets fully round 15-pixel ends.
            Region = new Region(ImageExtensions.CreateRoundedRectPath(0, 0, Width, Height, radius, radius));
        }
    }
}
