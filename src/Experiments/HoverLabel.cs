/*
 * Draws a self-sizing label on its own Control: a rounded background, an optional icon tinted with
 * the current icon color, and optional centered text. Mouse enter and leave set isHovered, switch
 * the cursor and call LabelBase.UpdateColorsAndRedraw. Draw then calls UpdateColors, recomputes
 * the width on every paint and writes the size back to the control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Acoustics.Charting;
using Controls;

namespace Experiments
{
    internal class HoverLabel : LabelBase
    {
        /// <summary>
        /// The control is created here with the fixed height only. Its width is first set by Draw.
        /// </summary>
        public HoverLabel(
            string title = null, 
            Image icon = null)
        {
            // ---设置值
            this.tText文本ccp = title;

            this.SetIcon(icon);
            this.control = new Control
            {
                Height = this.fixedHeight,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
            this.control.Paint += HandlePaint;
            this.control.MouseEnter += HandleMouseEnter;
            this.control.MouseLeave += HandleMouseLeave;
            this.control.Click += HandleClick;
            // ---离开颜色设置
            this.textColor = this.textNormalColor;
            this.iconColor = this.iconNormalColor;

        }
        void HandlePaint(object obj, PaintEventArgs e)
        {
            Draw(e.Graphics);
        }
        void HandleClick(object obj, EventArgs e)
        {
            RaiseClick();
        }
        void HandleMouseLeave(object obj, EventArgs e)
        {
            this.isHovered = false;
            this.control.Cursor = Cursors.Default;
            UpdateColorsAndRedraw();
        }

        void HandleMouseEnter(object obj, EventArgs e)
        {
            this.isHovered = true;
            this.control.Cursor = Cursors.Hand;
            UpdateColorsAndRedraw();
        }

        //---------方法
        void Draw(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            UpdateColors();//---设置当前应该有的参数
            // Width is margin, plus iconSize if there is an icon, plus the measured text, plus
            // margin: 4 + 16 + 40 + 4 = 64.
            int x = this.margin;
            int y = this.margin;
            int height = this.fixedHeight;
            int width = this.margin;
            if (this.iconImage != null)
            {
                width += LabelBase.iconSize;
            }
            int textWidth = 0;
            if (!string.IsNullOrEmpty(this.tText文本ccp))
            {
                textWidth = Convert.ToInt32(TextRenderer.MeasureText(this.tText文本ccp, this.textFont).Width);
                width += textWidth;
            }

            width += this.margin;

            // The path runs to width - 1 and height - 1 so the rounded shape stays inside the
            // control.
            GraphicsPath path = ImageExtensions.CreateRoundedRectPath(0, 0, width - 1, height - 1, this.cornerRadius, this.cornerRadius);

            Brush brush = this.CreateBackBrush();
            g.FillPath(brush, path);

            if (iconImage != null)
            {
                // The icon sits at the top-left margin and is tinted with iconColor on each paint.
                g.DrawImage(ImageExtensions.ApplyColorTint(this.iconImage, this.iconColor), new PointF(x, y));

                x += LabelBase.iconSize;
            }

            if (!string.IsNullOrEmpty(this.tText文本ccp))
            {
                Rectangle rect = new Rectangle(x, y, textWidth, height - 2 * this.margin);
                // The text box starts after the icon and is exactly the measured width, so the
                // centering only adjusts it vertically.
                TextRenderer.DrawText(g, this.tText文本ccp, this.textFont, rect, this.iconColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            // Painting resizes the control, so the size follows the current text and icon.
            this.control.Width = width;
            this.control.Height = height;
            brush.Dispose();
        }
        //---------外部接口
        public override void Redraw()
        {
            // Skipped for a missing or disposed control.
            if (this.control == null || this.control.IsDisposed) { return; }
            this.control.Invalidate();
            // Without a window handle, Draw still runs against a 1x1 bitmap so that the size is
            // computed before the control is shown.
            Graphics g = this.control.IsHandleCreated ? this.control.CreateGraphics() : Graphics.FromImage(new Bitmap(1, 1));
            Draw(g);
            g.Dispose();
        }
    }
}
