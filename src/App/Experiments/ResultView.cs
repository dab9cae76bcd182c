/*
 * Final step page that renders the experiment's result report into a browser and lets the user
 * save it to a file. The report is rendered on the first layout of the page, not when it is built,
 * and the result callback runs right after that render. The save button builds the result again
 * and always renders it with full details, whatever the on-screen setting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Acoustics.Charting;
using App.Text;
using Controls;

namespace App.Experiments
{
    class ResultView : App.Controls.BasePage
    {
        private ExperimentDefinition experiment;
        private Panel toolbarPanel;
        private WebBrowser browser;
        private bool isLoaded;
        private Action<string, ExperimentReport> resultHandler;
        /// <summary>
        /// Governs only the on-screen render; saving always passes true.
        /// </summary>
        private bool showDetails = true;
        /// <summary>
        /// This overload leaves the result callback null and keeps details on.
        /// </summary>
        public ResultView(PanelHost host, TransitionBase transition, ExperimentDefinition definition): base(host, transition, definition) 
        {
            experiment = definition;
        }

        public ResultView(PanelHost host, TransitionBase transition, ExperimentDefinition definition, Action<string, ExperimentReport> onResult, bool withDetails)
            : base(host, transition, definition)
        {
            experiment = definition;
            resultHandler = onResult;
            showDetails = withDetails;
        }

        public override Control BuildControl()
        {
            var panel = ControlFactory.CreatePanel(10, 10, Theme.CanvasColor);
            // A 50-pixel toolbar for the download button; the browser below takes the remaining
            // height.
            toolbarPanel = ControlFactory.CreatePanel(10, 50, Theme.CanvasColor);
            browser = ControlFactory.CreateBrowser(true);
            browser.ScrollBarsEnabled = true;
            panel.Controls.Add(toolbarPanel);
            panel.Controls.Add(browser);
            LayoutHelpers.LayoutChildrenVertically(panel);
            panel.Resize += LayoutHelpers.StretchChildWidths;
            panel.Resize += LayoutHelpers.FitHeightToRemaining;
            var icon = ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.download, Color.White);
            var button = ControlFactory.CreateButton(StringTable.GetString1545(), icon, 200, 36);
            button.FillColor(Theme.CanvasColor);
            button.Top = (toolbarPanel.Height - button.Height) / 2;
            toolbarPanel.Controls.Add(button);
            toolbarPanel.Resize += LayoutHelpers.CenterFirstHorizontally;
            browser.ScriptErrorsSuppressed = false;
            // The browser first shows local content; ShowResult later replaces it with the
            // rendered report.
            ControlFactory.SetBrowserHtml(browser, AppConfig.GetLocalUrl(), StringTable.GetString0(), StringTable.GetString0());
            button.Click += this.OnSaveClicked;
            return panel;
        }

        private void OnSaveClicked(object sender, EventArgs e)
        {
            var dialog = new SaveFileDialog();
            dialog.Filter = StringTable.GetString1546();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                var fileName = dialog.FileName;
                // The required extension is appended when the chosen name lacks it.
                if (!fileName.EndsWith(StringTable.GetString1547())) fileName += StringTable.GetString1547();
                /// Save to file
                var template = ScienceVirtualLab.Properties.Resources.result_template;
                // The result is rebuilt at save time, not taken from the on-screen render.
                ReportExporter.SaveToFile(experiment.BuildResult().RenderTemplate(template, true), fileName);
            }
        }

        public override void LayoutRootControl()
        {
            base.LayoutRootControl();
            if (!AppConfig.CanAccess(experiment)) return;
            // The flag allows one render per page instance, so the result callback fires only once
            // even if layout runs again.
            if (!isLoaded) { isLoaded = true; ShowResult(); }
        }
        

        private void ShowResult()
        {
            var template = ScienceVirtualLab.Properties.Resources.result_template;
            var report = experiment.BuildResult();
            browser.DocumentText = report.RenderTemplate(template, showDetails);
            if (resultHandler == null) return;
            resultHandler(experiment.Title, report);
        }

        /// <summary>
        /// Both are empty, so timer ticks and Finish do not change this page.
        /// </summary>
        public override void InitializeContent() { }
        public override void ReloadContent() { }
    }
}
