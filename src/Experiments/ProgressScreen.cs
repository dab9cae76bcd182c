/*
 * Shows a progress report for the current user: a side panel with two tabs beside a web browser
 * that displays an HTML report for the chosen tab. A tab click starts a BackgroundWorker that
 * builds either the apparatus or the experiment report off the UI thread, chosen by the tab's
 * text. The completion handler then puts the HTML, or the error message, into the browser. Each
 * report walks a catalog grouped by category and matches entries against the user's stored results
 * to count completions. It then renders a progress graphic from an SVG template as base64 PNG and
 * fills it and the rows into an HTML template.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELNOTIA;
using ScienceVirtualLab.Properties;
using Controls;
using Acoustics.Charting;
using App.Controls;
using App.Text;

namespace Experiments
{
    class ProgressScreen : ScreenBase
    {
        private TabBar tabBar;
        private WebBrowser browser;
        private BackgroundWorker worker;
        /// <summary>
        /// Both catalogs are static and created lazily, so one instance of each serves every
        /// ProgressScreen for the rest of the run.
        /// </summary>
        private static ApparatusCatalog apparatusCatalog;
        private static ExperimentCatalog experimentCatalog;

        public ProgressScreen(PanelHost host, TransitionBase transition) : base(host, transition)
        {
        }

        public override Control BuildControl()
        {
            Panel panel = new Panel
            {
                Top = 0,
                Left = 0,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
            // Handlers are attached once here, and the same worker is reused for every tab click.
            worker = new BackgroundWorker();
            worker.DoWork += OnDoWork;
            worker.RunWorkerCompleted += OnWorkerCompleted;
            panel.Controls.Add(CreateSidePanel());
            panel.Controls.Add(CreateContentPanel());
            // The side panel is added before the content panel, and then the horizontal layout
            // helper runs.
            LayoutHelpers.LayoutChildrenHorizontally(panel);
            panel.Resize += LayoutHelpers.StretchChildHeights;
            panel.Resize += LayoutHelpers.FitWidthToRemaining;
            return panel;
        }

        public override void OnActivated()
        {
            base.OnActivated();
            host2.Menu.BlankItem.SetText(StringTable.GetString1015());
            host2.Menu.BlankItem.Refresh();
            host2.Menu.ApplyVisibility(new[] { StringTable.GetString263() });
            // Selects the first tab each time the screen is activated.
            tabBar.SelectTab(0);
        }

        private Control CreateSidePanel()
        {
            var panel = new Panel
            {
                Width = PanelWidth,
                Left = 0,
                Top = 0,
                Padding = new Padding(0),
                Margin = new Padding(0),
                BackColor = Theme.CanvasAltColor,
                AutoScrollMargin = new Size(0, 0),
                AutoScrollPosition = new Point(0)
            };
            var panel2 = new Panel
            {
                Left = 0,
                Top = 0,
                Margin = new Padding(0),
                Padding = new Padding(0),
                Height = HeaderHeight,
                BackColor = Theme.CanvasAltColor,
                Width = PanelWidth
            };
            panel.Controls.Add(panel2);
            tabBar = CreateTabBar();
            var hostPanel = tabBar.HostPanel;
            hostPanel.BackColor = Theme.CanvasAltColor;
            panel2.Controls.Add(hostPanel);
            panel.Resize += LayoutHelpers.FitHeightToRemaining;
            return panel;
        }

        private TabBar CreateTabBar()
        {
            var bar = new TabBar(PanelWidth, 400, Theme.LightCanvasColor, Theme.PureWhiteColor, Theme.MediumFont(),
                4, TabBar.TabStyle.BACKGROUND, Theme.PanelColor, Theme.PureWhiteColor, true) {AccentColor = Theme.SecondaryColor};
            var num = 60;
            // This tab's label, GetString566, is also the value OnDoWork compares against to
            // choose the apparatus report.
            bar.AddTab(StringTable.GetString566(), OnTabClick, num, Resources.tool);
            bar.AddTab(StringTable.GetString969(), OnTabClick, num, Resources.science);
            return bar;
        }

        private Control CreateContentPanel()
        {
            var panel = ControlFactory.CreatePanel(10, 10);
            panel.BackColor = Theme.CanvasColor;
            browser = ControlFactory.CreateBrowser(true);
            ControlFactory.SetBrowserHtml(browser, StringTable.GetString0(), StringTable.GetString0(), StringTable.GetString0());
            panel.Controls.Add(browser);
            browser.Dock = DockStyle.Fill;
            return panel;
        }

        private void OnTabClick(object sender, EventArgs e)
        {
            var tab = sender as TabItem;
            // Clicks during a running build are ignored, since calling RunWorkerAsync on a busy
            // BackgroundWorker throws.
            if (worker.IsBusy)
            {
                return;
            }
            // While the worker runs, the browser shows the local URL; the tab's text goes to the
            // worker as its argument.
            ControlFactory.SetBrowserHtml(browser, AppConfig.GetLocalUrl(), StringTable.GetString0(), StringTable.GetString0());
            worker.RunWorkerAsync(tab.text);
        }

        private void OnWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted is raised on the UI thread, so the browser can be updated
            // directly; an exception thrown in DoWork arrives here as e.Error, and its message
            // replaces the report.
            if (e.Error != null)
            {
                browser.DocumentText = e.Error.Message;
                return;
            }
            var text = e.Result.ToString();
            browser.DocumentText = text;
        }

        private void OnDoWork(object sender,
            DoWorkEventArgs e)
        {
            // Any argument other than the first tab's label produces the experiment report.
            if (e.Argument.ToString().Equals(StringTable.GetString566()))
            {
                e.Result = BuildApparatusReport();
                return;
            }
            e.Result = BuildExperimentReport();
        }

        private static ApparatusCatalog GetApparatusCatalog()
        {
            // On first request this runs on the worker thread, inside DoWork.
            if (apparatusCatalog == null)
            {
                apparatusCatalog = new ApparatusCatalog(AppConfig.SettingsFilePath, StringTable.GetString965());
            }
            return apparatusCatalog;
        }

        private static ExperimentCatalog GetExperimentCatalog()
        {
            if (experimentCatalog == null)
            {
                experimentCatalog = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.GetString965());
            }
            return experimentCatalog;
        }

        /// <summary>
        /// Every apparatus counts toward the total, but only one with a stored score of exactly 15
        /// counts as complete; rows show the stored score, or 0 when no result exists.
        /// </summary>
        private static string BuildApparatusReport()
        {
            var dictionary = ResultRepository.GetApparatusResultsByUser(AppConfig.GetUserId());
            var catalog = GetApparatusCatalog();
            var num = 0;
            var num2 = 0;
            var str = StringTable.GetString1016();
            foreach (var key in catalog.ApparatusByCategory.Keys)
            {
                var list = catalog.ApparatusByCategory[key];
                str = str + StringTable.GetString1017() + key + StringTable.GetString1018();
                foreach (var apparatus in list)
                {
                    num2++;
                    var str2 = StringTable.GetString452();
                    var i = 0;
                    if (dictionary.ContainsKey(apparatus.Name))
                    {
                        var apparatusQuizResult = dictionary[apparatus.Name];
                        if (apparatusQuizResult.Score == 15)
                        {
                            str2 = StringTable.GetString451();
                            num++;
                        }
                        i = apparatusQuizResult.Score;
                    }
                    str += string.Format(StringTable.GetString813(), apparatus.DisplayName, i, str2);
                }
            }
            var template = Resources.progress_level;
            // Completion as a percentage and as the same fraction scaled to 400; 3 of 12 complete
            // gives 25 and 100. The scaled value replaces one template string, and the percentage,
            // rounded to one decimal with a suffix, replaces another.
            var num3 = num*100f/num2;
            var num4 = num*400f/num2;
            var bitmap = new SvgDocument(template.Replace(StringTable.GetString1019(), num4.ToString())
                .Replace(StringTable.GetString1020(), Math.Round(num3, 1) + StringTable.GetString180())).CreateBitmap(0, 0);
            // The bitmap is encoded as base64 PNG text and then disposed; that text and the row
            // markup fill the two strings replaced in the HTML template.
            var text = ImageExtensions.ToBase64Png(bitmap);
            bitmap.Dispose();
            return Resources.progress_template.Replace(StringTable.GetString1021(), text).Replace(StringTable.GetString1022(), str);
        }

        /// <summary>
        /// Differs from the apparatus report in three ways: any stored result for an experiment's
        /// title counts as complete, the score shown is its AggregateScore rounded to one decimal,
        /// and rows use the experiment's Code.
        /// </summary>
        private static string BuildExperimentReport()
        {
            var dictionary = ResultRepository.GetExperimentResultsByUser(AppConfig.GetUserId());
            var catalog = GetExperimentCatalog();
            var num = 0;
            var num2 = 0;
            var str = StringTable.GetString1023();
            foreach (var key in catalog.TopicGroups.Keys)
            {
                var list = catalog.TopicGroups[key];
                str = str + StringTable.GetString1017() + key + StringTable.GetString1018();
                foreach (var experiment in list)
                {
                    num2++;
                    var str2 = StringTable.GetString452();
                    var num3 = 0f;
                    if (dictionary.ContainsKey(experiment.Title))
                    {
                        var experimentResultTable = dictionary[experiment.Title];
                        str2 = StringTable.GetString451();
                        num++;
                        num3 = experimentResultTable.AggregateScore;
                    }
                    str += string.Format(StringTable.GetString813(), experiment.Code, Math.Round(num3, 1), str2);
                }
            }
            var template = Resources.progress_level;
            var num4 = num*100f/num2;
            var num5 = num*400f/num2;
            var bitmap = new SvgDocument(template.Replace(StringTable.GetString1019(), num5.ToString())
                .Replace(StringTable.GetString1020(), Math.Round(num4, 1) + StringTable.GetString180())).CreateBitmap(0, 0);
            var text = ImageExtensions.ToBase64Png(bitmap);
            bitmap.Dispose();
            return Resources.progress_template.Replace(StringTable.GetString1021(), text).Replace(StringTable.GetString1022(), str);
        }
    }
}
