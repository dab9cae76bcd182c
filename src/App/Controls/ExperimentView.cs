/*
 * Builds a two-column experiment browser: a fixed-width left column with an accordion of
 * experiments grouped by topic, and a right column with a title, a four-segment page selector, a
 * paged area and start and schedule buttons. Picking an accordion item stores the experiment,
 * updates the title and passes the experiment to whichever page is open, opening the first page if
 * none is. Start hides the host form while a LabWindow runs, and the window's close callback
 * refreshes the item's check mark. Schedule opens a form dialog whose submit sends a request and
 * reports the outcome through HandleResponse or HandleError. BuildControl must run before
 * OnActivated, which uses the accordion it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using App.Text;
using App.Experiments;
using Acoustics.Charting;
using Controls;
using Experiments;
using NiceViews;

namespace App.Controls
{
    /// <summary>
    /// HandleResponse and HandleError are public callbacks, and this instance is passed as the
    /// receiver to the request sent in OnScheduleSubmit.
    /// </summary>
    internal class ExperimentView : ScreenBase, IPage
    {
        //constructor
        public ExperimentView(PanelHost host, TransitionBase by) : base(host, by)
        {
        }

        /// <summary>
        /// Created in BuildNavigationPanel. OnActivated opens its first section, and OnLabClosed
        /// reads its SelectedItem.
        /// </summary>
        Accordion experimentAccordion;
        //display
        Label titleLabel;

        //container
        Panel pageContainer;

        /// <summary>
        /// Holds four segments. Each segment's index selects the page at the same index in the
        /// pages list.
        /// </summary>
        SegmentedBar pageSelector;
        ActionButton startButton;

        /// <summary>
        /// Holds the start button, centred, and the schedule button, aligned right. OnContentResize
        /// subtracts its height when sizing the page area.
        /// </summary>
        Panel startPanel;

        PageBase documentPage;
        PageBase parameterPage;
        PageBase resourcePage;
        PageBase resultsPage;
        /// <summary>
        /// The order (document, parameter, resource, results) must match the order of
        /// pageSelector's items.
        /// </summary>
        List<PageBase> pages;
        /// <summary>
        /// Null until the first page is opened. OnActivated and OnExperimentSelected use null to
        /// detect that no page has been shown yet.
        /// </summary>
        PageBase currentPage;

        /// <summary>
        /// Starts null, so the first item clicked never equals it. After that it holds the last
        /// selected key, so clicking the same item again is ignored.
        /// </summary>
        string selectedKey = null;
        ExperimentDefinition selectedExperiment;
        /// <summary>
        /// Created in BuildControl before the navigation panel is built, because BuildAccordion
        /// enumerates its TopicGroups.
        /// </summary>
        ExperimentCatalog catalog;

        //initialize all controls
        public override Control BuildControl()
        {
            var screenPanel = new Panel() { BackColor = System.Drawing.Color.Green, Top=0,Left=0, Margin=new Padding(0), Padding=new Padding(0) };

            catalog = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.GetString965());
            screenPanel.Controls.Add(BuildNavigationPanel());
            screenPanel.Controls.Add(BuildContentPanel());
            // Places the 270-pixel navigation column and then the content column side by side. The
            // resize handlers keep the heights stretched and give the width that is left to the
            // content column.
            LayoutHelpers.LayoutChildrenHorizontally(screenPanel);
            screenPanel.Resize += LayoutHelpers.StretchChildHeights;
            screenPanel.Resize += LayoutHelpers.FitWidthToRemaining;
            return screenPanel;
        }
        public override void OnActivated()
        {
            base.OnActivated();
            // Sets the menu's blank item text and limits the visible menu entries to one named
            // entry.
            host2.Menu.BlankItem.SetText(StringTable.GetString969());
            host2.Menu.BlankItem.Refresh();
            host2.Menu.ApplyVisibility(new string[] { StringTable.GetString263() });
            // On the first activation only, opens the first section and activates its first item
            // so an experiment is selected before any click. Later activations keep the user's
            // choice. This indexes Sections[0] and Items[0] directly, so the catalog needs at
            // least one topic with one experiment.
            if (currentPage == null)
            {
                experimentAccordion.Sections[0].Toggle();
                experimentAccordion.Sections[0].Items[0].OnActivate();
            }
        }
        Control BuildNavigationPanel()
        {
            // The column is 270 pixels wide, the same as the header and the scroll host inside it.
            var navigationPanel = new Panel() { Width=270, Left=0,Top=0, Padding=new Padding(0), Margin=new Padding(0), BackColor=Theme.CanvasAltColor
                ,AutoScrollMargin= new Size(0,0),AutoScrollPosition= new Point(0)};

            //header
            var headerPanel = new Panel() { Left = 0, Top = 0, Margin = new Padding(0), Padding = new Padding(0), Height = 40,BackColor= Theme.PrimaryColor
            ,Width=270};
            // The scroll host for the accordion view. It is added after the header, so the
            // vertical layout places it below the header.
            var diaNavigation = new Panel() { Left = 0, Top = 0, Margin = new Padding(0), Padding = new Padding(0), Height = 40
            ,BackColor= Theme.CanvasAltColor,Width=270};
            navigationPanel.Controls.Add(headerPanel);
            navigationPanel.Controls.Add(diaNavigation);
            //body
            diaNavigation.AutoScroll = true;
            // Horizontal scrolling is hidden, disabled and given a maximum of 0, so the narrow
            // column scrolls only vertically.
            diaNavigation.HorizontalScroll.Visible = false;
            diaNavigation.HorizontalScroll.Maximum = 0;
            diaNavigation.HorizontalScroll.Enabled = false;
            diaNavigation.VerticalScroll.Visible = true;
            experimentAccordion = BuildAccordion();
            Control accordionView = experimentAccordion.RenderView();
            accordionView.BackColor = Theme.CanvasAltColor;
            diaNavigation.Controls.Add(accordionView);

            LayoutHelpers.LayoutChildrenVertically(navigationPanel);
            navigationPanel.Resize += LayoutHelpers.FitHeightToRemaining;
            diaNavigation.Resize += OnNavigationResize;


            return navigationPanel;
        }

        /// <summary>
        /// Sets the accordion view's minimum height to the panel height plus 100. For example, a
        /// 600-pixel panel gives a 700-pixel minimum, so the content is always taller than the
        /// viewport and the vertical scrollbar stays. It returns early before the view has been
        /// added, and the sender must be a Panel.
        /// </summary>
        private void OnNavigationResize(object sender, EventArgs e)
        {
            var senPa = sender as Panel;
            if (senPa.Controls.Count == 0)
            {
                return;
            }
            senPa.Controls[0].MinimumSize = new Size(0, senPa.Height + 100 );
            senPa.AutoScroll = true;
        }

        /// <summary>
        /// Builds one section per topic key, in the enumeration order of TopicGroups.
        /// </summary>
        Accordion BuildAccordion()
        {
            var sections = new List<Section>();
            foreach (string topic in catalog.TopicGroups.Keys)
            {
                var section = BuildSection(topic, catalog.TopicGroups[topic]);
                sections.Add(section);
            }
            return new Accordion(sections);
        }

        /// <summary>
        /// Turns each experiment of a topic into an ImageTextButton that routes clicks to
        /// OnExperimentSelected. The check mark is on when ExperimentCache already holds this
        /// experiment's title for the current user.
        /// </summary>
        Section BuildSection(string topic, List<ExperimentDefinition> experiments)
        {
            List<SectionItem> items = new List<SectionItem>();
            ExperimentCache cache = ExperimentCache.GetInstance();
            //list of experiments of that topic
            foreach (ExperimentDefinition experiment in experiments)
            {
                // The key is the first Apparatus2 entry, or GetString0 when the list is empty.
                // OnExperimentSelected compares this key and looks it up with
                // catalog.FindExperiment, so it has to identify the experiment in the catalog.
                string key = (experiment.Apparatus2.Count > 0 ? experiment.Apparatus2[0] : StringTable.GetString0());
                items.Add(new ImageTextButton(experiment.Title, experiment.Code, AppConfig.CheckMarkImage(), cache.HasExperiment(AppConfig.GetUserId(),experiment.Title), OnExperimentSelected, key));
            }

            // The section header is a selectable button that switches between the up and down
            // arrow images.
            var section = new Section(new SelectableButton(topic, AppConfig.ArrowUpImage(), AppConfig.ArrowDownImage()), items);
            section.AccentColor = Theme.DarkCanvasColor;
            section.Level = 1;
            return section;
        }

        /// <summary>
        /// Stacks the title bar, page selector, page area and button bar vertically. It then
        /// creates the four pages, which share one PanelHost on pageContainer and one horizontal
        /// slide transition.
        /// </summary>
        Control BuildContentPanel()
        {
            var contentPanel = ControlFactory.CreatePanel(10, 10, null);

            contentPanel.BackColor = Theme.CanvasColor;
            var titlePanel = ControlFactory.CreatePanel(10, 40, null);
            titlePanel.BackColor = Theme.PrimaryColor;
            titleLabel = new Label() { TextAlign = ContentAlignment.MiddleCenter, Font = Theme.MediumFont(true), AutoSize = false, ForeColor = Color.White, Text = StringTable.GetString0() };
            titlePanel.Controls.Add(titleLabel);
            titleLabel.Dock = DockStyle.Fill;
            pageContainer = ControlFactory.CreatePanel(10, 10, null);
            pageContainer.BackColor = Theme.CanvasColor;
            pageContainer.Resize += LayoutHelpers.StretchChildWidths;
            pageContainer.Resize += LayoutHelpers.StretchChildHeights;
            // The selector panel is 8 pixels taller than the 32-pixel selector, and its resize
            // handlers centre the selector in both directions.
            int selectorWidth=400;
            int selectorHeight = 32;
            pageSelector = ControlFactory.CreateTrackBar(selectorWidth, selectorHeight);
            pageSelector.Items.Add(StringTable.GetString970());
            pageSelector.Items.Add(StringTable.GetString971());
            pageSelector.Items.Add(StringTable.GetString972());
            pageSelector.Items.Add(StringTable.GetString973());
            // Page changes are driven by MouseClick, not by a selection event.
            // OnExperimentSelected therefore calls OnPageSelected itself after setting
            // SelectedIndex.
            pageSelector.MouseClick += OnPageSelected;
            var selectorPanel = ControlFactory.CreatePanel(100, selectorHeight+8, null);
            selectorPanel.BackColor = Theme.CanvasColor;
            selectorPanel.Resize += LayoutHelpers.CenterFirstHorizontally;
            selectorPanel.Resize += LayoutHelpers.CenterFirstVertically;
            selectorPanel.Controls.Add(pageSelector);

            var buttonHeight = 40;
            startPanel = ControlFactory.CreatePanel(100, buttonHeight + 10, null);
            startPanel.BackColor = Theme.CanvasColor;

            startButton = ControlFactory.CreateButton(StringTable.GetString974(), ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.start, Color.White), 220, buttonHeight);
            //开始训练
            startPanel.Controls.Add(startButton);
            //居中处理
            startPanel.Resize += CenterStartButton;
            startPanel.Resize += LayoutHelpers.CenterFirstVertically;
            //share the experiment with a study group as a task
            var scheduleButton = ControlFactory.CreateButton(StringTable.GetString976(), ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.send, Color.White), 220, buttonHeight);
            // Top 5 centres the 40-pixel button vertically in the 50-pixel panel: (50 - 40) / 2 =
            // 5.
            scheduleButton.Top = 5;
            startPanel.Controls.Add(scheduleButton);
            // Moves the last child, the schedule button, to the panel's right edge on every
            // resize.
            startPanel.Resize += LayoutHelpers.AlignLastToRight;
            scheduleButton.Click += OnScheduleClick;

            
            contentPanel.Controls.Add(titlePanel);
            contentPanel.Controls.Add(selectorPanel);
            contentPanel.Controls.Add(pageContainer);
            contentPanel.Controls.Add(startPanel);
            LayoutHelpers.LayoutChildrenVertically(contentPanel);
            contentPanel.Resize += LayoutHelpers.StretchChildWidths;
            // Runs after StretchChildWidths and takes care of the vertical split between the page
            // area and the button bar.
            contentPanel.Resize += OnContentResize;

            // All four pages share this host, so opening a page replaces pageContainer's content
            // using the slide transition.
            var pageHost = new PanelHost(pageContainer);
            TransitionBase pageTransition = new SlideEffect2(1, TransitionBase.SlidePath.Horizontal, 45f);
            documentPage = new DocumentPage(pageHost, pageTransition);
            parameterPage = new ParameterPage(pageHost, pageTransition);
            resourcePage = new ResourcePage(pageHost, pageTransition);
            resultsPage = new ExperimentResultsPage(pageHost, pageTransition);
            pages = new List<PageBase>();
            pages.Add(documentPage);
            pages.Add(parameterPage);
            pages.Add(resourcePage);
            pages.Add(resultsPage);
            startButton.Click += OnStartClick;
            return contentPanel;
        }
        /// <summary>
        /// The dialog and its fields are rebuilt on each schedule click and read back in
        /// OnScheduleSubmit.
        /// </summary>
        ModalDialog dialog;
        TextField nameInput;
        ComboBoxField classInput;
        /// <summary>
        /// Maps keys to display names. The combo lists Values in order, and OnScheduleSubmit turns
        /// the chosen index back into a key with Keys.ElementAt, which relies on Keys and Values of
        /// an unmodified Dictionary enumerating in the same order.
        /// </summary>
        Dictionary<string, string> classOptions;
        /// <summary>
        /// Three guard checks each show a message and stop. Only when all pass is the scheduling
        /// dialog built and shown.
        /// </summary>
        private void OnScheduleClick(object sender, EventArgs e)
        {
            if (!AppConfig.IsGuestSession())
            {
                ControlFactory.ShowMessage(StringTable.GetString975(), StringTable.GetString976());
                return;
            }
            if (!AppConfig.GetCurrentUser().IsVerified())
            {
                ControlFactory.ShowMessage(StringTable.GetString977(), StringTable.GetString976());
                return;
            }
            // An empty result shows a message instead of a dialog, so the class combo always has
            // at least one option.
            classOptions = ResultRepository.GetGroupNamesByUsername(AppConfig.GetCurrentUser().Username);
            if (classOptions.Count==0)
            {
                ControlFactory.ShowMessage(StringTable.GetString978(), StringTable.GetString976());
                return;
            }
            
            dialog = ControlFactory.CreateDialog();

            dialog.SetWidthMode(ModalSize.MEDIUM);
            dialog.SetHeightMode(ModalSize.LARGE);
            dialog.SetTitle(StringTable.GetString976());

            nameInput = dialog.AddTextField( StringTable.GetString979(), 1f, StringTable.GetString0(),true, StringTable.GetString0());
            

            //status
            classInput = dialog.AddComboField(StringTable.GetString980(), classOptions.Values.ToList(), 1f, StringTable.GetString0(),true, StringTable.GetString0());
            
            //time picker
            dateInput = ControlFactory.CreateDatePicker(StringTable.GetString981(),260,80);
            // Long date format with a drop-down calendar, because ShowUpDown is false.
            dateInput.GetPicker().Format= DateTimePickerFormat.Long;
            dateInput.GetPicker().ShowUpDown = false;
            
            //time duration
            dialog.AddControl(dateInput, 0.5f, false, StringTable.GetString0());
            // OnScheduleSubmit parses this picker's Text as a number of seconds and adds it to the
            // start date.
            durationInput = ControlFactory.CreateDatePicker(StringTable.GetString982(), 260, 80);
            dialog.AddControl(durationInput, 0.5f, false, StringTable.GetString0());

            emailCheck = new CheckBox() { Font = Theme.MediumFont(false), Text = StringTable.GetString983(), Checked = true };
            dialog.AddControl(emailCheck, 1f, false, StringTable.GetString0());
            reminderCheck = new CheckBox() { Font = Theme.MediumFont(false), Text = StringTable.GetString984(), Checked = true };
            dialog.AddControl(reminderCheck, 1f, false, StringTable.GetString0());
            // The submit button calls OnScheduleSubmit, which validates the fields before anything
            // is sent.
            dialog.InsertButton(StringTable.GetString985(), null, OnScheduleSubmit, StringTable.GetString0(), StringTable.GetString0());
            //退出
            dialog.AddCancelButton(StringTable.GetString456());
            

            dialog.ShowDialog();

        }

        CheckBox reminderCheck;

        CheckBox emailCheck;

        TimePicker durationInput;

        TimePicker dateInput;

        /// <summary>
        /// Requires a non-blank name and a selected class, and shows helper text on the first field
        /// that fails. For the start time, the date value goes from file time to Unix seconds, then
        /// the parsed duration is added; for example, a parsed value of 5400 moves it 5400 seconds
        /// later. The items are disabled and the dialog starts closing, and the reply arrives later
        /// through HandleResponse or HandleError.
        /// </summary>
        private void OnScheduleSubmit(object sender, EventArgs e)
        {
            string name = nameInput.GetInnerText();
            if (string.IsNullOrEmpty(name.Trim()))
            {
                nameInput.HelperText(StringTable.GetString487());
                return;
            }
            int classIndex = classInput.InnerComboBox().SelectedIndex;
            if (classIndex < 0)
            {
                classInput.HelperText(StringTable.GetString487());
                return;
            }
            // The combo index maps to the group key at the same position in classOptions.
            string classKey = classOptions.Keys.ElementAt(classIndex);
            long startTime = TextUtils.FileTimeToUnixSeconds(dateInput.GetPicker().Value.ToFileTime());
            startTime += Convert.ToInt32(TimeExtensions.ParseDurationSeconds(durationInput.GetPicker().Text));
            dialog.SetItemsEnabled(false);
            AlvoToApi.SubmitPaymentRecord(AppConfig.GetCurrentUser(), selectedExperiment, name, classKey, startTime, emailCheck.Checked, reminderCheck.Checked, this, null);
            dialog.BeginClose();
        }

        /// <summary>
        /// Centres the start button horizontally. A 600-pixel panel gives (600 - 220) / 2 = 190.
        /// </summary>
        private void CenterStartButton(object sender, EventArgs e)
        {
            var con =sender as Control;
            startButton.Left = (con.Width - startButton.Width) / 2;
        }

        /// <summary>
        /// If AppConfig.CanAccess rejects the selected experiment, a small notice dialog is shown.
        /// Otherwise a LabWindow opens with OnLabClosed and SaveResult as callbacks.
        /// selectedExperiment must already be set.
        /// </summary>
        private void OnStartClick(object sender, EventArgs e)
        {
            //check whether the experiment may be opened
            if (!AppConfig.CanAccess(selectedExperiment))
            {
                ModalDialog bbell = ControlFactory.CreateDialog();
                bbell.SetWidthMode(ModalSize.SMALL);
                bbell.SetHeightMode(ModalSize.MEDIUM);
                bbell.SetTitle(StringTable.GetString986());

                bbell.AddLabel(StringTable.GetString987(), false, ContentAlignment.MiddleCenter, 1f, 1f, false, StringTable.GetString0());
                bbell.AddCancelButton(StringTable.GetString456());
                bbell.ShowDialog();
                return;
            }

            LabWindow labWindow = new LabWindow(selectedExperiment, selectedExperiment.ResolvedPath, OnLabClosed, SaveResult,true);
            // The host form stays hidden until OnLabClosed makes it visible again.
            this.rootControl.FindForm().Visible = false;
            labWindow.Show();
            return;

        }
        
        /// <summary>
        /// Updates the selected accordion item's check mark from ExperimentCache, so a completed
        /// experiment shows as done, then shows the form again. The selected item must be an
        /// ImageTextButton.
        /// </summary>
        private void OnLabClosed(object sender,EventArgs e)
        {
            ExperimentCache pattern = ExperimentCache.GetInstance();
            ImageTextButton nextCourse =  experimentAccordion.SelectedItem as ImageTextButton;
            nextCourse.SetChecked(pattern.HasExperiment(AppConfig.GetUserId(), selectedExperiment.Title));
            nextCourse.Refresh();
            //change UI
            this.rootControl.FindForm().Visible = true;
            
        }

        /// <summary>
        /// The page area fills the space from its top down to the button bar. For example, a height
        /// of 700, a top of 80 and a 50-pixel bar give a page height of 570 with the bar at 650.
        /// </summary>
        private void OnContentResize(object sender, EventArgs e)
        {
            Panel panel = (sender as Panel);
            int width = panel.Width;
            int height=panel.Height;

            pageContainer.Height = height - pageContainer.Top - startPanel.Height;
            startPanel.Top = pageContainer.Bottom;
        }

        private void OnExperimentSelected(object sender, EventArgs e)
        {

            var button = (ImageTextButton)sender;
            // Clicking the item that is already selected does nothing.
            if (button.Key.Equals(selectedKey))
            {
                return;
            }
            selectedKey = button.Key;
            selectedExperiment = catalog.FindExperiment(selectedKey);
            //change panel
            titleLabel.Text = selectedExperiment.Subject+StringTable.GetString42()+ button.Key+ StringTable.GetString42() + button.CodeText;
            // On the first selection, segment 0 is chosen and opened through OnPageSelected, which
            // passes the experiment to that page itself.
            if (currentPage == null)
            {
                pageSelector.SelectedIndex = 0;
                OnPageSelected(pageSelector, null);
                return;
            }
            
            // On later selections, the page already open is reloaded with the new experiment.
            currentPage.SetCurrentExperiment(selectedExperiment);
            currentPage.Open();
        }

        /// <summary>
        /// Maps the selector index to a page. Selecting the page that is already open does not
        /// reopen it, and any other page receives the current experiment and opens.
        /// </summary>
        private void OnPageSelected(object sender,EventArgs e)
        {
            var previousPage = currentPage;
            currentPage = pages[pageSelector.SelectedIndex];
            if (previousPage == currentPage)
            {
                return;
            }
            currentPage.SetCurrentExperiment(selectedExperiment);
            currentPage.Open();
        }

        /// <summary>
        /// Parses the reply JSON. A failed reply shows a fixed message; otherwise the text built
        /// from the response is shown.
        /// </summary>
        public void HandleResponse(string json, object state)
        {

            JsonResponse response = new JsonResponse(json);
            if (response.Failed)
            {
                ControlFactory.ShowMessage(StringTable.GetString408(), StringTable.GetString976());
                return;
            }
            
            if (response.Success)
            {
                SyncRequestHandler syncHandler;
                syncHandler = new SyncRequestHandler(AppConfig.GetCurrentUser(),null,null, StringTable.GetString0());
            }
            ControlFactory.ShowMessage(response.BuildDisplayText(), StringTable.GetString976());
        }

        /// <summary>
        /// The error text is not shown; a fixed message is displayed instead.
        /// </summary>
        public void HandleError(string error, object state)
        {
            ControlFactory.ShowMessage(StringTable.GetString964(), StringTable.GetString976());
        }

        /// <summary>
        /// Passed to LabWindow as its result callback. It stores the report under the current user
        /// and the experiment id.
        /// </summary>
        private void SaveResult(string experimentId, ExperimentReport report)
        {
            ResultRepository.SaveExperimentResult(report, AppConfig.GetUserId(),experimentId,StringTable.GetString988() );
        }
    }
}
