/*
 * Base of a menu item that owns one control, an optional icon and a set of normal and hover
 * colours. A builder first calls the colour, font, alignment and tooltip setters, then Build,
 * which attaches the tooltip and calls Refresh. Refresh copies the normal or hover pair into
 * textColor and iconColor according to isHovered, then calls the abstract Redraw, so a subclass
 * paints only from the current fields. The external setters only store values; a visible change
 * needs Refresh or Redraw afterwards.
 */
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
        protected static int iconSize = 24;
        /// <summary>
        /// fixedHeight, margin and cornerRadius are pixel sizes left to subclasses for sizing and
        /// painting the control.
        /// </summary>
        protected int fixedHeight = 40, margin = 8, cornerRadius = 8;
        protected string tText文本ccp;
        protected Control control;
        protected Image iconImage;
        protected Font textFont;
        protected bool isHovered;
        protected Color textColor, iconColor, textNormalColor, iconNormalColor, textHoverColor, iconHoverColor, backColor, backHoverColor;
        string toolTipText;
        ItemAlignment itemAlignment;
        EventHandler clickHandler;

        //---------方法
        protected void SetIcon(Image icon)
        {
            // A null icon leaves any earlier icon in place.
            if (icon == null) { return; }
            // Every item's icon is scaled to the shared iconSize square (24 × 24).
            this.iconImage = ImageExtensions.ResizeImage(icon, new Size(iconSize, iconSize));
        }

        protected void RaiseClick()
        {
            // Handlers added with AddClickHandler run in the order they were added; with none, a
            // click does nothing.
            this.clickHandler?.Invoke(this, EventArgs.Empty);
        }

        protected bool CanHover()
        {
            // An item without a click handler reports that it cannot hover.
            return this.clickHandler != null;
        }

        protected void UpdateColorsAndRedraw()
        {
            UpdateColors();
            Redraw();
        }

        protected void UpdateColors()
        {
            // Only the text and icon colours are switched here; the background is chosen by
            // CreateBackBrush from isHovered directly.
            if (this.isHovered)
            {
                this.textColor = this.textHoverColor;
                this.iconColor = this.iconHoverColor;
                return;
            }
            this.textColor = this.textNormalColor;
            this.iconColor = this.iconNormalColor;
        }

        protected Brush CreateBackBrush()
        {
            // The caller owns the returned brush and must dispose it.
            return new SolidBrush(this.isHovered ? this.backHoverColor : this.backColor);
        }

        //---------构建 (ControlFactory)
        public void TextColor(Color color)
        {
            // Sets only the hover text colour; the normal text colour comes from MenuLineColor.
            this.textHoverColor = color;
        }

        public void ItemForeColor(Color color)
        {
            this.iconHoverColor = color;
        }

        public void BackgroundColor(Color color)
        {
            this.backHoverColor = color;
        }

        public void MenuLineColor(Color color)
        {
            this.textNormalColor = color;
            this.iconNormalColor = color;
        }

        public void ItemFont(Font font)
        {
            this.textFont = font;
        }

        public void ItemTextAlign(ItemAlignment alignment)
        {
            this.itemAlignment = alignment;
        }

        public void ExtraColor(string toolTip)
        {
            this.toolTipText = toolTip;
        }

        public void Build()
        {
            if (!string.IsNullOrEmpty(this.toolTipText))
            {
                // The tooltip is attached only when text was given and needs control to be set
                // first.
                new ToolTip().SetToolTip(this.control, this.toolTipText);
            }
            Refresh();
        }

        //---------外部接口
        public void AddClickHandler(EventHandler handler)
        {
            // Handlers are combined, so each call adds one and none is replaced.
            this.clickHandler += handler;
        }

        public void SetVisible(bool visible)
        {
            this.control.Visible = visible;
        }

        public void SetText(string text)
        {
            // Stores the text only; SideMenu callers follow it with Refresh to show it.
            this.tText文本ccp = text;
        }

        public void SetBackColor(Color color)
        {
            this.backColor = color;
        }

        public void SetHoverColor(Color color)
        {
            this.backHoverColor = color;
        }

        public void SetMaximumWidth(int width)
        {
            // A height of 0 leaves the height unconstrained, so only the width is limited.
            this.control.MaximumSize = new Size(width, 0);
        }

        public void SetMinimumWidth(int width)
        {
            this.control.MinimumSize = new Size(width, 0);
        }

        public void SetItemWidth(int width)
        {
            // Equal minimum and maximum fix the control at exactly this width.
            SetMinimumWidth(width);
            SetMaximumWidth(width);
        }

        public void SetEnabled(bool enabled)
        {
            this.control.Enabled = enabled;
        }

        public void Refresh()
        {
            UpdateColorsAndRedraw();
        }

        public abstract void Redraw();

        public Control GetControl()
        {
            return this.control;
        }

        public ItemAlignment GetAlignment()
        {
            return this.itemAlignment;
        }
    }
}
