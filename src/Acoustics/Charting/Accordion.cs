/*
 * Stacks collapsible sections in one vertical, auto-sizing panel and tracks which section is open
 * and which item is selected. Sections get a back-reference to the accordion in the constructors
 * or AddSection. RefreshSections rebuilds each section's view into the panel that RenderView
 * returns. The SelectedSection and SelectedItem setters collapse or deactivate the previous
 * choice, and sections and items call back into them when they are toggled or activated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Acoustics.Charting
{
    class Accordion
    {
        private FlowLayoutPanel panel;
        private List<Section> sections;
        private Section selectedSection;
        private SectionItem selectedItem;

        public List<Section> Sections
        {
            get
            {
                return sections;
            }
        }

        public Section SelectedSection
        {
            get { return selectedSection; }
            set
            {
                // Collapsing the old section before replacing it keeps a single section open when
                // selection goes through this setter. Assigning null also collapses the current
                // one.
                if (selectedSection != null && !selectedSection.Equals(value))
                {
                    selectedSection.Collapse();
                }
                selectedSection = value;
            }
        }

        public SectionItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem != null && !selectedItem.Equals(value))
                {
                    selectedItem.OnDeactivate();
                }
                selectedItem = value;
            }
        }

        public Accordion()
        {
            sections = new List<Section>();

            init();
        }
        /// <summary>
        /// Keeps the caller's list object rather than a copy, so later changes to that list show up
        /// in RefreshSections.
        /// </summary>
        public Accordion(List<Section> list)
        {
            sections = list;

            init();
        }

        private void init()
        {
            foreach (Section section in sections)
            {
                section.Accordion = this;
            }

            panel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
        }

        public void AddSection(Section section)
        {
            section.Accordion = this;
            sections.Add(section);

            RefreshSections();
        }

        public void RefreshSections()
        {
            panel.Controls.Clear();

            // The first section gets CreateView(false), which hides its divider; every later
            // section shows one.
            int i = 0;
            foreach (var item in sections)
            {
                panel.Controls.Add(item.CreateView(i != 0));
                i++;
            }
        }

        /// <summary>
        /// Only the rendered controls are removed; the sections list is kept, so RefreshSections or
        /// RenderView restores them.
        /// </summary>
        public void ClearSections()
        {
            panel.Controls.Clear();
        }

        public Control RenderView()
        {
            this.RefreshSections();
            return panel;
        }

        /// <summary>
        /// The index is the item's position within its own section, not across the accordion; -1
        /// when nothing is selected.
        /// </summary>
        public int GetSelectedItemIndex()
        {
            if (selectedItem == null)
            {
                return -1;
            }

            return selectedItem.GetIndex();
        }

        /// <summary>
        /// Derived from the selected item's section, so it returns -1 whenever no item is selected.
        /// </summary>
        public int GetSelectedSectionIndex()
        {
            if (selectedItem == null)
            {
                return -1;
            }

            Section section = selectedItem.Section;
            return sections.IndexOf(section);
        }

        public int IndexOfSection(Section section)
        {
            return sections.IndexOf(section);
        }
    }
}
