/*
 * Draws a clickable section row on a plain Control: a themed background, a tinted icon, a caption
 * and an optional smaller detail line below it. Mouse enter and leave switch the background
 * between the normal and hover colors and repaint at once. Once ApplyState has set isOn, hover is
 * ignored, and the selected color and a left mark bar stay until ApplyState clears the flag.
 * Clicks go to the base class OnActivate. Within this class, isChecked affects drawing only
 * through the icon tint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Acoustics.Charting;
using Controls;

namespace App.Controls
{
    internal class ImageTextButton : SectionItem
    {
        /// <summary>
        /// Only stores values; no control exists until CreateControl runs. The background starts at
        /// the normal color, and the default empty detail hides the second text line in Draw.
        /// </summary>
        public ImageTextButton(string key, string caption, Image image, bool done, EventHandler onClick, string detail = "")
        {
            this.captionColor = Theme.PureWhiteColor;
            this.detailColor = Theme.InkColor;
            this.keyText = key;
            this.captionText = caption;
            this.detailText = detail;
            this.icon = image;
            this.isChecked = done;
            this.activated = onClick;
            this.selectedColor = Theme.LightCanvasColor;
            this.normalColor = Theme.PanelColor;
            this.hoverColor = Theme.ShadowCanvasColor;
            this.currentBackColor = this.normalColor;
        }

        //---------非接口
        static int leftMargin = 20, textGap = 10, markWidth = 8;

        string keyText, captionText, detailText;
        Image icon;
        bool isChecked;
        Color captionColor, detailColor, selectedColor, normalColor, hoverColor, currentBackColor;

        public string Key
        {
            get { return keyText; }
        }

        public string CodeText
        {
            get { return captionText; }
        }

        public bool GetChecked()
        {
            return isChecked;
        }

        public void SetChecked(bool value)
        {
            isChecked = value;
        }

        /// <summary>
        /// The control takes its width and height from the base class. It is painted once through a
        /// temporary Graphics so the row shows before the first Paint event arrives.
        /// </summary>
        public override Control CreateControl()
        {
            var control = new Control
            {
                Width = this.width,
                Height = this.height,
                Cursor = Cursors.Hand,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
            control.Click += HandleClick;
            control.Paint += HandlePaint;
            control.MouseEnter += HandleMouseEnter;
            control.MouseLeave += HandleMouseLeave;
            Graphics g = control.CreateGraphics();
            Draw(g);
            g.Dispose();
            return control;
        }



        //---------回调
        void HandleMouseLeave(object obj, EventArgs e)
        {
            // While the item is selected, hover must not replace the selected background, so both
            // enter and leave return early.
            if (this.isOn) { return; }
            this.currentBackColor = this.normalColor;
            // Paints straight onto the control instead of invalidating, so the color change shows
            // immediately.
            Graphics g = ((Control)obj).CreateGraphics();
            Draw(g);
            g.Dispose();
        }
        void HandleMouseEnter(object obj, EventArgs e)
        {
            if (this.isOn) { return; }
            this.currentBackColor = this.hoverColor;
            Graphics g = ((Control)obj).CreateGraphics();
            Draw(g);
            g.Dispose();
        }
        void HandleClick(object obj, EventArgs e)
        {
            this.OnActivate();
        }
        void HandlePaint(object obj, PaintEventArgs e)
        {
            Draw(e.Graphics);
        }

        //---------方法
        void Draw(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // The whole row, from y = -1 down to height, is filled first so that an earlier hover
            // or selection color is painted over.
            SolidBrush brush = new SolidBrush(this.currentBackColor);
            g.FillRectangle(brush, new RectangleF(0, -1, this.width, this.height +1));
            brush.Dispose();
            if (this.isOn)
            {
                SolidBrush markBrush = new SolidBrush(Theme.MarkColor);
                g.FillRectangle(markBrush, new RectangleF(0, 0, markWidth, this.height));
                markBrush.Dispose();
            }
            // Draw treats the tinted result as its own and disposes it at the end, while this.icon
            // is kept for the next paint.
            Image image = ImageExtensions.ApplyColorTint(this.icon, this.isChecked ? Theme.RoseColor : Theme.BorderColor);
            //---
            int y = (this.height - image.Height) / 2;
            g.DrawImage(image, new PointF(leftMargin, y));

            // With y = 8, a 24-pixel icon and textGap 10, the text starts at x2 = 8 + 24 + 10 =
            // 42.
            int x2 = y + image.Width + textGap;
            TextRenderer.DrawText(g, this.captionText, Theme.NormalFont(false), new Rectangle(x2, 0, this.width - x2, this.height), this.captionColor, Color.Transparent, TextFormatFlags.VerticalCenter);
            if (!string.IsNullOrEmpty(this.detailText))
            {
                // The detail text sits in the lower third: for height 60 the rectangle starts at y
                // = 38 and is 20 high. WordEllipsis ends overflowing text with an ellipsis.
                var rect = new Rectangle(x2,2* this.height/3-2,this.width-x2-2,this.height/3);
                TextRenderer.DrawText(g, this.detailText, Theme.SmallFont(false), rect , this.detailColor, Color.Transparent, TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis);
            }
            image.Dispose();

        }

        /// <summary>
        /// Does nothing until the base-class view exists. It both queues a Paint through Invalidate
        /// and draws immediately.
        /// </summary>
        public override void Refresh()
        {
            if (this.view == null) { return; }
            this.view.Invalidate();
            Graphics g = this.view.CreateGraphics();
            Draw(g);
            g.Dispose();
        }

        /// <summary>
        /// Sets only isOn and the background color; this method itself does not redraw, so the
        /// change shows on the next Refresh or Paint.
        /// </summary>
        public override void ApplyState(bool sele)
        {
            this.isOn = sele;
            if (sele)
            {
                this.currentBackColor = this.selectedColor;
                return;
            }
            this.currentBackColor = this.normalColor;
        }
    }
}
