/*
 * Shows a value as a thumb on a track, drawing both from an SVG diagram stretched to the control.
 * Diagram records the unstretched track and thumb geometry once. OnPaint then uses GetScale and
 * LayoutDiagram to resize the root and track and move the thumb before rendering and placing the
 * caption. SetValueAt inverts the same mapping, from a pixel to a fraction, and snaps to
 * SmallChange. Mouse, keys and callers all change the value through Value, which alone clamps it
 * and raises ValueChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Acoustics.Charting;
using App.Text;

namespace Controls
{
    /// <summary>
    /// Slider drawn from an SVG diagram: the element "track" is stretched along the control (horizontal when the
    /// track is wider than tall, else vertical with the minimum at the bottom) and the element "thumb" is moved to
    /// the value; the Text is written beside the thumb. Mouse and arrow keys move the value by SmallChange steps,
    /// Page Up/Down by LargeChange.
    /// </summary>
    internal class Slider : Control
    {
        private const string TrackId = "track";
        private const string ThumbId = "thumb";

        private SvgDocument diagram;
        private SvgElement track;
        private SvgElement thumb;
        private RectangleF trackBounds;
        private PointF thumbCenter;
        private SizeF diagramSize;
        private bool vertical;
        private float minimum = 0f;
        private float maximum = 100f;
        private float currentValue = 0f;
        private float smallChange = 1f;
        private float largeChange = 1f;
        private Color trackColor = Color.LightGray;
        private Color thumbColor = Color.Gray;
        private bool dragging;

        public event EventHandler ValueChanged;

        /// <summary>
        /// Must be called before anything is drawn; until then OnPaint and SetValueAt return at
        /// once. trackBounds, thumbCenter and diagramSize keep the original geometry, because
        /// LayoutDiagram later overwrites the element attributes.
        /// </summary>
        public void Diagram(SvgDocument document)
        {
            diagram = document;
            track = document.GetElementById(TrackId);
            thumb = document.GetElementById(ThumbId);
            trackBounds = track.GetBounds2();
            RectangleF thumbBounds = thumb.GetBounds2();
            thumbCenter = new PointF(thumbBounds.X + thumbBounds.Width / 2, thumbBounds.Y + thumbBounds.Height / 2);
            diagramSize = new SizeF(document.GetWidth(), document.GetHeight());
            vertical = trackBounds.Height > trackBounds.Width;
            Invalidate();
        }

        public void TrackColor(Color color)
        {
            trackColor = color;
            Invalidate();
        }

        public void ThumbColor(Color color)
        {
            thumbColor = color;
            Invalidate();
        }

        /// <summary>
        /// Changing the range does not re-clamp the stored value; GetFraction clamps it for
        /// drawing.
        /// </summary>
        public float Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                Invalidate();
            }
        }

        public float Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Also the snapping grid for mouse input in SetValueAt.
        /// </summary>
        public float SmallChange
        {
            get { return smallChange; }
            set { smallChange = value; }
        }

        public float LargeChange
        {
            get { return largeChange; }
            set { largeChange = value; }
        }

        public float Value
        {
            get { return currentValue; }
            set
            {
                // Clamps to the range; an unchanged result returns early, so ValueChanged fires
                // only on a real change. With 0..100 and value 100, setting 130 gives 100 and
                // raises nothing.
                float v = Math.Max(minimum, Math.Min(maximum, value));
                if (v == currentValue)
                {
                    return;
                }
                currentValue = v;
                Invalidate();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Slider()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
            Cursor = Cursors.Hand;
            ForeColor = Theme.TextColor;
        }

        /// <summary>
        /// Pixels per unit of the diagram: the diagram keeps its thickness and is stretched along the track
        /// </summary>
        private float GetScale()
        {
            // The cross axis sets the scale: a 20-unit-wide vertical diagram in a 40-pixel-wide
            // control gives 2 pixels per unit.
            return vertical ? Width / diagramSize.Width : Height / diagramSize.Height;
        }

        private float GetFraction()
        {
            // An empty or inverted range gives 0, which avoids dividing by zero below.
            if (maximum <= minimum)
            {
                return 0f;
            }
            return Math.Max(0f, Math.Min(1f, (currentValue - minimum) / (maximum - minimum)));
        }

        /// <summary>
        /// Stretches the track to the control and puts the thumb on the value; returns the thumb centre in units
        /// </summary>
        private PointF LayoutDiagram(float scale)
        {
            float f = GetFraction();
            PointF center;
            if (vertical)
            {
                float length = Height / scale;
                diagram.GetRootElement().Attributes.Width = diagramSize.Width;
                diagram.GetRootElement().Attributes.Height = length;
                // The track keeps its original top offset as the margin at both ends: Height 200
                // at scale 2 is 100 units, so a track at y 5 becomes 90 long.
                track.Attributes.Height = length - 2 * trackBounds.Y;
                // 1 − f puts the minimum at the bottom: f = 0.5 in the example above gives y = 5 +
                // 45 = 50.
                center = new PointF(trackBounds.X + trackBounds.Width / 2, trackBounds.Y + (1 - f) * track.Attributes.Height);
            }
            else
            {
                float length = Width / scale;
                diagram.GetRootElement().Attributes.Width = length;
                diagram.GetRootElement().Attributes.Height = diagramSize.Height;
                track.Attributes.Width = length - 2 * trackBounds.X;
                // Horizontal case: the minimum is at the left end of the track, which keeps its
                // original left offset as the margin at both ends.
                center = new PointF(trackBounds.X + f * track.Attributes.Width, trackBounds.Y + trackBounds.Height / 2);
            }
            Matrix move = new Matrix();
            // The shift is measured from the thumb's original centre, and Transform is replaced
            // rather than added to, so repeated layouts do not accumulate.
            move.Translate(center.X - thumbCenter.X, center.Y - thumbCenter.Y);
            thumb.Attributes.Transform = move;
            track.SetAttribute(StringTable.GetString117(), ColorTranslator.ToHtml(trackColor));
            // The thumb is drawn dark grey while the control is disabled.
            thumb.SetAttribute(StringTable.GetString117(), ColorTranslator.ToHtml(Enabled ? thumbColor : Color.DarkGray));
            return center;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Guards against drawing before Diagram is set or at zero size, where the scale would
            // be meaningless.
            if (diagram == null || Width <= 0 || Height <= 0)
            {
                return;
            }
            float scale = GetScale();
            PointF center = LayoutDiagram(scale);
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            diagram.Render(ClientRectangle, e.Graphics, ContentAlignment.TopLeft);
            // Resetting the transform means the caption below is placed in plain control pixels.
            e.Graphics.ResetTransform();
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }
            // Only the thumb's size is used, which the translation does not change.
            RectangleF thumbBounds = thumb.GetBounds2();
            float x = center.X * scale;
            float y = center.Y * scale;
            Rectangle textRect;
            TextFormatFlags flags;
            if (vertical)
            {
                // Vertical: the caption starts 4 pixels right of the thumb in a box 2 × Height
                // tall centred on it, so it lines up with the thumb's centre.
                int left = (int) (x + thumbBounds.Width * scale / 2) + 4;
                textRect = new Rectangle(left, (int) y - Height, Width - left, 2 * Height);
                flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter;
            }
            else
            {
                // Horizontal: the box is 2 × Width wide, centred on the thumb, and ends at the
                // thumb's top edge, so the caption sits above the thumb.
                int bottom = (int) (y - thumbBounds.Height * scale / 2);
                textRect = new Rectangle((int) x - Width, 0, 2 * Width, bottom);
                flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.Bottom;
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, textRect, ForeColor, flags | TextFormatFlags.NoPadding);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        private void SetValueAt(Point point)
        {
            if (diagram == null)
            {
                return;
            }
            float scale = GetScale();
            float f;
            if (vertical)
            {
                // Undoes LayoutDiagram: Width 300 at scale 2 is 150 units; with the track at x 10,
                // its length is 130. X 150 is 75 units, so f = (75 − 10) / 130 = 0.5.
                float length = Height / scale - 2 * trackBounds.Y;
                f = 1 - (point.Y / scale - trackBounds.Y) / length;
            }
            else
            {
                float length = Width / scale - 2 * trackBounds.X;
                f = (point.X / scale - trackBounds.X) / length;
            }
            float v = minimum + Math.Max(0f, Math.Min(1f, f)) * (maximum - minimum);
            if (smallChange > 0)
            {
                // Snaps to SmallChange steps counted from the minimum: step 5 turns 47.3 into 45.
                // A snap past the maximum is clamped again by Value.
                v = minimum + (float) Math.Round((v - minimum) / smallChange) * smallChange;
            }
            Value = v;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus lets the arrow keys act on this slider after a click.
            Focus();
            dragging = true;
            SetValueAt(e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
            {
                SetValueAt(e.Location);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragging = false;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys are claimed as input here, because otherwise they would move focus
            // between controls instead of reaching OnKeyDown.
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case Keys.Right:
                case Keys.Up:
                    // Each key goes through Value, which clamps at the ends and raises no event
                    // there.
                    Value = currentValue + smallChange;
                    break;
                case Keys.Left:
                case Keys.Down:
                    Value = currentValue - smallChange;
                    break;
                case Keys.PageUp:
                    Value = currentValue + largeChange;
                    break;
                case Keys.PageDown:
                    Value = currentValue - largeChange;
                    break;
            }
        }
    }
}
