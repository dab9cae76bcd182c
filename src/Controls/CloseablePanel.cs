/*
 * Draws a rounded, filled panel with a title bar holding centered Text and a circular close
 * button, whose cross sits over a red disc while hovered. Pressing inside the bar and moving the
 * mouse drags the whole parent form, and clicking the close button raises the close-requested
 * handlers. When hidden is set, only the fill is drawn and clicks on the close button are ignored.
 * Geometry comes from barHeight, buttonMargin and cornerRadius, which are read again on every
 * paint and mouse event.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Controls{
    internal class CloseablePanel : Control{
        private Color hoverColor = Color.Red;
        private Color crossColor = Color.White;
        private int cornerRadius = 20;
        private int buttonMargin = 20;
        private int barHeight = 50;
        private Color fillColor = Color.LightGray;
        private bool dragEnabled = true;
        private bool buttonHovered;
        private bool dragging;
        private Point dragStart = new Point(0);
        /// <summary>
        /// Multicast handler list, changed only through AddCloseRequested and RemoveCloseRequested
        /// and invoked by OnCloseRequested.
        /// </summary>
        private EventHandler closeRequested;
        private bool hidden;

        public bool Hidden(){
            return hidden;
        }

        public void Hidden(bool value){
            hidden = value;
        }

        public int CornerRadius(){
            return cornerRadius;
        }

        public void CornerRadius(int value){
            cornerRadius = value;
        }

        public int ButtonMargin(){
            return buttonMargin;
        }

        public void ButtonMargin(int value){
            buttonMargin = value;
        }

        public int BarHeight(){
            return barHeight;
        }

        public void BarHeight(int value){
            barHeight = value;
        }

        public Color FillColor(){
            return fillColor;
        }

        public void FillColor(Color value){
            fillColor = value;
        }

        public bool DragEnabled(){
            return dragEnabled;
        }

        public void DragEnabled(bool value){
            dragEnabled = value;
        }

        public CloseablePanel(){
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint,
                     true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Moving the form by the offset from the press point also moves this panel, so the
            // cursor returns to dragStart in client coordinates and each event applies only the
            // new movement.
            if (dragging)
            {
                var x = e.Location.X - dragStart.X;
                var y = e.Location.Y - dragStart.Y;
                var form = FindForm();
                form.Left += x;
                form.Top += y;
            }
            else
            {
                var buttonRect = GetCloseButtonBounds();
                var contains = buttonRect.Contains(e.Location);
                // Repaints only when the hover state flips, not on every mouse move.
                if (contains == buttonHovered)
                    return;
                buttonHovered = contains;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e){
            base.OnMouseLeave(e);
            // While dragging, the hover highlight is left as it is; the mouse-up handler ends the
            // drag and repaints.
            if (dragging)
                return;
            buttonHovered = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e){
            base.OnMouseDown(e);
            dragStart = e.Location;
            // A press outside the bar still records dragStart but leaves dragging false, so later
            // moves only update the hover state.
            dragging = IsOnDragBar(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e){
            base.OnMouseUp(e);
            dragging = false;
            Invalidate();
        }

        protected override void OnClick(EventArgs e){
            base.OnClick(e);
            // EventArgs carries no position, so the cursor's screen position is converted to
            // client coordinates to test the button.
            var point = PointToClient(Cursor.Position);
            if (!IsOnCloseButton(point))
                return;
            OnCloseRequested();
        }

        protected override void OnPaint(PaintEventArgs e){
            base.OnPaint(e);
            var g = e.Graphics;
            ApplyHighQuality(g);
            DrawPanel(g);
        }

        private void DrawPanel(Graphics graphics){
            var path = ImageExtensions.CreateRoundedRectPath(0.0f, 0.0f, ClientSize.Width, ClientSize.Height, cornerRadius,
                               cornerRadius);
            var solidBrush = new SolidBrush(FillColor());
            graphics.FillPath(solidBrush, path);
            solidBrush.Dispose();
            if (hidden)
                return;
            var layoutRectangle =
                new Rectangle(0, 0, ClientSize.Width, barHeight);
            if (!string.IsNullOrEmpty(Text))
                TextRenderer.DrawText(graphics, Text, Font, layoutRectangle,
                                      ForeColor, Color.Transparent,
                                      TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter |
                                      TextFormatFlags.NoPadding);
            DrawCloseButton(graphics);
        }

        private void DrawCloseButton(Graphics graphics){
            var num2 = 4;
            var rect = GetCloseButtonBounds();
            // Insets the cross by 4 pixels on each side of the button bounds; with the defaults, a
            // 30-pixel button yields a 22-pixel cross.
            var rectangle = new Rectangle(rect.X + num2, rect.Y + num2, rect.Width - 2 * num2,
                                          rect.Height - 2 * num2);
            if (buttonHovered){
                var solidBrush = new SolidBrush(hoverColor);
                graphics.FillEllipse(solidBrush, rect);
                solidBrush.Dispose();
            }

            var matrix = new System.Drawing.Drawing2D.Matrix();
            // The two lines below form a plus through the center, and rotating 45 degrees about
            // that center turns it into an X; the center uses integer division.
            matrix.RotateAt(45f, new PointF(rectangle.X + rectangle.Width / 2,
                                            rectangle.Y + rectangle.Height / 2));
            graphics.Transform = matrix;
            var pen = new Pen(Color.White, 3f);
            var pt1 = new PointF(rectangle.X, rectangle.Y + rectangle.Height / 2);
            var pt1_1 = new PointF(rectangle.X + rectangle.Width / 2, rectangle.Y);
            var pt2 = new PointF(rectangle.Right, rectangle.Y + rectangle.Height / 2);
            var pt2_2 = new PointF(rectangle.X + rectangle.Width / 2, rectangle.Bottom);
            graphics.DrawLine(pen, pt1, pt2);
            graphics.DrawLine(pen, pt1_1, pt2_2);
            // Replacing the transform with an identity matrix keeps later drawing on this Graphics
            // unrotated.
            graphics.Transform = new System.Drawing.Drawing2D.Matrix();
            pen.Dispose();
            matrix.Dispose();
        }

        /// <summary>
        /// Square button whose side is barHeight minus buttonMargin, inset from the right by
        /// buttonMargin and from the top by half of it; the defaults give 30 by 30 at (Width - 50,
        /// 10).
        /// </summary>
        private Rectangle GetCloseButtonBounds(){
            var size = barHeight - ButtonMargin();
            return new Rectangle(Width - ButtonMargin() - size, buttonMargin / 2, size, size);
        }

        private bool IsOnCloseButton(Point point)
        {
            if (hidden)
                return false;
            return GetCloseButtonBounds().Contains(point);
        }

        /// <summary>
        /// The draggable area is the bar minus cornerRadius on each side; with the defaults it
        /// spans x 20 to Width - 20 over the top 50 pixels, an area that includes the close button.
        /// </summary>
        private bool IsOnDragBar(Point point)
        {
            if (!dragEnabled)
                return false;
            return new Rectangle(cornerRadius, 0, ClientSize.Width - 2 * cornerRadius, barHeight).Contains(point);
        }

        protected static void ApplyHighQuality(Graphics graphics){
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
        }

        /// <summary>
        /// Lock-free add: combines the new handler with the list just read and swaps the result in
        /// only if the field still holds that list, otherwise retries with the newer list, so
        /// concurrent adds and removes are not lost.
        /// </summary>
        public void AddCloseRequested(EventHandler value)
        {
            var current = closeRequested;
            EventHandler eventHandler;
            do
            {
                eventHandler = current;
                var comparand = (EventHandler) Delegate.Combine(eventHandler, value);
                current = Interlocked.CompareExchange(ref closeRequested, comparand, eventHandler);
            } while (current != eventHandler);
        }

        /// <summary>
        /// Uses the same retry loop as AddCloseRequested with Delegate.Remove; removing a handler
        /// that is not subscribed leaves the list unchanged.
        /// </summary>
        public void RemoveCloseRequested(EventHandler value)
        {
            var current = closeRequested;
            EventHandler eventHandler;
            do
            {
                eventHandler = current;
                var comparand = (EventHandler) Delegate.Remove(eventHandler, value);
                current = Interlocked.CompareExchange(ref closeRequested, comparand, eventHandler);
            } while (current != eventHandler);
        }

        protected virtual void OnCloseRequested()
        {
            // The null check means that a click with no subscribers does nothing.
            closeRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
