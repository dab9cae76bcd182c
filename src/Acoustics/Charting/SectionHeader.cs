/*
 * Base for a section's clickable header. It builds its control on demand, shows the open state
 * through ApplyState and, in OnToggle, asks its Section to open or close.
 */
using System.Windows.Forms;

namespace Acoustics.Charting
{
    abstract class SectionHeader
    {
        protected Control view;
        private Section section;
        protected bool isOpen = false;
        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
        }

        protected int width = 250;
        protected int height = 60;

        public int Width
        {
            get { return width; }
            set { width = value; }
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
            }
        }
        /// <summary>
        /// Set by Section when it builds its view; OnToggle throws a NullReferenceException while
        /// it is still null.
        /// </summary>
        public Section Section
        {
            get { return section; }
            set { section = value; }
        }

        /// <summary>
        /// Each call builds a new control and replaces the stored view.
        /// </summary>
        public Control GetControl()
        {
            view = CreateControl();
            return view;
        }

        public abstract Control CreateControl();

        public abstract void Refresh();

        public abstract void ApplyState(bool open);

        protected virtual void OnToggle()
        {
            section.Toggle();
        }
    }
}
