/*
 * Shows a user's past results for the current experiment as a line chart of scores, a dropdown of
 * attempts and an HTML detail view of the selected attempt. LoadContent starts UpdateWorker, which
 * fetches the result list off the UI thread. When it completes, the page either shows a
 * placeholder or rebuilds the chart and dropdown, and selecting index 0 triggers OnResultSelected.
 * Each selection starts FillDetailWorker to build an ExperimentReport. A selection made while that
 * worker is busy is kept in pendingResultId and run when the current job ends, so only the latest
 * such choice survives.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;
using System.Drawing;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments
{
    class ExperimentResultsPage : PageBase
    {
        private System.Windows.Forms.Panel StageContainer;
        private Label NoGraphLabel;
        private System.Windows.Forms.WebBrowser detailBrowser;
        private ComboBoxField cmbTask;
        private BackgroundWorker UpdateWorker;
        private BackgroundWorker FillDetailWorker;
        /// <summary>
        /// Runs parallel to the dropdown items: combo index i maps to resultIds[i]. UpdateGraphs
        /// rebuilds it together with the items.
        /// </summary>
        private List<int> resultIds;
        /// <summary>
        /// -1 means nothing is queued. Each selection made during a busy run overwrites the
        /// previous one.
        /// </summary>
        private int pendingResultId = -1;

        /// <summary>
        /// Both workers are created once and reused. Because they are started from the UI thread,
        /// their completion handlers run on that thread and may touch controls.
        /// </summary>
        public ExperimentResultsPage(PanelHost host, TransitionBase transition)
            : base(host, transition)
        {
            this.UpdateWorker = new BackgroundWorker();
            this.UpdateWorker.DoWork += new DoWorkEventHandler(this.UpdateWorker_DoWork);
            this.UpdateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.UpdateWorker_WorkCompleted);

            this.FillDetailWorker = new BackgroundWorker();
            this.FillDetailWorker.DoWork += new DoWorkEventHandler(this.FillDetailWorker_DoWork);
            this.FillDetailWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.FillDetailWorker_WorkCompleted);
        }

        /// <summary>
        /// Stacks the chart panel, the dropdown container and the browser vertically, and keeps
        /// their widths and the browser height in step with resizes. NoGraphLabel is created here
        /// but only added to the chart panel by ShowPlaceholder.
        /// </summary>
        public override Control BuildControl()
        {
            Panel content = ControlFactory.CreatePanel(10, 10, null);
            content.AutoScroll = true;

            int line1 = 20;
            int graphWidth = 300;
            this.StageContainer = ControlFactory.CreatePanel(200, graphWidth, null);//stage group box
            this.StageContainer.Left = line1;
            content.Controls.Add(StageContainer);


            int line2 = 80;
            Panel container = ControlFactory.CreatePanel(100, line2, null);
            container.Left = line1;
            container.Left = 10;

            this.cmbTask = ControlFactory.CreateDropdown(
                StringTable.GetString1485(),
                new string[] { },
                300,
                line2,
                4
               );
            this.cmbTask.Left = 20;
            container.Controls.Add(this.cmbTask);
            this.cmbTask.InnerComboBox().SelectedIndexChanged += new System.EventHandler(this.OnResultSelected);
            content.Controls.Add(container);



            this.detailBrowser = ControlFactory.CreateBrowser(true);
            this.detailBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(LayoutHelpers.FitWebBrowserHeight);
            this.detailBrowser.ScrollBarsEnabled = false;
            this.detailBrowser.Left = 10;
            ControlFactory.SetBrowserHtml(this.detailBrowser, StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0());
            content.Controls.Add(this.detailBrowser);



            // This runs after all three children are added so the layout covers each of them.
            LayoutHelpers.LayoutChildrenVertically(content);
            content.Resize += new System.EventHandler(LayoutHelpers.StretchChildWidths);
            content.Resize += new System.EventHandler(this.OnContentResize);

            this.NoGraphLabel = new Label()
            {
                Font = Theme.LargeFont(false),
                ForeColor = Theme.GlareColor,
                AutoSize = false,
                Text = StringTable.GetString1486(),
                TextAlign = ContentAlignment.MiddleCenter,
            };
            return content;
        }

        private void OnContentResize(object sender, EventArgs e)
        {
            // Document stays null until the browser has loaded something, so there is nothing to
            // measure before that.
            if (this.detailBrowser.Document == null) return;
            LayoutHelpers.FitWebBrowserHeight(this.detailBrowser, null);
        }

        public override void LoadContent()
        {
            // Without a current experiment nothing loads. The detail view is cleared first so an
            // older report does not remain during the fetch. RunWorkerAsync throws
            // InvalidOperationException if UpdateWorker is still busy.
            if (this.currentExperiment == null) return;
            ControlFactory.SetBrowserHtml(this.detailBrowser, StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0());
            this.UpdateWorker.RunWorkerAsync();
        }

        private void OnResultSelected(object sender, System.EventArgs e)
        {
            // The selected combo index maps to an id only because resultIds is filled in the same
            // order as the combo items.
            int result_id = resultIds[this.cmbTask.InnerComboBox().SelectedIndex];
            if (result_id < 0) return;
            ControlFactory.SetBrowserHtml(detailBrowser, AppConfig.GetLocalUrl(), StringTable.GetString0(), StringTable.GetString0());
            // RunWorkerAsync would throw while the worker is busy, so the id is queued instead of
            // started.
            if (this.FillDetailWorker.IsBusy)
            {
                this.pendingResultId = result_id;
                return;
            }
            this.FillDetailWorker.RunWorkerAsync(result_id);
        }

        /// <summary>
        /// Hides the dropdown, puts the label in place of the chart and blanks the detail view; it
        /// is used when the fetch fails or returns no results.
        /// </summary>
        public void ShowPlaceholder()
        {
            this.cmbTask.Visible = false;
            this.StageContainer.Controls.Clear();
            this.StageContainer.Controls.Add(this.NoGraphLabel);
            this.NoGraphLabel.Dock = DockStyle.Fill;
            ControlFactory.SetBrowserHtml(detailBrowser, StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0());
        }

        /// <summary>
        /// The dropdown lists results in reverse through a[n - i - 1], while the chart labels and
        /// series follow the list's own order. For a = [r1, r2, r3], the dropdown shows r3, r2, r1
        /// and the chart plots r1, r2, r3, so the final index-0 selection loads r3.
        /// </summary>
        private void UpdateGraphs(List<TELNOTIA.ExperimentResultTable> a)
        {
            resultIds = new List<int>();
            cmbTask.InnerComboBox().Items.Clear();
            cmbTask.Visible = true;
            StageContainer.Controls.Clear();
            List<double> aggegateScores = new List<double>();
            List<double> readingScores = new List<double>();
            List<double> graphScores = new List<double>();
            List<double> questionScores = new List<double>();
            List<string> labels = new List<string>();
            int i = 0;
            int n = a.Count;
            foreach (TELNOTIA.ExperimentResultTable result in a)
            {
                TELNOTIA.ExperimentResultTable partResult = a[n - i - 1];
                resultIds.Add(partResult.Id);
                // Unix seconds are converted to a FILETIME value, and DateTime.FromFileTime turns
                // that into local time.
                DateTime dt = System.DateTime.FromFileTime(TextUtils.UnixSecondsToFileTime(partResult.EntryTimeStamp, true));
                cmbTask.InnerComboBox().Items.Add(dt.ToString(StringTable.GetString1487()) + StringTable.GetString1488() +
                    dt.ToShortTimeString());
                DateTime dt2 = System.DateTime.FromFileTime(TextUtils.UnixSecondsToFileTime(result.EntryTimeStamp, true));
                labels.Add(dt2.ToString(StringTable.GetString1489()));
                readingScores.Add(result.ReadingsScore);
                aggegateScores.Add(result.AggregateScore);
                graphScores.Add(result.GraphScore());
                questionScores.Add(result.QuestionScore);
                i++;
            }

            ChartBuilder chart = new ChartBuilder();
            chart.AreaBackColor = Theme.CanvasColor;
            chart.TextColor = Theme.GlareColor;
            chart.BorderlineColor = Theme.CanvasColor;
            chart.ChartBackColor = Theme.CanvasColor;
            chart.ChartDock = DockStyle.Fill;
            chart.AxisXTitleFont = Theme.MediumFont(false);
            chart.AxisYTitleFont = Theme.MediumFont(false);
            chart.GridColor = Theme.GlareColor;
            chart.showMinorGridX = false;
            chart.showMinorGridY = false;
            chart.majorGridXEnabled = false;
            chart.majorGridYEnabled = false;
            chart.SeriesShadowOffset = 0;
            chart.TitleFont = Theme.MediumFont(false);
            // Plot creates the chart in the stage panel with the aggregate series. MarkerStyle is
            // set just before each AddCategorySeries call so that call uses it.
            chart.Plot(this.StageContainer, labels, aggegateScores, SeriesChartType.Line, StringTable.GetString1490(), StringTable.GetString0(), StringTable.GetString1491(), StringTable.GetString1492(), true, true, false, ChartDashStyle.Solid);
            chart.MarkerStyle = MarkerStyle.Diamond;
            chart.AddCategorySeries(labels, readingScores, SeriesChartType.Line, StringTable.GetString1493(), true, true, new Color?(), 127);
            chart.MarkerStyle = MarkerStyle.Triangle;
            chart.AddCategorySeries(labels, graphScores, SeriesChartType.Line, StringTable.GetString1494(), true, true, new Color?(), 127);
            chart.MarkerStyle = MarkerStyle.Square;
            chart.AddCategorySeries(labels, questionScores, SeriesChartType.Line, StringTable.GetString1495(), true, true, new Color?(), 127);
            // Items.Clear reset SelectedIndex to -1, so this assignment raises
            // SelectedIndexChanged and starts the detail load. The list is non-empty here because
            // the completion handler checked its Count.
            cmbTask.InnerComboBox().SelectedIndex = 0;
        }

        private void UpdateWorker_WorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Result throws when the worker faulted, so Error is checked first; a fault, a null
            // list and an empty list all lead to the placeholder.
            List<TELNOTIA.ExperimentResultTable> result = e.Error == null ? (List<TELNOTIA.ExperimentResultTable>)e.Result : null;
            if (result == null || result.Count == 0)
            {
                ShowPlaceholder();
                return;
            }

            this.UpdateGraphs(result);
        }

        private void UpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread and reads currentExperiment, which LoadContent has
            // already checked for null.
            e.Result = ResultRepository.GetExperimentResults(AppConfig.GetUserId(), this.currentExperiment.Title);
        }

        private void FillDetailWorker_WorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When a newer selection is queued, this job's result is dropped and the queued id
            // runs in its place, so only the latest choice reaches the browser.
            if (this.pendingResultId >= 0)
            {
                int next_id = this.pendingResultId;
                this.pendingResultId = -1;
                this.FillDetailWorker.RunWorkerAsync(next_id);
                return;
            }
            // A failed or empty load leaves whatever the browser was showing when the load
            // started.
            if (e.Error != null || e.Result == null) return;
            ExperimentReport report = e.Result as ExperimentReport;
            if (report == null) return;
            String template = ScienceVirtualLab.Properties.Resources.result_template;
            ControlFactory.SetBrowserHtml(this.detailBrowser, report.RenderTemplate(template, true), StringTable.GetString0(), StringTable.GetString0());
        }

        private void FillDetailWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The report needs both the result row and its detail; if either is absent the result
            // is null, and the completion handler then changes nothing.
            int result_id = (int)e.Argument;
            TELNOTIA.ExperimentResultTable result = ResultRepository.GetExperimentResult(result_id);
            if (result == null)
            {
                e.Result = null;
                return;
            }

            TELNOTIA.ResultDetail result_detail = ResultRepository.GetResultDetail(result_id);
            if (result_detail == null)
            {
                e.Result = null;
                return;
            }

            ExperimentReport report = new ExperimentReport(result, result_detail);
            e.Result = report;
        }
    }
}
