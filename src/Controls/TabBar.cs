/*
 * Lays out a row or column of TabItem panels inside one host Panel. A thin Label serves as a
 * separator along the bottom edge of a horizontal bar or the right edge of a vertical one. AddTab
 * places each new tab after the last one and wires it to OnTabActivated. That handler deselects
 * the previous SelectedTab, so at most one tab stays selected. Tabs, SelectedTab and the host's
 * Controls have to stay in step, and Clear resets all three and then puts the separator back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Controls
{
    public class TabBar
    {
        public enum TabStyle
        {
            UNDERLINE,
            BACKGROUND,
            OVERLAP,
            ARC
        }

        private TabStyle style;

        private int verticalTabHeight = 40;

        /// <summary>
        /// Starts as the line colour. AddTab copies it into each new tab's IdleBackColor, so
        /// changing it only affects tabs added later.
        /// </summary>
        public Color AccentColor;

        public Panel HostPanel;

        public TabItem SelectedTab;

        public List<TabItem> Tabs;

        private const int DefaultLineThickness = 1;

        /// <summary>
        /// initialWidth and initialHeight are the constructor sizes, which FitToContents restores
        /// when no tabs remain.
        /// </summary>
        private int initialWidth = 10;

        private int initialHeight = 10;

        private Label separatorLine;

        private int tabHeight;

        private int tabWidth;

        private Color lineColor;

        private Color backColor;

        private Color activeTextColor;

        private Color textColor;

        private Font font;

        private bool vertical;

        public bool Visible
        {
            get
            {
                return this.HostPanel.Visible;
            }
            set
            {
                this.HostPanel.Visible = value;
            }
        }

        public int Count
        {
            get
            {
                return this.Tabs.Count;
            }
        }

        public TabBar(int width, int height, Color lineColor, Color activeTextColor, Font font, int lineThickness = 1, TabStyle? style = null, Color? backColor = default, Color? textColor = default, bool vertical = false)
        {
            this.lineColor = lineColor;
            // When omitted, the background defaults to Transparent and the idle text colour
            // defaults to the active text colour.
            this.backColor = (Color)(backColor ?? Color.Transparent);
            this.activeTextColor = activeTextColor;
            this.textColor = (Color)(textColor ?? this.activeTextColor);
            this.font = font;
            this.vertical = vertical;
            this.AccentColor = this.lineColor;
            this.style = style ?? TabStyle.UNDERLINE;
            this.initialWidth = width;
            this.initialHeight = height;
            this.Tabs = new List<TabItem>();
            this.HostPanel = new Panel
            {
                Width = width,
                Height = height,
                BackColor = this.backColor
            };
            if (!vertical)
            {
                this.tabWidth = 130;
                // Only horizontal bars subscribe to Resize, so their bottom line stretches with
                // the host.
                this.HostPanel.Resize += this.OnHostResize;
                // Tabs are one pixel shorter than the bar so the separator fits on the last row; a
                // 40-pixel bar gets 39-pixel tabs with the line at y 39.
                this.tabHeight = height - 1;
                this.separatorLine = new Label
                {
                    Top = this.tabHeight,
                    Height = lineThickness,
                    Width = width,
                    BackColor = this.lineColor
                };
                this.HostPanel.Controls.Add(this.separatorLine);
                // Returning here means the vertical setup below runs only for vertical bars.
                return;
            }
            this.tabWidth = width;
            // A vertical BACKGROUND bar gets no separator and uses its full width for tabs, while
            // other styles reserve the last column for the line.
            if (!this.style.Equals(TabStyle.BACKGROUND))
            {
                this.tabWidth = width - 1;
                this.separatorLine = new Label
                {
                    Left = width - 1,
                    Top = 0,
                    Width = lineThickness,
                    Height = height,
                    BackColor = this.lineColor
                };
                this.HostPanel.Controls.Add(this.separatorLine);
            }
        }

        public TabItem AddTab(string text, EventHandler clicked = null, int height = 0, Image icon = null)
        {
            // An explicit height takes precedence; otherwise vertical tabs are 40 pixels tall and
            // horizontal tabs use the bar height minus one.
            int itemHeight = (height > 0) ? height : (this.vertical ? this.verticalTabHeight : this.tabHeight);
            TabItem tab = new TabItem(text, this.tabWidth, itemHeight, this.GetNextLeft(), this.lineColor, this.backColor, this.activeTextColor, this.textColor, new EventHandler(this.OnTabActivated), this.font, this.style, clicked, this.vertical, icon);
            tab.IdleBackColor = this.AccentColor;
            if (this.vertical)
            {
                // Vertical tabs replace the Left from GetNextLeft and are stacked under the
                // previous tab's Bottom.
                tab.TabPanel.Left = 0;
                tab.TabPanel.Top = ((this.Tabs.Count == 0) ? 0 : this.Tabs[this.Tabs.Count - 1].TabPanel.Bottom);
            }
            this.HostPanel.Controls.Add(tab.TabPanel);
            this.Tabs.Add(tab);
            return tab;
        }

        private int GetNextLeft()
        {
            int count = this.Tabs.Count;
            if (count == 0)
            {
                return 0;
            }
            // Uses the last panel's Right because TabItem may have widened that panel to fit its
            // text.
            return this.Tabs[count - 1].TabPanel.Right;
        }

        private void OnTabActivated(object sender, EventArgs e)
        {
            if (this.SelectedTab != null)
            {
                this.SelectedTab.Deselect();
            }
            // Runs before the clicked tab marks itself selected, because TabItem.OnClick calls
            // Activated before Select.
            this.SelectedTab = (TabItem)sender;
        }

        public void SelectTab(int index)
        {
            // Goes through the tab's own click path so activation and the Clicked handler run; a
            // tab that is already selected does nothing, and an out-of-range index throws.
            this.Tabs[index].PerformClick();
        }

        private void OnHostResize(object sender, EventArgs e)
        {
            if (this.separatorLine != null)
            {
                // The line width is the host width minus its left and right padding minus the
                // line's own Left.
                this.separatorLine.Width = this.HostPanel.Width - this.HostPanel.Padding.Left - this.HostPanel.Padding.Right - this.separatorLine.Left;
            }
        }

        public void Clear()
        {
            this.Tabs.Clear();
            this.SelectedTab = null;
            // This removes the tab panels and the separator together, so the separator is added
            // back for tabs added afterwards.
            this.HostPanel.Controls.Clear();
            if (this.separatorLine != null)
            {
                this.HostPanel.Controls.Add(this.separatorLine);
            }
        }

        public void FitToContents()
        {
            // The host only grows here, to the largest Right and Bottom among its children.
            foreach (Control control in this.HostPanel.Controls)
            {
                if (control.Right > this.HostPanel.Width)
                {
                    this.HostPanel.Width = control.Right;
                }
                if (control.Bottom > this.HostPanel.Height)
                {
                    this.HostPanel.Height = control.Bottom;
                }
            }
            // With no tabs, the constructor size is restored even if the loop grew the host.
            if (this.Tabs.Count == 0)
            {
                this.HostPanel.Width = this.initialWidth;
                this.HostPanel.Height = this.initialHeight;
            }
        }
    }
}
