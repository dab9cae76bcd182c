using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Acoustics.Charting;

namespace Experiments
{
    internal class InteractiveLabel : LabelBase
    {
        public InteractiveLabel(string 标题 = null, Image 左侧图标 = null
            )
        {
            // ---设置值
            this.tText文本ccp = 标题;

            this.fao图标初始化处ccp(左侧图标);
            this.t荒控件ccp = new Control
            {
                Height = this.r固定高度Taa,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
            this.t荒控件ccp.Paint += f自绘ccp;
            this.t荒控件ccp.MouseEnter += f进入ccp;
            this.t荒控件ccp.MouseLeave += f离开ccp;
            this.t荒控件ccp.Click += f自绘ccp;
            // ---离开颜色设置
            this.t字rgb = this.t字rgb离开raa;
            this.t图rgb = this.t图rgb离开rab;

        }



        //---------回调
        void f自绘ccp(object obj, PaintEventArgs e)
        {
            g自绘ccp(e.Graphics);
        }
        void f自绘ccp(object obj, EventArgs e)
        {
            fe激活回调函数ccp();
        }
        void f离开ccp(object obj, EventArgs e)
        {
            if (!this.b允许悬停ccp())
            {
                return;
            }
            this.t选中ccp = false;
            this.t荒控件ccp.Cursor = Cursors.Default;
            fl设置参数ccp();
        }

        void f进入ccp(object obj, EventArgs e)
        {
            if (!this.b允许悬停ccp())
            {
                return;
            }
            this.t选中ccp = true;
            this.t荒控件ccp.Cursor = Cursors.Hand;
            fl设置参数ccp();
        }
        //---------方法
        void g自绘ccp(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            fl设置参数rt();//---设置当前应该有的参数
            int x起点 = this.r边距Taa;
            int y起点 = this.r边距Taa;
            int h高 = this.r固定高度Taa;
            int w宽 = this.r边距Taa;
            if (this.i图片ccp != null)//---左侧图片部分
            {
                w宽 +=LabelBase.r图宽taa;
            }
            int w文 = 0;
            if (!string.IsNullOrEmpty(this.tText文本ccp))//---右侧文字部分
            {
                w文 = Convert.ToInt32(TextRenderer.MeasureText(this.tText文本ccp, this.t字体Font).Width);
                w宽 += w文;
            }
            w宽 += this.r边距Taa;
            if (this.i图片ccp != null)
            {
                g.DrawImage(this.i图片ccp, new PointF(x起点, y起点));

                x起点 += LabelBase.r图宽taa;
            }

            if (!string.IsNullOrEmpty(this.tText文本ccp))
            {
                Rectangle rect = new Rectangle(x起点, y起点, w文, h高 - 2 * this.r边距Taa);
                TextRenderer.DrawText(g, this.tText文本ccp, this.t字体Font, rect, this.t图rgb, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }


            this.t荒控件ccp.Width = w宽;
            this.t荒控件ccp.Height = h高;
        }
        //---------外部接口
        public override void Redraw()
        {
            this.t荒控件ccp.Invalidate();
            Graphics g = this.t荒控件ccp.IsHandleCreated ? this.t荒控件ccp.CreateGraphics() : Graphics.FromImage(new Bitmap(1, 1));
            g自绘ccp(g);
            g.Dispose();
        }
    }
}
