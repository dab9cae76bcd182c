/*
 * Draws a self-sizing label on its own Control from an optional icon and optional centered text,
 * without a background fill. The icon is drawn as given. Hover reacts only when
 * LabelBase.CanHover() allows it; it then sets isHovered and the cursor and calls
 * UpdateColorsAndRedraw. Draw calls UpdateColors, recomputes the width and writes the size back to
 * the control on every paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Acoustics.Charting;

namespace Experiments
{
    internal class InteractiveLabel : LabelBase
    {
        public InteractiveLabel(string title = null, Image icon = null
            )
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



        //---------回调
        void HandlePaint(object obj, PaintEventArgs e)
        {
            Draw(e.Graphics);
        }
        void HandleClick(object obj, EventArgs e)
        {
            RaiseClick();
        }
        /// <summary>
        /// While CanHover() is false, isHovered and the cursor keep their last values, even when
        /// the mouse leaves.
        /// </summary>
        void HandleMouseLeave(object obj, EventArgs e)
        {
            if (!this.CanHover())
            {
                return;
            }
            this.isHovered = false;
            this.control.Cursor = Cursors.Default;
            UpdateColorsAndRedraw();
        }

        void HandleMouseEnter(object obj, EventArgs e)
        {
            if (!this.CanHover())
            {
                return;
            }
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
            int x = this.margin;
            int y = this.margin;
            int height = this.fixedHeight;
            // Width is margin, plus iconSize if there is an icon, plus the measured text width,
            // plus margin. For example, 4 + 16 + 40 + 4 = 64.
            int width = this.margin;
            if (this.iconImage != null)//---左侧图片部分
            {
                width +=LabelBase.iconSize;
            }
            int textWidth = 0;
            if (!string.IsNullOrEmpty(this.tText文本ccp))//---右侧文字部分
            {
                textWidth = Convert.ToInt32(TextRenderer.MeasureText(this.tText文本ccp, this.textFont).Width);
                width += textWidth;
            }
            width += this.margin;
            if (this.iconImage != null)
            {
                // Unlike the text, the icon gets no color tint here, so hover changes only the
                // text color.
                g.DrawImage(this.iconImage, new PointF(x, y));

                x += LabelBase.iconSize;
            }

            if (!string.IsNullOrEmpty(this.tText文本ccp))
            {
                // The text box starts after the icon and is exactly the measured width, so the
                // centering only adjusts it vertically.
                Rectangle rect = new Rectangle(x, y, textWidth, height - 2 * this.margin);
                TextRenderer.DrawText(g, this.tText文本ccp, this.textFont, rect, this.iconColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }


            // Painting resizes the control, so a new title or icon changes the width on the next
            // paint.
            this.control.Width = width;
            this.control.Height = height;
        }
        //---------外部接口
        public override void Redraw()
        {
            // Expects the control built in the constructor. Without a handle, it draws to a 1x1
            // bitmap so the size is still computed.
            this.control.Invalidate();
            Graphics g = this.control.IsHandleCreated ? this.control.CreateGraphics() : Graphics.FromImage(new Bitmap(1, 1));
            Draw(g);
            g.Dispose();
        }
    }
}
