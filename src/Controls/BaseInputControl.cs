/*
 * Base for framed input fields. A subclass creates the inner control, stores it in inputControl
 * and calls InitializeFrame. From then on, every paint draws a rounded outline, a label above it
 * and optional helper text below it, and repositions the inner control inside the outline. The
 * height is split into equal rows, and all geometry comes from that row height. The border color
 * is the error color when hasError is set, otherwise the focus color while the inner control has
 * focus, otherwise the idle color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Text;

namespace Controls{
    internal abstract class BaseInputControl : Control{
        /// <summary>
        /// Rows the height is split into: the outline spans rows 1 to 6, and the two extra rows
        /// below it hold the helper text.
        /// </summary>
        private const int RowsWithHelperText = 8;
        private const int RowsWithoutHelperText = 6;
        protected string helperText = StringTable.GetString0();
        protected Color idleColor = Color.Gray;
        protected Color focusColor = Color.Green;
        protected Color errorColor = Color.Red;
        protected Control inputControl;
        protected bool hasFocus;
        protected bool hasError;
        protected int strokeWidth = 4;
        protected bool showLabel = true;
        protected bool showHelperText = true;

        public Control InnerControl(){
            return inputControl;
        }

        public string HelperText(){
            return helperText;
        }

        /// <summary>
        /// Repaints only when the text actually changes; most of the color and flag setters below
        /// just store values, which show on the next paint.
        /// </summary>
        public void HelperText(string value){
            var str = helperText;
            helperText = value;
            if (str != value)
                Invalidate();
        }

        public Color IdleColor(){
            return idleColor;
        }

        public void IdleColor(Color value){
            idleColor = value;
        }

        public Color FocusColor(){
            return focusColor;
        }

        public void FocusColor(Color value){
            focusColor = value;
        }

        public Color ErrorColor(){
            return errorColor;
        }

        public void ErrorColor(Color value){
            errorColor = value;
        }

        public bool HasFocus(){
            return hasFocus;
        }

        public void HasFocus(bool value){
            hasFocus = value;
        }

        public bool HasError(){
            return hasError;
        }

        public void HasError(bool value){
            var flag = hasError;
            hasError = value;
            if (flag != value)
                Invalidate();
        }

        /// <summary>
        /// This pair reads and writes strokeWidth, which DrawBorder uses as the radius of each
        /// corner arc and as the inset of the straight edges.
        /// </summary>
        public int CornerRadius(){
            return strokeWidth;
        }

        public void CornerRadius(int value){
            strokeWidth = value;
        }

        public bool ShowLabel(){
            return showLabel;
        }

        public void ShowLabel(bool value){
            showLabel = value;
        }

        public bool ShowHelperText(){
            return showHelperText;
        }

        public void ShowHelperText(bool value){
            showHelperText = value;
        }

        /// <summary>
        /// inputControl must already be assigned, because it is added as a child here and its focus
        /// events are hooked so the frame repaints in the new color.
        /// </summary>
        protected void InitializeFrame(){
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint,
                     true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            Controls.Add(inputControl);
            inputControl.GotFocus += OnInnerGotFocus;
            inputControl.LostFocus += OnInnerLostFocus;
        }

        protected void OnInnerLostFocus(object sender, EventArgs e){
            hasFocus = false;
            Invalidate();
        }

        protected void OnInnerGotFocus(object sender, EventArgs e){
            hasFocus = true;
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e){
            base.OnTextChanged(e);
            Invalidate();
        }

        /// <summary>
        /// Uses the same priority as the painted border: the error color overrides focus, and focus
        /// is read from the inner control itself rather than from hasFocus.
        /// </summary>
        public Color GetBorderColor(){
            if (!hasError)
                return inputControl.Focused ? focusColor : idleColor;
            return errorColor;
        }

        protected override void OnPaint(PaintEventArgs e){
            base.OnPaint(e);
            ApplyHighQuality(e.Graphics);
            DrawFrame(e.Graphics);
        }

        private void DrawFrame(Graphics graphics){
            var width = ClientRectangle.Width;
            var height = ClientRectangle.Height;
            // The division is done on integers before the float conversion: a height of 80 gives a
            // unit of 10 with helper text, and 80/6 truncates to 13 without it.
            float unit =
                height /
                (showHelperText ? RowsWithHelperText : RowsWithoutHelperText);
            var color = hasError ? errorColor : inputControl.Focused ? focusColor : idleColor;
            var pen = new Pen(color, 2f);
            // Outline rectangle from row 1 to row 6; the 1-pixel x offset and the width 2 pixels
            // shorter keep the 2-pixel pen inside the client area.
            var r = new RectangleF(1f, unit, width - 2,
                                   5f * unit - 1f);
            // The label band covers rows 0 to 2 and starts one unit in, so the label text is
            // vertically centered on the outline's top edge at row 1.
            var rectangle1 = new Rectangle(Convert.ToInt32(unit), 0,
                                           Convert.ToInt32((float) width - unit),
                                           Convert.ToInt32(2f * unit));
            var rectangle2 = new Rectangle(0, Convert.ToInt32((float) height - 2f * unit),
                                           width, Convert.ToInt32(2f * unit));
            var locationX = Convert.ToInt32(unit);
            // Centers the inner control in rows 2 to 5: with unit 10 and an inner height of 20,
            // top is 20 + (30 - 20) / 2 = 25.
            var val2 = Convert.ToInt32(2f * unit + (3f * unit - inputControl.ClientSize.Height) / 2f);
            var innerWidth = Convert.ToInt32((float) width - 2f * unit);
            // showLabel gates only the outline, since DrawTexts draws the label whenever Text is
            // non-empty; the measured label width sizes the gap in the top edge.
            if (showLabel)
                DrawBorder(graphics, pen, r, unit, ImageExtensions.MeasureStringSize(Text, Font, 0, 0).Width);
            DrawTexts(graphics, color, rectangle1, rectangle2);
            // Layout runs inside the paint pass, so the inner control follows any resize;
            // subclasses override it to reserve space on the right.
            LayoutInnerControl(graphics, locationX, val2, innerWidth);
            pen.Dispose();
        }

        protected virtual void LayoutInnerControl(Graphics graphics, int x, int y, int width){
            inputControl.Left = x;
            inputControl.Top = y;
            inputControl.Width = width;
        }

        protected void DrawTexts(Graphics graphics, Color color, Rectangle headerRect,
                           Rectangle dataRect){
            if (!string.IsNullOrEmpty(Text))
                TextRenderer.DrawText(graphics, Text, Font, headerRect, color, Color.Transparent,
                                      TextFormatFlags.VerticalCenter |
                                      TextFormatFlags.NoPadding);
            if (!showHelperText || string.IsNullOrEmpty(helperText))
                return;
            TextRenderer.DrawText(graphics, helperText, Font, dataRect, color, Color.Transparent,
                                  TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Draws the outline as four straight edges joined by quarter arcs, leaving a gap in the
        /// top edge from e - 2 to e + textSpace + 4 for the label. Example: x 1, e 10, textSpace 40
        /// and width 258 give a first top segment that ends at 9 and a second one that starts at
        /// 55.
        /// </summary>
        protected void DrawBorder(Graphics graphics, Pen pen, RectangleF rect, float e,
                           float textSpace){
            float num1 = strokeWidth * 2;
            var x = rect.X;
            var y = rect.Y;
            var height = rect.Height;
            var width = rect.Width;
            graphics.DrawLine(pen, x, y + height - strokeWidth, x, y + strokeWidth);
            var rect1 = new RectangleF(x, y, num1, num1);
            graphics.DrawArc(pen, rect1, 180f, 90f);
            // The Max keeps the first segment's end at least one pixel right of the left edge when
            // e is small; the Min below keeps the gap's end left of the top-right arc when the
            // label is wide.
            graphics.DrawLine(pen, x + strokeWidth, y, Math.Max(x + 1f, x + e - 2f), y);
            graphics.DrawLine(pen, Math.Min(x + width - strokeWidth - 1f, x + e + textSpace + 4.0f), y,
                              x + width - strokeWidth, y);
            rect1.X = x + width - num1;
            graphics.DrawArc(pen, rect1, 270f, 90f);
            graphics.DrawLine(pen, x + width, y + strokeWidth, x + width, y + height - strokeWidth);
            rect1.Y = y + height - num1;
            graphics.DrawArc(pen, rect1, 0.0f, 90f);
            graphics.DrawLine(pen, x + width - strokeWidth, y + height, x + strokeWidth, y + height);
            rect1.X = x;
            graphics.DrawArc(pen, rect1, 90f, 90f);
        }

        /// <summary>
        /// Builds the same outline as DrawBorder as a GraphicsPath, except that the label gap ends
        /// at textSpace + 2 rather than + 4.
        /// </summary>
        protected System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(RectangleF rect, float e,
                                                            float textSpace){
            var gp = new System.Drawing.Drawing2D.GraphicsPath();
            float num1 = strokeWidth * 2;
            var x = rect.X;
            var y = rect.Y;
            var height = rect.Height;
            var width = rect.Width;
            gp.AddLine(x, y + height - strokeWidth, x, y + strokeWidth);
            var rect1 = new RectangleF(x, y, num1, num1);
            gp.AddArc(rect1, 180f, 90f);
            gp.AddLine(x + strokeWidth, y, Math.Max(x + 1f, x + e - 2f), y);
            gp.AddLine(Math.Min(x + width - strokeWidth - 1f, x + e + textSpace + 2.0f), y,
                       x + width - strokeWidth, y);
            rect1.X = x + width - num1;
            gp.AddArc(rect1, 270f, 90f);
            gp.AddLine(x + width, y + strokeWidth, x + width, y + height - strokeWidth);
            rect1.Y = y + height - num1;
            gp.AddArc(rect1, 0.0f, 90f);
            gp.AddLine(x + width - strokeWidth, y + height, x + strokeWidth, y + height);
            rect1.X = x;
            gp.AddArc(rect1, 90f, 90f);
            return gp;
        }

        protected static void ApplyHighQuality(Graphics graphics){
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
        }

        /// <summary>
        /// Returns the inner control's text, which is separate from this control's own Text, drawn
        /// as the label.
        /// </summary>
        public string GetInnerText(){
            return inputControl.Text;
        }
    }
}
