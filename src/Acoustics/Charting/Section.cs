/*
 * Builds the view of one accordion section: a divider line, the header control and a panel of item
 * controls, stacked top to bottom. CreateView rebuilds all these controls and must run before
 * Expand, Collapse, or AddItem on an expanded section, because they use the items panel it
 * creates. Expanding fills that panel with fresh item controls and tells the header its state.
 * Toggle and Activate report the open section and the chosen item back to the owning Accordion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Controls;

namespace Acoustics.Charting
{
    class Section
    {
        private FlowLayoutPanel container;
        private FlowLayoutPanel itemsPanel;
        private Divider divider;
        private SectionHeader header;
        private List<SectionItem> items;
        /// <summary>
        /// Kept across CreateView calls, so a section that was open stays open when the accordion
        /// refreshes.
        /// </summary>
        private bool expanded = false;

        private Color accentColor = Color.White;
        private int level = 1;
        private bool active = false;

        private Accordion accordion;
        public Accordion Accordion
        {
            get
            {
                return accordion;
            }
            set
            {
                accordion = value;
            }
        }
        public bool IsActive
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }
        public Color AccentColor
        {
            get
            {
                return accentColor;
            }
            set
            {
                accentColor = value;
            }
        }
        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }
        public bool IsExpanded
        {
            get
            {
                return expanded;
            }
        }
        public SectionHeader Header
        {
            get
            {
                return header;
            }
            set
            {
                header = value;
            }
        }
        public List<SectionItem> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }

        public Section(SectionHeader header)
        {
            this.header = header;
            items = new List<SectionItem>();
        }

        public Section(SectionHeader header, List<SectionItem> items)
        {
            this.header = header;
            this.items = items;
        }

        /// <summary>
        /// Back-references are set here, so the header and items passed to the constructor get
        /// their section whenever a view is built.
        /// </summary>
        private void BuildControls()
        {
            header.Section = this;

            foreach (SectionItem item in items)
            {
                item.Section = this;
            }

            container = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };

            itemsPanel = new FlowLayoutPanel()
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(0),
                Padding = new Padding(0),
                Left = 0,
                Visible = true
            };

            divider = new Divider();
            divider.TextGap = 0;
            divider.LineColor = accentColor;
            // Level sets both the divider's height and its line thickness, so level 1 draws a
            // one-pixel line.
            divider.Height = level;
            divider.LineThickness = level;
            divider.Margin = new Padding(0);
            divider.Padding = new Padding(0);
            divider.Top = 0;
            divider.Left = 0;
            // A provisional width; CreateView replaces it with the header's client width.
            divider.Width = 10;

            container.Controls.Add(divider);
        }

        public void AddItem(SectionItem item)
        {
            item.Section = this;
            items.Add(item);

            // Clearing the flag first lets Expand get past its guard and rebuild the panel with
            // the new item included.
            if (expanded)
            {
                expanded = false;

                Expand();
            }
        }

        public SectionItem GetItem(int index)
        {
            return items[index];
        }

        public int GetItemCount()
        {
            return items.Count;
        }

        public void Expand()
        {
            if (expanded)
            {
                return;
            }

            itemsPanel.Controls.Clear();
            itemsPanel.Visible = true;

            foreach (SectionItem item in items)
            {
                // GetControl builds a new control on every call, so each expand shows freshly
                // built item views.
                itemsPanel.Controls.Add(item.GetControl());
            }

            expanded = true;
            header.ApplyState(expanded);
        }

        public void Collapse()
        {
            if (!expanded)
            {
                return;
            }

            itemsPanel.Controls.Clear();
            itemsPanel.Visible = false;

            expanded = false;
            header.ApplyState(expanded);
        }

        /// <summary>
        /// The header is added after the divider and the items panel last, which fixes their
        /// top-to-bottom order.
        /// </summary>
        public Control CreateView(bool showDivider = true)
        {
            BuildControls();

            Control headerControl = header.GetControl();
            container.Controls.Add(headerControl);

            divider.Width = headerControl.ClientSize.Width;
            divider.Visible = showDivider;
            divider.Invalidate();//重绘
            container.Controls.Add(itemsPanel);

            // The new items panel starts empty, so an open section is re-expanded by resetting the
            // flag and calling Expand.
            if (expanded)
            {
                expanded = false;

                Expand();
            }

            return container;
        }

        /// <summary>
        /// Needs the Accordion back-reference; through SelectedSection, opening this section
        /// collapses the previously selected one.
        /// </summary>
        public void Toggle()
        {
            if (expanded)
            {
                Collapse();
                accordion.SelectedSection = null;
            }
            else
            {
                Expand();
                accordion.SelectedSection = this;
            }
        }

        /// <summary>
        /// Setting the accordion's SelectedItem deactivates the previously selected item if it is a
        /// different one.
        /// </summary>
        public void Activate(SectionItem item)
        {
            active = true;
            accordion.SelectedItem = item;
        }

        public int IndexOfItem(SectionItem item)
        {
            return items.IndexOf(item);
        }

        public int GetSectionIndex()
        {
            return accordion.IndexOfSection(this);
        }
    }
}
