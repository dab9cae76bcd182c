/*
 * Represents one tab as a Panel holding a text Label and an optional tinted icon PictureBox.
 * Except in ARC style, it also holds an indicator strip below the text (horizontal) or to its left
 * (vertical). TabBar passes its line colour as normalBackColor and its background colour as
 * selectedBackColor. A click on the label or icon runs OnClick, which fires Activated (the bar's
 * deselect hook), then Select, then the optional Clicked handler. Hover enter and leave re-run
 * Select or Deselect to match IsSelected, so the hover shade is added or removed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Controls
{
    public class TabItem
    {
        private TabBar.TabStyle style;

        public readonly string text;

        private int tabWidth = 130;

        private const int DefaultPadding = 20;

        private int tabHeight = 30;

        public Panel TabPanel;

        public Label TextLabel;

        public PictureBox IconBox;

        private Image icon;

        public Label Indicator;

        /// <summary>
        /// This field is static, so it applies to every tab. It is the strip height for horizontal
        /// tabs and the strip width for vertical ones.
        /// </summary>
        public static int IndicatorHeight = 4;

        public Color NormalBackColor;

        public Color SelectedBackColor;

        public Color IdleBackColor;

        public Color ActiveTextColor;

        public Color TextColor;

        public EventHandler Activated;

        public EventHandler Clicked;

        public bool IsSelected;

        private bool isHovered;

        public TabItem(string text, int width, int height, int left, Color normalBackColor, Color selectedBackColor, Color activeTextColor, Color textColor, EventHandler activated, Font font, TabBar.TabStyle style, EventHandler clicked = null, bool vertical = false, Image icon = null)
        {
            this.text = text;
            // A width of zero or less falls back to the field default of 130.
            this.tabWidth = ((width <= 0) ? this.tabWidth : width);
            this.tabHeight = height;
            this.NormalBackColor = normalBackColor;
            this.SelectedBackColor = selectedBackColor;
            this.ActiveTextColor = activeTextColor;
            this.TextColor = textColor;
            this.Activated = activated;
            this.Clicked = clicked;
            this.style = style;
            this.IdleBackColor = this.NormalBackColor;
            this.TabPanel = new Panel
            {
                Width = this.tabWidth,
                Height = this.tabHeight,
                Left = left,
                Top = 0
            };
            int iconSpace = 0;
            int margin = 8;
            this.icon = icon;
            if (icon != null)
            {
                // The icon is square, capped at 30, and leaves an 8-pixel margin above and below.
                // For a height of 39 that gives min(23, 30) = 23, with top (39-23)/2 = 8.
                int iconHeight = Math.Min(this.tabHeight - margin * 2, Math.Min(30, this.tabHeight));
                int iconWidth = iconHeight;
                int iconTop = (this.tabHeight - iconHeight) / 2;
                this.IconBox = new PictureBox
                {
                    Top = iconTop,
                    Left = margin,
                    Width = iconWidth,
                    Height = iconHeight,
                    Image = ImageExtensions.ApplyColorTint(icon, this.TextColor),
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Cursor = Cursors.Hand
                };
                this.IconBox.Click += this.OnClick;
                this.TabPanel.Controls.Add(this.IconBox);
                // Reserves the icon plus a margin on each side, 23 + 16 = 39 in the example above,
                // to the left of the label.
                iconSpace = iconWidth + margin * 2;
            }
            int labelWidth = this.tabWidth - iconSpace;
            this.TextLabel = new Label
            {
                Cursor = Cursors.Hand,
                Text = text,
                Width = this.tabWidth - iconSpace,
                Left = iconSpace,
                Top = 0,
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = false,
                Font = font,
                ForeColor = this.TextColor
            };
            if (vertical)
            {
                this.TextLabel.TextAlign = ContentAlignment.MiddleLeft;
            }
            this.TextLabel.Height = this.tabHeight;
            // The label is widened to its measured text plus 40 when needed. Text measuring 120 in
            // a 130-pixel tab with no icon yields 160, so the panel ends up wider than requested.
            Size size = ImageExtensions.MeasureControlText(this.TextLabel);
            int minWidth = size.Width + 40;
            labelWidth = Math.Max(labelWidth, minWidth);
            this.TabPanel.Width = labelWidth + iconSpace;
            this.TextLabel.Width = labelWidth;
            this.TabPanel.Controls.Add(this.TextLabel);
            // ARC style gets no indicator and shows selection with a background image on the label
            // instead.
            if (this.style != TabBar.TabStyle.ARC)
            {
                if (vertical)
                {
                    int gap = 10;
                    this.Indicator = new Label
                    {
                        Width = TabItem.IndicatorHeight,
                        Height = this.tabHeight,
                        Left = 0,
                        Top = 0
                    };
                    // In vertical tabs the strip sits at the left edge, and the label and icon are
                    // shifted right by the strip width plus a 10-pixel gap, with the label
                    // narrowed by the same amount.
                    this.TextLabel.Width = labelWidth - TabItem.IndicatorHeight - gap;
                    this.TextLabel.Left = iconSpace + TabItem.IndicatorHeight + gap;
                    if (icon != null)
                    {
                        this.IconBox.Left = TabItem.IndicatorHeight + gap;
                    }
                    this.TabPanel.Controls.Add(this.Indicator);
                }
                else
                {
                    this.Indicator = new Label
                    {
                        Width = this.tabWidth,
                        Height = TabItem.IndicatorHeight,
                        Left = 0
                    };
                    // The label is shortened by the strip height so the strip fits underneath; its
                    // Top is set from the label's Bottom after the height change.
                    this.TextLabel.Height = this.tabHeight - TabItem.IndicatorHeight;
                    if (icon != null)
                    {
                        this.IconBox.Height = this.IconBox.Height - TabItem.IndicatorHeight;
                    }
                    this.TabPanel.Controls.Add(this.Indicator);
                    this.Indicator.Top = this.TextLabel.Bottom;
                }
            }
            this.TextLabel.Click += this.OnClick;
            // Hover events are wired only to the label, while the icon only forwards clicks.
            this.TextLabel.MouseEnter += this.OnMouseEnter;
            this.TextLabel.MouseLeave += this.OnMouseLeave;
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            this.isHovered = false;
            if (this.IsSelected)
            {
                // Re-applies the current state so the colours reflect the new isHovered value.
                this.Select();
                return;
            }
            this.Deselect();
        }

        private void OnMouseEnter(object sender, EventArgs e)
        {
            this.isHovered = true;
            if (this.IsSelected)
            {
                this.Select();
                return;
            }
            this.Deselect();
        }

        private void ShowArc()
        {
            this.TextLabel.BackgroundImage = ImageExtensions.CreateBlobImage(this.TextLabel, this.NormalBackColor, this.SelectedBackColor);
        }

        private void HideArc()
        {
            this.TextLabel.BackgroundImage = null;
        }

        public void PerformClick()
        {
            // Passes null EventArgs, which Activated and Clicked then receive.
            this.OnClick(this, null);
        }

        private void OnClick(object sender, EventArgs e)
        {
            // A tab that is already selected ignores clicks, so Activated and Clicked do not fire
            // again.
            if (this.IsSelected)
            {
                return;
            }
            // Activated must be set, since it is invoked without a null check. Calling it first
            // lets the owner deselect the previous tab before this one selects itself.
            this.Activated(this, e);
            this.Select();
            if (this.Clicked != null)
            {
                this.Clicked(this, e);
            }
        }

        public void Deselect()
        {
            this.IsSelected = false;
            if (this.Indicator != null)
            {
                // An unselected indicator shows a lightened normal colour while hovered and
                // otherwise the selected back colour, which is the bar background when TabBar
                // creates the tab.
                this.Indicator.BackColor = (this.isHovered ? ControlPaint.Light(this.NormalBackColor) : this.SelectedBackColor);
            }
            this.TextLabel.ForeColor = this.TextColor;
            if (this.style == TabBar.TabStyle.BACKGROUND)
            {
                this.TabPanel.BackColor = (this.isHovered ? ControlPaint.Light(this.NormalBackColor) : this.SelectedBackColor);
            }
            else
            {
                if (this.style == TabBar.TabStyle.ARC)
                {
                    this.HideArc();
                }
            }
            if (this.IconBox != null)
            {
                // The previous tinted copy is disposed, and a new one is made from the untinted
                // icon kept in this.icon.
                this.IconBox.Image.Dispose();
                this.IconBox.Image = ImageExtensions.ApplyColorTint(this.icon, this.TextColor);
            }
        }

        public void Select()
        {
            this.IsSelected = true;
            if (this.Indicator != null)
            {
                // The selected strip uses IdleBackColor, which TabBar sets from its AccentColor.
                this.Indicator.BackColor = this.IdleBackColor;
            }
            this.TextLabel.ForeColor = this.ActiveTextColor;
            if (this.style == TabBar.TabStyle.BACKGROUND)
            {
                this.TabPanel.BackColor = this.NormalBackColor;
            }
            else
            {
                if (this.style == TabBar.TabStyle.ARC)
                {
                    this.ShowArc();
                }
                else
                {
                    if (this.style == TabBar.TabStyle.UNDERLINE)
                    {
                        // UNDERLINE style overrides the active text colour with the normal back
                        // colour, which is the bar's line colour.
                        this.TextLabel.ForeColor = this.NormalBackColor;
                    }
                }
            }
            if (this.IconBox != null)
            {
                this.IconBox.Image.Dispose();
                this.IconBox.Image = ImageExtensions.ApplyColorTint(this.icon, this.ActiveTextColor);
            }
        }
    }
}
