/*
 * Paints a tab-shaped badge: a tab with rounded top corners, sized to the measured Text plus left
 * and right padding, sitting on a strip of height bottomInset that spans the full control width.
 * The text is drawn inside the tab at the padding offset. The setters only store values, which
 * take effect at the next repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Controls {
    internal class BadgeControl : Control {
        private Color fillColor = Color.Gray;
        private int bottomInset = 4;
        private int cornerRadius = 8;
        private int minimumWidth = 4;

        public Color FillColor() {
            return fillColor;
        }

        public void FillColor(Color value) {
            fillColor = value;
        }

        public int BottomInset() {
            return bottomInset;
        }

        public void BottomInset(int value) {
            bottomInset = value;
        }

        public int CornerRadius() {
            return cornerRadius;
        }

        public void CornerRadius(int value) {
            cornerRadius = value;
        }

        public int MinimumWidth() {
            return minimumWidth;
        }

        public void MinimumWidth(int value) {
            minimumWidth = value;
        }

        public BadgeControl() {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint,
                     true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            ApplyHighQuality(e.Graphics);
            DrawBadge(e.Graphics);
        }

        private void DrawBadge(Graphics graphics) {
            var paramInt1 = Padding.Left;
            var paramInt2 = Padding.Top;
            var num1 = ClientSize.Width;
            int num2 = ClientSize.Height;
            var sizeF = ImageExtensions.MeasureStringSize(Text, Font, 0, 0);
            // The tab is never narrower than minimumWidth, so an empty Text still yields a visible
            // tab; only the width of sizeF is used afterwards.
            sizeF = new SizeF(Math.Max(minimumWidth, sizeF.Width), sizeF.Width);
            var r = new RectangleF(0.0f, 0.0f, sizeF.Width + paramInt1 + Padding.Right, num2);
            var gp = new System.Drawing.Drawing2D.GraphicsPath();
            // The path starts along the bottom edge; each added segment is joined to the previous
            // end point, and CloseAllFigures closes the shape back to the bottom-left corner.
            gp.AddLine(0, ClientSize.Height, ClientSize.Width, ClientSize.Height);
            // Example: in a 200x30 control with bottomInset 4 and a tab 46 wide, this runs from
            // (200,26) back to (46,26), so the strip covers rows 26 to 30 to the right of the tab.
            gp.AddLine(num1, num2 - bottomInset, r.Width, num2 - bottomInset);
            var f = cornerRadius * 2;
            var rect1 = new RectangleF(r.Width - f, 0.0f, f, f);
            // Rounds the tab's top-right corner, sweeping counter-clockwise from its right side to
            // its top; the next arc rounds the top-left corner down to the left edge.
            gp.AddArc(rect1, 0.0f, -90f);
            var rect2 = new RectangleF(0.0f, 0.0f, f, f);
            gp.AddArc(rect2, 270f, -90f);
            gp.CloseAllFigures();
            using (var solidBrush1 = new SolidBrush(fillColor)) {
                using (var solidBrush2 = new SolidBrush(ForeColor)) {
                    graphics.FillPath(solidBrush1, gp);
                    graphics.DrawString(Text, Font, solidBrush2, new PointF(paramInt1, paramInt2),
                                   StringFormat.GenericTypographic);
                }
            }
        }

        private static void ApplyHighQuality(Graphics graphics) {
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
        }
    }
}
