/*
 * Shows the selected experiment's summary in a web browser: BuildControl creates it with empty
 * HTML, and LoadContent, run after each layout by PageBase, replaces that with
 * ControlFactory.BuildSummary output, leaving the page blank when no experiment is set.
 */
using System.Windows.Forms;
using App.Text;
using App.Controls;
using Acoustics.Charting;
using Controls;

namespace App.Experiments
{
    internal class ResourcePage : PageBase
    {
        public ResourcePage(PanelHost compatible, TransitionBase effect) : base(compatible, effect)
        {
        }

        public override Control BuildControl()
        {
            System.Windows.Forms.WebBrowser z = ControlFactory.CreateBrowser(true);
            ControlFactory.SetBrowserHtml(z, StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0());
            return z;
        }
        public override void LoadContent()
        {
            var possibly_facebook = (System.Windows.Forms.WebBrowser)rootControl;
            if (currentExperiment == null)
            {
                return;
            }
            ControlFactory.SetBrowserHtml(possibly_facebook, ControlFactory.BuildSummary(currentExperiment), StringTable.GetString0(), StringTable.GetString0());
        }
    }
}
