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
        public ImageTextButton(string 上标题, string 下标题, Image 图, bool 下箭, EventHandler 单击回调, string 下标题细节 = "")
        {
            this.t上标题z文格式ccp = Theme.PureWhiteColor;
            this.t下标题细节z文格式ccp = Theme.InkColor;
            this.t上标题ccp = 上标题;
            this.t下标题ccp = 下标题;
            this.t下标题细节ccp = 下标题细节;
            this.t渲染图ccp = 图;
            this.t下箭ccp = 下箭;
            this.activated = 单击回调;
            this.t选中颜色ccp = Theme.LightCanvasColor;
            this.t常规颜色ccp = Theme.PanelColor;
            this.t鼠标移动颜色ccp = Theme.ShadowCanvasColor;
            this.t当前背景颜色ccp = this.t常规颜色ccp;
        }

        //---------非接口
        static int t边距左ccp = 20, t边距中ccp = 10, t宽度图圆ccp = 8;

        string t上标题ccp, t下标题ccp, t下标题细节ccp;
        Image t渲染图ccp;
        bool t下箭ccp;
        Color t上标题z文格式ccp, t下标题细节z文格式ccp, t选中颜色ccp, t常规颜色ccp, t鼠标移动颜色ccp, t当前背景颜色ccp;

        public string Key
        {
            get { return t上标题ccp; }
        }

        public string CodeText
        {
            get { return t下标题ccp; }
        }

        public bool GetChecked()
        {
            return t下箭ccp;
        }

        public void SetChecked(bool value)
        {
            t下箭ccp = value;
        }

        public override Control CreateControl()
        {
            var control控件ccp = new Control
            {
                Width = this.width,
                Height = this.height,
                Cursor = Cursors.Hand,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
            control控件ccp.Click += f单击ccp;
            control控件ccp.Paint += f绘制ccp;
            control控件ccp.MouseEnter += f进入ccp;
            control控件ccp.MouseLeave += f自绘ccp;
            Graphics g = control控件ccp.CreateGraphics();
            fl自绘ccp(g);
            g.Dispose();
            return control控件ccp;
        }



        //---------回调
        void f自绘ccp(object obj, EventArgs e)
        {
            if (this.isOn) { return; }
            this.t当前背景颜色ccp = this.t常规颜色ccp;
            Graphics g = ((Control)obj).CreateGraphics();
            fl自绘ccp(g);
            g.Dispose();
        }
        void f进入ccp(object obj, EventArgs e)
        {
            if (this.isOn) { return; }
            this.t当前背景颜色ccp = this.t鼠标移动颜色ccp;
            Graphics g = ((Control)obj).CreateGraphics();
            fl自绘ccp(g);
            g.Dispose();
        }
        void f单击ccp(object obj, EventArgs e)
        {
            this.OnActivate();
        }
        void f绘制ccp(object obj, PaintEventArgs e)
        {
            fl自绘ccp(e.Graphics);
        }

        //---------方法
        void fl自绘ccp(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            SolidBrush brush = new SolidBrush(this.t当前背景颜色ccp);
            g.FillRectangle(brush, new RectangleF(0, -1, this.width, this.height +1));
            brush.Dispose();
            if (this.isOn)
            {
                SolidBrush brush选中 = new SolidBrush(Theme.MarkColor);
                g.FillRectangle(brush选中, new RectangleF(0, 0, t宽度图圆ccp, this.height));
                brush选中.Dispose();
            }
            Image image = ImageExtensions.ApplyColorTint(this.t渲染图ccp, this.t下箭ccp ? Theme.RoseColor : Theme.BorderColor);
            //---
            int y = (this.height - image.Height) / 2;
            g.DrawImage(image, new PointF(t边距左ccp, y));

            int x2 = y + image.Width + t边距中ccp;
            TextRenderer.DrawText(g, this.t下标题ccp, Theme.NormalFont(false), new Rectangle(x2, 0, this.width - x2, this.height), this.t上标题z文格式ccp, Color.Transparent, TextFormatFlags.VerticalCenter);
            if (!string.IsNullOrEmpty(this.t下标题细节ccp))
            {
                var rect = new Rectangle(x2,2* this.height/3-2,this.width-x2-2,this.height/3);
                TextRenderer.DrawText(g, this.t下标题细节ccp, Theme.SmallFont(false), rect , this.t下标题细节z文格式ccp, Color.Transparent, TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis);
            }
            image.Dispose();

        }

        public override void Refresh()
        {
            if (this.view == null) { return; }
            this.view.Invalidate();
            Graphics g = this.view.CreateGraphics();
            fl自绘ccp(g);
            g.Dispose();
        }

        public override void ApplyState(bool sele)
        {
            this.isOn = sele;
            if (sele)
            {
                this.t当前背景颜色ccp = this.t选中颜色ccp;
                return;
            }
            this.t当前背景颜色ccp = this.t常规颜色ccp;
        }
    }
}
