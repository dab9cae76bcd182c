/*
 * Draws a collapsible section header on its own Control: a colored background, a bold medium title
 * inset by edgeMargin, and an icon at the right that shows openImage or closedImage. ApplyState
 * picks the icon, stores isOpen and repaints through Refresh. Clicks call SectionHeader.OnToggle.
 * Hover swaps only the background between two theme colors and paints straight onto the control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Acoustics.Charting;

namespace Experiments
{
    internal class SelectableButton : SectionHeader
    {
        /// <summary>
        /// The green background is replaced a few lines below, and the black text color lasts only
        /// until CreateControl sets the theme text color.
        /// </summary>
        public SelectableButton(string text, Image openIcon, Image closedIcon)
        {
            this.currentBackColor = Color.Green;
            this.textColor = Color.Black;
            this.title = text;
            this.openImage = openIcon;
            this.closedImage = closedIcon;
            this.currentImage = closedIcon;
            this.hoverColor = Theme.DarkCanvasColor;
            this.normalColor = Theme.CanvasAltColor;
            this.currentBackColor = this.normalColor;
        }

        //---------非接口
        private static int edgeMargin = 10;

        private string title;
        private Image openImage, closedImage, currentImage;
        private Color currentBackColor, textColor, hoverColor, normalColor;


        /// <summary>
        /// Sets the text color and builds the control at the base-class size. It paints once right
        /// away so the header shows before the first Paint event.
        /// </summary>
        public override Control CreateControl()
        {
            this.textColor = Theme.TextAltColor;
            Control control = new Control
            {
                Width = this.width,
                Height = this.height,
                Margin = new Padding(0),
                Padding = new Padding(0),
                Left = 0,
                Top = 0,
                Cursor = Cursors.Hand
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
            this.currentBackColor = this.normalColor;
            Graphics g = ((Control)obj).CreateGraphics();
            Draw(g);
            g.Dispose();
        }

        void HandleMouseEnter(object obj, EventArgs e)
        {
            this.currentBackColor = this.hoverColor;
            Graphics g = ((Control)obj).CreateGraphics();
            Draw(g);
            g.Dispose();
        }

        void HandleClick(object obj, EventArgs e)
        {
            this.OnToggle();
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

            Rectangle rect_all = new Rectangle(0, 0, this.width, this.height);
            // Insets the title by edgeMargin on both sides: a width of 200 gives text from x 10 to
            // 190.
            Rectangle rect_text = new Rectangle(edgeMargin, 0, this.width - 2 * edgeMargin, this.height);

            SolidBrush brush = new SolidBrush(this.currentBackColor);
            g.FillRectangle(brush, rect_all);
            TextRenderer.DrawText(g, this.title, Theme.MediumFont(true), rect_text, this.textColor, Color.Transparent, TextFormatFlags.VerticalCenter);
            brush.Dispose();

            // The icon is drawn last, at the right edge inset by edgeMargin and centered
            // vertically. Width 200, height 40 and a 16-pixel icon put it at (174, 12).
            g.DrawImage(this.currentImage, new PointF(this.width - this.currentImage.Width - edgeMargin, (this.height - this.currentImage.Height) / 2));
        }

        /// <summary>
        /// Unlike hover, a state change repaints through Refresh, so nothing happens on screen
        /// until the view exists.
        /// </summary>
        public override void ApplyState(bool sele)
        {
            this.currentImage = sele ? this.openImage : this.closedImage;
            this.isOpen = sele;
            this.Refresh();
        }
        /// <summary>
        /// Does nothing until the base-class view exists. It queues a Paint and also draws
        /// immediately.
        /// </summary>
        public override void Refresh()
        {
            if (this.view == null) { return; }
            this.view.Invalidate();
            Graphics g = this.view.CreateGraphics();
            Draw(g);
            g.Dispose();
        }
    }
}
