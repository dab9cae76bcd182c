/*
 * Abstract page base that passes host and transition to ScreenBase and leaves InitializeContent
 * and ReloadContent for subclasses to implement.
 */
using System.Windows.Forms;
using Acoustics.Charting;
using Controls;

namespace App.Controls
{
    abstract class BasePage : ScreenBase
    {
        public abstract void InitializeContent();
        public abstract void ReloadContent();

        public BasePage(PanelHost host, TransitionBase transition, ExperimentDefinition experiment)
            : base(host, transition)
        {
        }
    }
}
