using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Acoustics.Charting;

namespace Experiments
{
    internal class SelectableButton : SectionHeader
    {
        public SelectableButton(string 字, Image cur, Image def)
        {
            this.t当前颜色ar = Color.Green;
            this.t文字颜色ar = Color.Black;
            this.t标题string = 字;
            this.t鼠标移入Iamge = cur;
            this.t正常Image = def;
            this.tImage = def;
            this.t鼠标移入颜色ar = Theme.DarkCanvasColor;
            this.t常规颜色ar = Theme.CanvasAltColor;
            this.t当前颜色ar = this.t常规颜色ar;
        }

        //---------非接口
        private static int r边值int = 10;

        private string t标题string;
        private Image t鼠标移入Iamge, t正常Image, tImage;
        private Color t当前颜色ar, t文字颜色ar, t鼠标移入颜色ar, t常规颜色ar;


        public override Control CreateControl()
        {
            this.t文字颜色ar = Theme.TextAltColor;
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
            control.Click += f单击null;
            control.Paint += f绘制null;
            control.MouseEnter += f进入null;
            control.MouseLeave += f自绘null;

            Graphics g = control.CreateGraphics();
            fl自绘null(g);
            g.Dispose();
            return control;
        }

        //---------回调
        void f自绘null(object obj, EventArgs e)
        {
            this.t当前颜色ar = this.t常规颜色ar;
            Graphics g = ((Control)obj).CreateGraphics();
            fl自绘null(g);
            g.Dispose();
        }

        void f进入null(object obj, EventArgs e)
        {
            this.t当前颜色ar = this.t鼠标移入颜色ar;
            Graphics g = ((Control)obj).CreateGraphics();
            fl自绘null(g);
            g.Dispose();
        }

        void f单击null(object obj, EventArgs e)
        {
            this.OnToggle();
        }

        void f绘制null(object obj, PaintEventArgs e)
        {
            fl自绘null(e.Graphics);
        }
        //---------方法
        void fl自绘null(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            Rectangle rect_all = new Rectangle(0, 0, this.width, this.height);
            Rectangle rect_text = new Rectangle(r边值int, 0, this.width - 2 * r边值int, this.height);

            SolidBrush brush = new SolidBrush(this.t当前颜色ar);
            g.FillRectangle(brush, rect_all);
            TextRenderer.DrawText(g, this.t标题string, Theme.MediumFont(true), rect_text, this.t文字颜色ar, Color.Transparent, TextFormatFlags.VerticalCenter);
            brush.Dispose();

            g.DrawImage(this.tImage, new PointF(this.width - this.tImage.Width - r边值int, (this.height - this.tImage.Height) / 2));
        }

        public override void ApplyState(bool sele)
        {
            this.tImage = sele ? this.t鼠标移入Iamge : this.t正常Image;
            this.isOpen = sele;
            this.Refresh();
        }
        public override void Refresh()
        {
            if (this.view == null) { return; }
            this.view.Invalidate();
            Graphics g = this.view.CreateGraphics();
            fl自绘null(g);
            g.Dispose();
        }
    }
}
