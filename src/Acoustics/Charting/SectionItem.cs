/*
 * Base for a selectable entry inside a section that builds its own control and redraws when its
 * size or state changes. Activation draws it as on, passes it to its Section and then to the
 * Accordion as the selected item, and finally raises the activated handler.
 */
using System;
using System.Windows.Forms;

namespace Acoustics.Charting
{
    abstract class SectionItem
    {
        protected Control view;
        protected bool isOn = false;
        protected Section section;
        protected EventHandler activated;

        protected int width = 250;
        protected int height = 60;

        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
                this.Refresh();
            }
        }
        public int Height
        {
            get
            { 
                return height;
            }
            set
            {
                height = value;
                this.Refresh();
            }
        }
        public Section Section
        {
            get
            {
                return section;
            }
            set
            {
                section = value;
            }
        }
        public bool IsOn
        {
            get
            {
                return isOn;
            }
            // OnActivate or OnDeactivate runs before isOn is stored, so during them IsOn still
            // reports the old value. Calling those methods directly leaves isOn unchanged.
            set
            {
                if (value)
                {
                    this.OnActivate();
                }
                else
                {
                    this.OnDeactivate();
                }
                isOn = value;
            }
        }

        public Control GetControl()
        {
            view = CreateControl();
            return view;
        }

        public abstract Control CreateControl();

        public abstract void Refresh();

        public abstract void ApplyState(bool on);

        public virtual void OnActivate()
        {
            this.ApplyState(true);

            this.Refresh();

            // Needs Section and its Accordion set. The accordion's SelectedItem setter deactivates
            // the previously selected item before activated fires.
            section.Activate(this);

            activated?.Invoke(this, null);
        }

        public virtual void OnDeactivate()
        {
            this.ApplyState(false);

            this.Refresh();

            section.IsActive = false;
        }

        public int GetIndex()
        {
            return section.IndexOfItem(this);
        }
    }
}
