using System;
using System.Windows.Forms;
using Acoustics.Charting;
using Controls;

namespace App.Controls
{
    /// <summary>
    /// A slide showing one experiment.
    /// </summary>
    abstract class SimulationView : ScreenBase
    {

        /** The experiment shown. */
        protected ApparatusDefinition currentItem;

        /** the on score update function. */
        protected EventHandler completionHandler;

        /**
         * Creates a visualization slide.
         */
        public SimulationView(PanelHost _parent, TransitionBase _slide, EventHandler _handler) 
            : base(_parent, _slide)
        {
            this.completionHandler = _handler;
        }

        /**
         * Lay out the content.
         */
        public override void LayoutRootControl()
        {
            base.LayoutRootControl();
            // Runs after the base layout, so subclasses build their content on the finished
            // layout; every layout pass rebuilds it.
            this.RefreshContent();
        }


        /**
         * Prepare the content view.
         */
        public abstract void RefreshContent();

        /**
         * Gets the experiment shown or null.
         */
        public ApparatusDefinition GetCurrentItem()
        {
            // Null until SetCurrentItem has been called.
            return this.currentItem;
        }

        /**
         * Sets the experiment shown.
         */
        public void SetCurrentItem(ApparatusDefinition _item)
        {
            // Only stores the experiment; the view shows it after the next layout pass or an
            // explicit RefreshContent call.
            this.currentItem = _item;
        }

    }
}
