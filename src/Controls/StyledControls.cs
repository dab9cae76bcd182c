/*
 * Defines several self-drawn WinForms controls: a two-sided stepper button, a wedge-shaped
 * progress bar, a label and a flow panel with dots in their corners, a hexagon label panel with a
 * hover color, and a round indicator that can be locked. Each control draws in OnPaint with GDI+
 * on top of the base control's own painting. Most appearance setters call Invalidate so that the
 * next paint uses the new value. Shared geometry and image work goes to ImageExtensions, and
 * default captions come from StringTable. The StepperButton and the HexagonLabelPanel read the
 * live Cursor.Position instead of event coordinates. The classes share no state with one another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Text;

namespace Controls
{
    /// <summary>
    /// 左右步进按钮控件。
    /// </summary>
    class StepperButton : Control
    {
        #region ========== 自定义属性 ==========
        /// <summary>
        /// 按住时连发的间隔(毫秒)。
        /// </summary>
        public int RepeatInterval
        {
            get { return repeatInterval; }
            set
            {
                // Values outside 1 to 1000 ms are dropped without an error, and both the field and
                // the timer keep their old interval. An accepted value goes straight to the timer,
                // so it also applies while the button is held.
                if (value < 1 || value > 1000)
                    return;
                repeatInterval = value;
                repeatTimer.Interval = repeatInterval;
            }
        }

        /// <summary>
        /// 按下连发事件。
        /// </summary>
        public EventHandler StepHandler
        {
            get { return stepHandler; }
            // Called after each repeat-timer tick on which the pointer is over the left or right
            // part. A single click steps through OnClick without calling it.
            set { stepHandler = value; }
        }

        /// <summary>
        /// 右边的字符。
        /// </summary>
        public string RightText
        {
            get { return rightText; }
            set
            {
                rightText = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 左边的字符。
        /// </summary>
        public string LeftText
        {
            get { return leftText; }
            set
            {
                leftText = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 正常的颜色。
        /// </summary>
        public Color LeftColor
        {
            get { return leftColor; }
            set
            {
                leftColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 高亮的颜色。
        /// </summary>
        public Color RightColor
        {
            get { return rightColor; }
            set
            {
                rightColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 步长(Step)。
        /// </summary>
        public int StepSize
        {
            get { return stepSize; }
            set { stepSize = value; }
        }

        /// <summary>
        /// 当前值(CurrentValue)。
        /// </summary>
        public int CurrentValue
        {
            get { return currentValue; }
            // Stored as given, with no clamping. The value is forced into MinValue..MaxValue only
            // when TryStep next runs.
            set { currentValue = value; }
        }

        /// <summary>
        /// 最小值(MinValue)。
        /// </summary>
        public int MinValue
        {
            get { return minValue; }
            // Changing either bound does not re-clamp CurrentValue. TryStep applies the bounds on
            // the next step.
            set { minValue = value; }
        }

        /// <summary>
        /// 最大值(MaxValue)。
        /// </summary>
        public int MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        /// <summary>
        /// 是否绘制样式。
        /// </summary>
        public bool ShowDivider
        {
            get { return showDivider; }
            set
            {
                showDivider = value;
                Invalidate();
            }
        }
        #endregion ========== 自定义属性 ==========

        #region ========== 成员变量 ==========

        private int stepSize = 1;
        private int currentValue;
        private int minValue;
        private int maxValue = 100;
        private bool showDivider = true;
        private Color leftColor = Color.DarkGray;
        private Color rightColor = Color.Orange;
        /// <summary>
        /// True between mouse down and mouse up. DrawControl uses it to highlight the half under
        /// the pointer.
        /// </summary>
        private bool pressed;
        /// <summary>
        /// The default side captions come from the application's string table.
        /// </summary>
        private string rightText = StringTable.GetString92();
        private string leftText = StringTable.GetString56();
        /// <summary>
        /// Drives repeat stepping while a button is held. It is created disabled, enabled by
        /// OnMouseDown and disabled by OnMouseUp.
        /// </summary>
        private System.Windows.Forms.Timer repeatTimer;
        private int repeatInterval = 50;
        private System.EventHandler stepHandler;
        #endregion ========== 成员变量 ==========

        public StepperButton()
        {
            // A WinForms timer raises Tick on the UI thread, so the handler can read
            // Cursor.Position and the control size directly.
            repeatTimer = new System.Windows.Forms.Timer { Interval = repeatInterval, Enabled = false };
            repeatTimer.Tick += OnRepeatTimerTick;
        }

        private void OnRepeatTimerTick(object sender, EventArgs e)
        {
            // The handler runs only when TryStep finds the pointer over a side. With the pointer
            // over the middle caption, the tick does nothing.
            if (TryStep())
            {
                if (stepHandler != null)
                    stepHandler(sender, e);
            }
        }

        /// <summary>
        /// Chooses the direction from the live cursor position, so dragging across the control
        /// while it is held changes direction mid-repeat. Returns true whenever the pointer is over
        /// a side, even if clamping left the value unchanged. Example: with MinValue 0,
        /// CurrentValue 0 and StepSize 1, a left step computes -1, clamps back to 0 and still
        /// returns true.
        /// </summary>
        private bool TryStep()
        {
            if (IsPointerOnLeft())
            {
                currentValue -= stepSize;
                currentValue = Math.Min(maxValue, Math.Max(minValue, currentValue));
                return true;
            }
            if (IsPointerOnRight())
            {
                currentValue += stepSize;
                currentValue = Math.Max(minValue, Math.Min(currentValue, maxValue));
                return true;
            }
            return false;
        }

        protected override void OnClick(EventArgs e)
        {
            // A click applies one step, on top of any timer ticks that fired while the button was
            // held. StepHandler is not raised for this step.
            TryStep();
            base.OnClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Repeating starts on any mouse button, and the first tick comes one RepeatInterval
            // later.
            repeatTimer.Enabled = true;
            if (!pressed)
            {
                pressed = true;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Stopping the timer here ends repeating. The pressed highlight is cleared only if it
            // was set.
            repeatTimer.Enabled = false;
            if (pressed)
            {
                pressed = false;
                Invalidate();
            }
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawControl(e.Graphics);
        }

        /// <summary>
        /// 绘制左右两个圆角区域及中间的文字。
        /// </summary>
        void DrawControl(Graphics g)
        {
            // With ShowDivider false, nothing custom is drawn and only the base Control paint
            // remains.
            if (showDivider)
            {
                //参数
                int middleLength = Text.Length == 0 ? 0 : TextRenderer.MeasureText(Text, Font).Width + 8;
                // The middle cell is the caption width plus 8 px of padding, or 0 for empty Text.
                // The remaining width is split between the two sides, with the right side one
                // pixel narrower so its border stays inside. Example: Width 120 and a 30 px
                // caption give middle 38, left (120-38)/2 = 41 and right 120-41-38-1 = 40.
                int leftLength = (Width - middleLength) / 2;
                int rightLength = Width - leftLength - middleLength - 1;
                // The radius works out to Height/2, because the -1 and +1 cancel. Example: Height
                // 30 gives 15, a half-round cap at each outer end.
                int corner = Height / 2 - 1 + 1;
                //区域
                Rectangle leftRectangle = new Rectangle(0, 0, leftLength, Height - 1);
                // Both rectangles are Height-1 tall so the one-pixel border stays within the
                // client area.
                Rectangle rightRectangle = new Rectangle(leftLength + middleLength, 0, rightLength, Height - 1);
                GraphicsPath leftPath = ImageExtensions.CreateRoundedRectangle(leftRectangle, corner, true, false, false, true);
                GraphicsPath rightPath = ImageExtensions.CreateRoundedRectangle(rightRectangle, corner, false, true, true, false);
                //绘图
                SolidBrush normalBrush = new SolidBrush(leftColor);
                SolidBrush highlightBrush = new SolidBrush(rightColor);
                // The border comes from LeftColor darkened by 0.2, so it follows the normal color
                // and not the highlight.
                Pen borderPen = new Pen(ControlPaint.Dark(leftColor, 0.2f));
                if (pressed)
                {
                    // The lit half follows the pointer with the same boundaries as IsPointerOnLeft
                    // and IsPointerOnRight, so it matches the direction TryStep steps. With the
                    // pointer over the middle, neither half is lit.
                    int x = PointToClient(Cursor.Position).X;
                    if (x < leftLength)
                    {
                        g.FillPath(highlightBrush, leftPath);
                        g.FillPath(normalBrush, rightPath);
                    }
                    else if (x >= leftLength + middleLength)
                    {
                        g.FillPath(normalBrush, leftPath);
                        g.FillPath(highlightBrush, rightPath);
                    }
                    else
                    {
                        g.FillPath(normalBrush, leftPath);
                        g.FillPath(normalBrush, rightPath);
                    }
                }
                else
                {
                    g.FillPath(normalBrush, leftPath);
                    g.FillPath(normalBrush, rightPath);
                }
                // Outlines are drawn after both fills so that neither fill covers the other's
                // border.
                g.DrawPath(borderPen, leftPath);
                g.DrawPath(borderPen, rightPath);
                //中间
                if (middleLength > 0)
                {
                    // The middle cell is filled over the inner ends of the side paths and carries
                    // the Text caption.
                    Rectangle rect = new Rectangle(leftLength, 0, middleLength, Height - 1);
                    g.FillRectangle(normalBrush, rect);
                    g.DrawRectangle(borderPen, rect);
                    DrawCenteredText(g, rect, Text, ForeColor);
                }
                //左右文字
                DrawCenteredText(g, leftRectangle, leftText, ForeColor);
                DrawCenteredText(g, rightRectangle, rightText, ForeColor);
                //释放资源
                normalBrush.Dispose();
                highlightBrush.Dispose();
                borderPen.Dispose();
                leftPath.Dispose();
                rightPath.Dispose();
            }
        }

        private void DrawCenteredText(Graphics g, Rectangle rectangle, string text, Color color)
        {
            // A transparent background keeps the filled shape visible behind the text, and both
            // flags centre the text in the given rectangle.
            TextRenderer.DrawText(g, text, Font, rectangle, color, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// 指针是否在左边。
        /// </summary>
        private bool IsPointerOnLeft()
        {
            // Repeats the width split from DrawControl so that hit-testing matches the drawing. A
            // change to the padding or the split must be made in all three places.
            int middleLength = Text.Length == 0 ? 0 : TextRenderer.MeasureText(Text, Font).Width + 8;
            int leftLength = (Width - middleLength) / 2;
            return PointToClient(Cursor.Position).X < leftLength;
        }

        /// <summary>
        /// 指针是否在右边。
        /// </summary>
        private bool IsPointerOnRight()
        {
            // X at or beyond leftLength+middleLength counts as right, and X below leftLength
            // counts as left. With an empty caption the two ranges meet, so every point belongs to
            // one side.
            int middleLength = Text.Length == 0 ? 0 : TextRenderer.MeasureText(Text, Font).Width + 8;
            int leftLength = (Width - middleLength) / 2;
            return PointToClient(Cursor.Position).X >= leftLength + middleLength;
        }

        /// <summary>
        /// 清理正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The timer is stopped and disposed whatever the disposing flag is, and then the base
            // control is released.
            repeatTimer.Enabled = false;
            repeatTimer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// 画三角控件。
    /// </summary>
    class WedgeProgressBar : Control
    {
        #region ========== 自定义属性 ==========
        /// <summary>
        /// 方向，为false时左右镜像。
        /// </summary>
        public bool Reversed
        {
            get { return reversed; }
            set
            {
                reversed = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 范围最小值(MinValue)。
        /// </summary>
        public int Minimum
        {
            get { return minimum; }
            set
            {
                // Changing the range does not re-check Value against it; only the Value setter
                // validates.
                minimum = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 范围最大值(MaxValue)。
        /// </summary>
        public int Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 当前值(CurrentValue)。
        /// </summary>
        public int Value
        {
            get { return value; }
            set
            {
                //容错(Error tolerance)
                if (value < minimum || value > maximum)
                    return;
                // An out-of-range value is ignored, so the previous Value and the previous picture
                // stay. Both bounds are inclusive: with a range of 0..100, both 0 and 100 are
                // accepted.
                this.value = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 一般颜色。
        /// </summary>
        public Color FillColor
        {
            get { return fillColor; }
            set
            {
                fillColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 背景颜色。
        /// </summary>
        public Color TrackColor
        {
            get { return trackColor; }
            set
            {
                trackColor = value;
                Invalidate();
            }
        }
        #endregion ========== 自定义属性 ==========

        #region ========== 成员变量 ==========
        int minimum;
        int maximum = 100;
        int value;
        Color fillColor = Color.Orange;
        Color trackColor = Color.Gray;
        /// <summary>
        /// Defaults to true, which is the orientation drawn without the point transform.
        /// </summary>
        bool reversed = true;
        #endregion ========== 成员变量 ==========

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawWedge(e.Graphics);
        }

        private void DrawWedge(Graphics g)
        {
            //三角底
            PointF[] triangle = new PointF[] { new Point(0, Height), new Point(Width, Height), new Point(Width, 0) };
            // The track is a right triangle with its right angle at the bottom-right: thin at the
            // left and full height at the right. For Reversed false, the points pass through
            // ImageExtensions.MirrorPoints about the origin and then TranslatePoints by (Width,
            // 0). The filled part below gets the same transform, so the two stay aligned.
            if (!reversed)
                triangle = ImageExtensions.TranslatePoints(ImageExtensions.MirrorPoints(triangle, new PointF(0, 0), 1), new PointF(Width, 0));
            //三角形
            SolidBrush backBrush = new SolidBrush(trackColor);
            // Anti-aliasing is set before any fill so that both triangles get smooth diagonal
            // edges.
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.FillPolygon(backBrush, triangle);
            //画当前值部分
            if (value > minimum)
            {
                // The fill width is the value's share of the range, and its height is scaled by
                // Height/Width. This gives a smaller triangle similar to the track that shares its
                // bottom-left corner. Example: Width 200, Height 50, range 0..100 and Value 25
                // give xx = 25*200/100 = 50 and yy = 50*50/200 = 12 after integer division.
                // Nothing is filled at Value == Minimum.
                int xx = (value - minimum) * Width / (maximum - minimum);
                int yy = Height * xx / Width;
                PointF[] triangle2 = new PointF[] { new Point(0, Height), new Point(xx, Height), new Point(xx, Height - yy) };
                if (!reversed)
                    triangle2 = ImageExtensions.TranslatePoints(ImageExtensions.MirrorPoints(triangle2, new PointF(0, 0), 1), new PointF(Width, 0));
                SolidBrush foreBrush = new SolidBrush(fillColor);
                g.FillPolygon(foreBrush, triangle2);
                foreBrush.Dispose();
            }
            // The caption is drawn after both fills so it stays on top.
            DrawCaption(g);
            backBrush.Dispose();
        }

        private void DrawCaption(Graphics g)
        {
            // The text box is full size but moved down by Height/6 and right by Width/6 (left for
            // Reversed false), so the centred text sits off the middle. Example: Width 120 and
            // Height 60 put the box at (20,10) with the text centre at (80,40). For Reversed false
            // the box starts at (-20,10) and the centre is at (40,40).
            Rectangle rectangle = new Rectangle(Width / 6, Height / 6, Width, Height);
            if (!reversed)
                rectangle = new Rectangle(-Width / 6, Height / 6, Width, Height);
            //文字
            TextRenderer.DrawText(g, Text, Font, rectangle, ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>
    /// 画四角上的小圆的Label。
    /// </summary>
    class CornerDotLabel : System.Windows.Forms.Label
    {
        #region ========== 自定义属性 ==========
        public int DotRadius
        {
            get { return dotRadius; }
            set
            {
                dotRadius = value;
                this.Invalidate();
            }
        }

        public int DotMargin
        {
            get { return dotMargin; }
            set { dotMargin = value; }
        }

        public Color DotColor
        {
            get { return dotColor; }
            set
            {
                dotColor = value;
                this.Invalidate();
            }
        }
        #endregion ========== 自定义属性 ==========

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // The dots are drawn after the base Label paint, so they sit over its text and
            // background.
            DrawCornerDots(e.Graphics);
        }

        private void DrawCornerDots(Graphics g)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // Each dot fills a square with side 2*DotRadius, placed DotMargin px in from its
            // corner and measured against Width and Height. Example: radius 4, margin 4 and Width
            // 100 put the right-hand dots at x = 100-8-4 = 88, spanning 88 to 96.
            int diameter = dotRadius * 2;
            Rectangle topLeft = new Rectangle(dotMargin, dotMargin, diameter, diameter);
            Rectangle topRight = new Rectangle(this.Width - diameter - dotMargin, dotMargin, diameter, diameter);
            Rectangle bottomRight = new Rectangle(this.Width - diameter - dotMargin, this.Height - diameter - dotMargin, diameter, diameter);
            Rectangle bottomLeft = new Rectangle(dotMargin, this.Height - diameter - dotMargin, diameter, diameter);
            SolidBrush brush = new SolidBrush(dotColor);
            g.FillEllipse(brush, topLeft);
            g.FillEllipse(brush, topRight);
            g.FillEllipse(brush, bottomRight);
            g.FillEllipse(brush, bottomLeft);
            brush.Dispose();
        }

        private Color dotColor = Color.DarkGray;
        private int dotRadius = 4;
        private int dotMargin = 4;
    }

    /// <summary>
    /// 四边有小圆的Flow。
    /// </summary>
    class CornerDotPanel : System.Windows.Forms.FlowLayoutPanel
    {
        #region ========== 自定义属性 ==========
        public int DotRadius
        {
            get { return dotRadius; }
            set
            {
                dotRadius = value;
                this.Invalidate();
            }
        }

        public int DotMargin
        {
            get { return dotMargin; }
            set { dotMargin = value; }
        }

        public Color DotColor
        {
            get { return dotColor; }
            set
            {
                dotColor = value;
                this.Invalidate();
            }
        }
        #endregion ========== 自定义属性 ==========

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // Child controls are separate windows drawn above this paint, so one placed near a
            // corner can hide a dot.
            DrawCornerDots(e.Graphics);
        }

        private void DrawCornerDots(Graphics g)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            int diameter = dotRadius * 2;
            Rectangle topLeft = new Rectangle(dotMargin, dotMargin, diameter, diameter);
            // Unlike the label, the panel measures from ClientSize, which leaves out the border
            // and scrollbars, so the right and bottom dots stay inside them.
            Rectangle topRight = new Rectangle(this.ClientSize.Width - diameter - dotMargin, dotMargin, diameter, diameter);
            Rectangle bottomRight = new Rectangle(this.ClientSize.Width - diameter - dotMargin, this.ClientSize.Height - diameter - dotMargin, diameter, diameter);
            Rectangle bottomLeft = new Rectangle(dotMargin, this.ClientSize.Height - diameter - dotMargin, diameter, diameter);
            SolidBrush brush = new SolidBrush(dotColor);
            g.FillEllipse(brush, topLeft);
            g.FillEllipse(brush, topRight);
            g.FillEllipse(brush, bottomRight);
            g.FillEllipse(brush, bottomLeft);
            brush.Dispose();
        }

        private Color dotColor = Color.DarkGray;
        private int dotRadius = 4;
        private int dotMargin = 4;
    }

    /// <summary>
    /// 六边形选项框控件。
    /// </summary>
    class HexagonLabelPanel : System.Windows.Forms.Panel
    {
        #region ========== 自定义属性 ==========
        public bool Hidden
        {
            get { return hidden; }
            set
            {
                // Hiding resets the fill to BaseColor so that a hover color is not kept. Showing
                // again keeps whatever color is current.
                hidden = value;
                if (value)
                    currentColor = baseColor;
                //使样式改变时生效，
                this.Invalidate();
            }
        }

        public bool HoverEnabled
        {
            get { return hoverEnabled; }
            set
            {
                // Toggling in either direction drops any active hover color back to BaseColor.
                hoverEnabled = value;
                currentColor = baseColor;
                this.Invalidate();
            }
        }

        /// <summary>
        /// A negative index, the default -1, draws the text without a letter prefix. An index of 0
        /// or more adds the prefix built in DrawLabelText.
        /// </summary>
        public int LetterIndex
        {
            get { return letterIndex; }
            set
            {
                letterIndex = value;
            }
        }

        /// <summary>
        /// This is in degrees. Its tangent times half the height gives how far each slanted edge
        /// reaches inward, and 0 gives vertical ends.
        /// </summary>
        public int SlopeAngle
        {
            get { return slopeAngle; }
            set
            {
                slopeAngle = value;
            }
        }

        /// <summary>
        /// This and the following inset and color setters store the value without repainting, so
        /// the next paint uses it.
        /// </summary>
        public int BorderWidth
        {
            get { return borderWidth; }
            set
            {
                borderWidth = value;
            }
        }

        public int LeftInset
        {
            get { return leftInset; }
            set
            {
                leftInset = value;
            }
        }

        public int RightInset
        {
            get { return rightInset; }
            set
            {
                rightInset = value;
            }
        }

        public Color BorderColor
        {
            set
            {
                borderColor = value;
            }
            get
            {
                return borderColor;
            }
        }

        /// <summary>
        /// Also replaces the current fill color, so setting it during a hover removes the hover
        /// color until the mouse enters again.
        /// </summary>
        public Color BaseColor
        {
            set
            {
                baseColor = value;
                currentColor = baseColor;
                this.Invalidate();
            }
            get
            {
                return baseColor;
            }
        }

        public Color HoverColor
        {
            set
            {
                hoverColor = value;
            }
            get
            {
                return hoverColor;
            }
        }

        public Color LetterColor
        {
            set
            {
                letterColor = value;
            }
            get
            {
                return letterColor;
            }
        }

        /// <summary>
        /// The width between the two side insets. DrawShape uses it minus one for the gradient
        /// centre and for the text box.
        /// </summary>
        public int InnerWidth
        {
            get { return this.Width - leftInset - rightInset; }
        }
        #endregion ========== 自定义属性 ==========

        #region ========== 成员变量 ==========
        /// <summary>
        /// 不绘制样式。
        /// </summary>
        private bool hidden;
        /// <summary>
        /// 左间隙。
        /// </summary>
        private int leftInset = 2;
        /// <summary>
        /// 右间隙。
        /// </summary>
        private int rightInset = 2;
        /// <summary>
        /// 厚度。
        /// </summary>
        private int borderWidth = 2;
        /// <summary>
        /// 切角角度。
        /// </summary>
        private int slopeAngle = 30;
        /// <summary>
        /// 线条颜色。
        /// </summary>
        private Color borderColor = Color.Orange;
        /// <summary>
        /// 普通颜色。
        /// </summary>
        private Color baseColor = Color.DarkBlue;
        /// <summary>
        /// 背景颜色。
        /// </summary>
        private Color currentColor = Color.DarkBlue;
        /// <summary>
        /// 悬停颜色。
        /// </summary>
        private Color hoverColor = Color.DarkOrange;
        /// <summary>
        /// 序号颜色。
        /// </summary>
        private Color letterColor = Color.Orange;
        /// <summary>
        /// 序号。
        /// </summary>
        private int letterIndex = -1;
        /// <summary>
        /// 有悬停效果。
        /// </summary>
        private bool hoverEnabled = true;

        /// <summary>
        /// Color.Empty makes the gradient take its centre and edge colors from the current fill. A
        /// non-empty value overrides that, hover or not.
        /// </summary>
        public Color centerGlowColor = Color.Empty;
        public Color edgeGlowColor = Color.Empty;
        #endregion ========== 成员变量 ==========
        protected override void OnTextChanged(System.EventArgs e)
        {
            // Text is drawn as part of the shape, so a text change must trigger a repaint.
            this.Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            if (!hoverEnabled)
                return;
            // The hover color is painted at once through RedrawNow, without waiting for a queued
            // paint message.
            currentColor = hoverColor;
            RedrawNow();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            if (!hoverEnabled)
                return;
            currentColor = baseColor;
            RedrawNow();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawShape(e.Graphics);
        }

        private void DrawShape(Graphics g)
        {
            //无样式
            if (hidden)
                return;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // The inset pen alignment keeps the border stroke inside the polygon outline.
            Pen pen = new Pen(borderColor);
            pen.Width = this.borderWidth;
            pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
            int bounds_Width = InnerWidth - 1;
            // bounds_Height is half the height and the y of both side tips. bounds_Width is the
            // inner width minus one. Example: Height 41 gives 20.
            int bounds_Height = (this.Height - 1) / 2;
            //左右两边的线
            if (leftInset >= 2)
                g.DrawLine(pen, new Point(0, bounds_Height), new Point(this.leftInset, bounds_Height));
            // A side line is drawn only when its inset is at least 2 px. It joins the panel edge
            // to the shape's tip at mid-height.
            if (rightInset >= 2)
                g.DrawLine(pen, new Point(this.Width - rightInset, bounds_Height), new Point(this.Width, bounds_Height));
            //中间五边形
            int angleLength = Convert.ToInt32(bounds_Height * Math.Tan(this.slopeAngle * Math.PI / 180));
            List<Point> points = new List<Point>();
            points.Add(new Point(this.leftInset, bounds_Height));
            points.Add(new Point(this.leftInset + angleLength, 0));
            points.Add(new Point(this.Width - rightInset - angleLength, 0));
            points.Add(new Point(this.Width - rightInset, bounds_Height));
            points.Add(new Point(this.Width - rightInset - angleLength, this.Height));
            points.Add(new Point(this.leftInset + angleLength, this.Height));
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(points.ToArray());
            // The gradient runs from the centre color at the shape's middle out to a single
            // surround color used for the whole outline.
            PathGradientBrush brush = new PathGradientBrush(path);
            brush.CenterColor = centerGlowColor.IsEmpty ? ControlPaint.Light(this.currentColor, 0.1f) : this.centerGlowColor;
            // The centre point is the middle of the inner width at mid-height, level with the two
            // side tips.
            brush.CenterPoint = new PointF(leftInset + bounds_Width / 2, bounds_Height);
            brush.SurroundColors = new Color[] { edgeGlowColor.IsEmpty ? ControlPaint.Dark(this.currentColor, 0.2f) : this.edgeGlowColor };
            g.FillPolygon(brush, points.ToArray());
            // The outline is drawn after the fill so the border stays visible.
            g.DrawPolygon(pen, points.ToArray());
            //文字
            DrawLabelText(g, new Rectangle(this.leftInset + angleLength, 0, bounds_Width - 2 * angleLength, this.Height));
            //释放
            path.Dispose();
            pen.Dispose();
            brush.Dispose();
        }

        private void DrawLabelText(Graphics g, Rectangle rectangle)
        {
            // Empty text draws nothing, not even the letter prefix.
            if (this.Text.Length == 0)
                return;
            if (this.letterIndex < 0)
            {
                TextRenderer.DrawText(g, this.Text, this.Font, rectangle, this.ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                return;
            }
            // The prefix is the character with code LetterIndex + 65, so 0 gives 'A' and 1 gives
            // 'B'. A string-table suffix follows it.
            string serial = Convert.ToChar(this.letterIndex + 65) + StringTable.GetString280();
            int serialWidth = TextRenderer.MeasureText(serial, this.Font).Width;
            // The prefix gets exactly its measured width on the left, and the text gets the rest.
            // Unlike the case without a prefix, neither part is centred horizontally.
            Rectangle serialRectangle = new Rectangle(rectangle.X, rectangle.Y, serialWidth, rectangle.Height);
            rectangle = new Rectangle(rectangle.X + serialWidth, rectangle.Y, rectangle.Width - serialWidth, rectangle.Height);
            TextRenderer.DrawText(g, serial, this.Font, serialRectangle, this.letterColor, Color.Transparent, TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(g, this.Text, this.Font, rectangle, this.ForeColor, Color.Transparent, TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }

        private void RedrawNow()
        {
            // Draws on a new Graphics from CreateGraphics so the color change shows at once. This
            // drawing is not kept, and the next normal paint redraws from currentColor.
            Graphics g = this.CreateGraphics();
            DrawShape(g);
            g.Dispose();
        }
    }

    /// <summary>
    /// 圆框控件。
    /// </summary>
    class CircleIndicator : System.Windows.Forms.Panel
    {
        #region ========== 自定义属性 ==========
        public bool Locked
        {
            get { return locked; }
            set
            {
                // Locking clears any highlight and disables the control, which also stops its
                // mouse input. Unlocking enables it again. While locked, DrawLockCross adds a red
                // cross.
                locked = value;
                if (locked)
                    highlighted = false;
                this.Enabled = !locked;
                this.Invalidate();
            }
        }

        public bool HighlightOnHover
        {
            get { return highlightOnHover; }
            set
            {
                // Changing this in either direction clears the current highlight.
                highlightOnHover = value;
                highlighted = false;
                this.Invalidate();
            }
        }

        //正常颜色
        public Color NormalColor
        {
            // These colors and Picture are stored without repainting, so they appear at the next
            // paint.
            get { return normalColor; }
            set
            {
                this.normalColor = value;
            }
        }

        //边框颜色
        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                this.borderColor = value;
            }
        }

        //选中颜色
        public Color HighlightColor
        {
            get { return highlightColor; }
            set
            {
                this.highlightColor = value;
            }
        }

        //图片
        public Image Picture
        {
            get { return picture; }
            set
            {
                this.picture = value;
            }
        }
        #endregion ========== 自定义属性 ==========

        #region ========== 成员变量 ==========
        /// <summary>
        /// 正常颜色。
        /// </summary>
        private Color normalColor = Color.DarkBlue;
        /// <summary>
        /// 边框颜色。
        /// </summary>
        private Color borderColor = Color.Orange;
        /// <summary>
        /// 选中颜色。
        /// </summary>
        private Color highlightColor = Color.DarkOrange;
        /// <summary>
        /// 图片。
        /// </summary>
        private Image picture;
        /// <summary>
        /// 选中。
        /// </summary>
        private bool highlighted = false;
        /// <summary>
        /// 有悬停动画。
        /// </summary>
        private bool highlightOnHover = true;
        /// <summary>
        /// 出错。
        /// </summary>
        private bool locked = false;
        #endregion ========== 成员变量 ==========
        protected override void OnMouseEnter(System.EventArgs e)
        {
            // Hover highlighting applies only when HighlightOnHover is on and the indicator is not
            // locked.
            if (!highlightOnHover || locked)
                return;
            this.highlighted = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            if (!highlightOnHover || locked)
                return;
            this.highlighted = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawIndicator(e.Graphics);
        }

        private void DrawIndicator(Graphics g)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // The fill and border ellipse use the whole client rectangle, so a non-square control
            // shows an oval. The picture and the lock cross use the centred square whose side is
            // the shorter dimension.
            Rectangle whole = new Rectangle(0, 0, this.Width, this.Height);
            int circleDiameter = Math.Min(this.Width, this.Height);
            // Example: a 120x80 control gives diameter 80 and a square at (20,0).
            Rectangle circle = new Rectangle(((this.Width - circleDiameter) / 2), ((this.Height - circleDiameter) / 2), circleDiameter, circleDiameter);
            SolidBrush brush = new SolidBrush(highlighted ? this.highlightColor : this.normalColor);
            Pen pen = new Pen(this.borderColor);
            // A 2 px inset pen keeps the border inside the control's edges.
            pen.Width = 2.0f;
            pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
            g.FillEllipse(brush, whole);
            g.DrawEllipse(pen, whole);
            if (picture != null)
            {
                // The picture is fitted into the square inscribed in the circle, with inset = (1 -
                // 1/√2) * radius. Example: diameter 100 gives radius 50, an inset of 0.293*50 =
                // 14.6 rounded to 15, and a 70x70 image box, just under the 70.7 px inscribed
                // square.
                int inset = Convert.ToInt32((1 - 1 / Math.Sqrt(2)) * (circleDiameter / 2.0));
                Rectangle imageRectangle = new Rectangle(circle.X + inset, circle.Y + inset, circle.Width - 2 * inset, circle.Height - 2 * inset);
                ImageExtensions.DrawImageFitted(g, picture, imageRectangle);
            }
            // The caption and then the lock cross are drawn after the picture, so the cross ends
            // up on top of everything.
            DrawCaption(g);
            DrawLockCross(g, circle);
            brush.Dispose();
            pen.Dispose();
        }

        private void DrawLockCross(Graphics g, Rectangle rectangle)
        {
            if (!locked)
                return;
            Pen pen = new Pen(Color.Red);
            pen.Width = 6.0f;
            pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
            // The two lines join opposite corners of the centred square, so the cross spans the
            // circle's bounding box rather than only the circle.
            Point p1 = new Point(rectangle.X, rectangle.Y);
            Point p2 = new Point(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height);
            Point p3 = new Point(rectangle.X, rectangle.Y + rectangle.Height);
            Point p4 = new Point(rectangle.X + rectangle.Width, rectangle.Y);
            g.DrawLine(pen, p1, p2);
            g.DrawLine(pen, p3, p4);
            pen.Dispose();
        }

        private void DrawCaption(Graphics g)
        {
            if (this.Text.Length == 0)
                return;
            // The caption is centred on the whole control, not on the circle's square.
            Rectangle rectangle = new Rectangle(0, 0, this.Width, this.Height);
            TextRenderer.DrawText(g, this.Text, this.Font, rectangle, this.ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
