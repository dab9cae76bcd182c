/*
 * A simulation view whose root control is a web browser. Each layout pass re-renders a document
 * that ControlFactory.BuildDocument builds from currentItem, and nothing is rendered while no item
 * is set.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments
{
    class WebBrowserPage : SimulationView
    {
        public WebBrowserPage(PanelHost host, TransitionBase transition, EventHandler handler)
            : base(host, transition, handler)
        {
        }

        public override Control BuildControl()
        {
            System.Windows.Forms.WebBrowser ko = ControlFactory.CreateBrowser(true);
            ControlFactory.SetBrowserHtml(ko, StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0());
            return ko;
        }

        /// <summary>
        /// The refresh runs after the base layout so the page is rebuilt on every layout pass.
        /// </summary>
        public override void LayoutRootControl()
        {
            base.LayoutRootControl();
            this.RefreshContent();
        }

        public override void RefreshContent()
        {
            // The cast relies on rootControl being the browser from BuildControl, and it runs
            // before the null check, so a different root type throws even when no item is set.
            System.Windows.Forms.WebBrowser bse = (System.Windows.Forms.WebBrowser)this.rootControl;
            if (this.currentItem == null) return;
            ControlFactory.SetBrowserHtml(bse, ControlFactory.BuildDocument(this.currentItem), StringTable.GetString0(), StringTable.GetString0());
        }
    }
}
