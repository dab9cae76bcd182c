using System;
using System.Drawing;
using System.Windows.Forms;
using Controls;
using Lib;

namespace Acoustics.Charting
{
    /// <summary>
    /// 菜单项基类 (HoverLabel, InteractiveLabel): 图标+文字, 悬停颜色, 单击回调
    /// </summary>
    abstract class LabelBase : IMenuEntry
    {
        //---------参数
        protected static int r图宽taa = 24;
        protected int r固定高度Taa = 40, r边距Taa = 8, r圆r = 8;
        protected string tText文本ccp;
        protected Control t荒控件ccp;
        protected Image i图片ccp;
        protected Font t字体Font;
        protected bool t选中ccp;
        protected Color t字rgb, t图rgb, t字rgb离开raa, t图rgb离开rab, t字rgb悬停ccp, t图rgb悬停ccp, t背景rgb, t背景rgb悬停ccp;
        string t提示ccp;
        ItemAlignment t对齐ccp;
        EventHandler e单击ccp;

        //---------方法
        protected void fao图标初始化处ccp(Image 图标)
        {
            if (图标 == null) { return; }
            this.i图片ccp = ImageExtensions.ResizeImage(图标, new Size(r图宽taa, r图宽taa));
        }

        protected void fe激活回调函数ccp()
        {
            this.e单击ccp?.Invoke(this, EventArgs.Empty);
        }

        protected bool b允许悬停ccp()
        {
            return this.e单击ccp != null;
        }

        protected void fl设置参数ccp()
        {
            fl设置参数rt();
            Redraw();
        }

        protected void fl设置参数rt()
        {
            if (this.t选中ccp)
            {
                this.t字rgb = this.t字rgb悬停ccp;
                this.t图rgb = this.t图rgb悬停ccp;
                return;
            }
            this.t字rgb = this.t字rgb离开raa;
            this.t图rgb = this.t图rgb离开rab;
        }

        protected Brush fb背景画刷ccp()
        {
            return new SolidBrush(this.t选中ccp ? this.t背景rgb悬停ccp : this.t背景rgb);
        }

        //---------构建 (ControlFactory)
        public void TextColor(Color 颜色)
        {
            this.t字rgb悬停ccp = 颜色;
        }

        public void ItemForeColor(Color 颜色)
        {
            this.t图rgb悬停ccp = 颜色;
        }

        public void BackgroundColor(Color 颜色)
        {
            this.t背景rgb悬停ccp = 颜色;
        }

        public void MenuLineColor(Color 颜色)
        {
            this.t字rgb离开raa = 颜色;
            this.t图rgb离开rab = 颜色;
        }

        public void ItemFont(Font 字体)
        {
            this.t字体Font = 字体;
        }

        public void ItemTextAlign(ItemAlignment 对齐)
        {
            this.t对齐ccp = 对齐;
        }

        public void ExtraColor(string 提示)
        {
            this.t提示ccp = 提示;
        }

        public void Build()
        {
            if (!string.IsNullOrEmpty(this.t提示ccp))
            {
                new ToolTip().SetToolTip(this.t荒控件ccp, this.t提示ccp);
            }
            Refresh();
        }

        //---------外部接口
        public void AddClickHandler(EventHandler 回调)
        {
            this.e单击ccp += 回调;
        }

        public void SetVisible(bool 可见)
        {
            this.t荒控件ccp.Visible = 可见;
        }

        public void SetText(string 文本)
        {
            this.tText文本ccp = 文本;
        }

        public void SetBackColor(Color 颜色)
        {
            this.t背景rgb = 颜色;
        }

        public void SetHoverColor(Color 颜色)
        {
            this.t背景rgb悬停ccp = 颜色;
        }

        public void SetMaximumWidth(int 宽)
        {
            this.t荒控件ccp.MaximumSize = new Size(宽, 0);
        }

        public void SetMinimumWidth(int 宽)
        {
            this.t荒控件ccp.MinimumSize = new Size(宽, 0);
        }

        public void SetItemWidth(int 宽)
        {
            SetMinimumWidth(宽);
            SetMaximumWidth(宽);
        }

        public void SetEnabled(bool 启用)
        {
            this.t荒控件ccp.Enabled = 启用;
        }

        public void Refresh()
        {
            fl设置参数ccp();
        }

        public abstract void Redraw();

        public Control GetControl()
        {
            return this.t荒控件ccp;
        }

        public ItemAlignment GetAlignment()
        {
            return this.t对齐ccp;
        }
    }
}
