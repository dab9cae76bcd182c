/*
 * Lists a study group's shared tasks and the results participants have submitted for them.
 * LoadGroup reads the group's tasks from the local database. OnActivated then calls RefreshView,
 * which fills the task dropdown and routes through OnTaskSelected to LoadResultsAsync; that method
 * rebuilds the results grid and decides which buttons to show. Starting a task sets up an
 * experiment from the task's stored data and opens a lab window. When the lab finishes, the result
 * is stored locally, reloaded and sent to the remote API. HandleResponse and HandleError receive
 * each API reply and use the state string passed with the request to tell sends, uploads and task
 * edits apart. groupTasks, selectedTaskIndex and taskResults are state shared by nearly every
 * method, and BuildControl must run before RefreshView because it creates the controls that
 * RefreshView fills.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using TELNOTIA;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;
using Experiments;
using NiceViews;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;

namespace App.Experiments
{
    /// <summary>
    /// Passes itself as the callback target to the API client, which reports back through
    /// HandleResponse or HandleError together with the state object it was given.
    /// </summary>
    internal class GroupTaskPanel : GroupPanelBase, IPage
    {
        private const string SendResultCode = "sndresco";
        private const string UploadResultCode = "uplresco";
        private const string EditTaskCode = "edittaskco";

        /// <summary>
        /// Kept in the same order as the dropdown items, so the dropdown's selected index can be
        /// used directly as an index into this list.
        /// </summary>
        private List<GroupTaskTable> groupTasks = new List<GroupTaskTable>();
        private ComboBoxField taskSelector;
        private ActionButton startButton;
        private ActionButton editButton;
        private ActionButton uploadButton;
        private ActionButton downloadButton;
        private System.Windows.Forms.ToolTip toolTip;
        private Label sharedByLabel;
        private Label deadlineLabel;
        private Divider resultsDivider;
        private System.Windows.Forms.DataGridView resultsGrid;
        /// <summary>
        /// Column count of the DataTable bound to the grid. The button column is appended after the
        /// data columns, so its index equals this value. For example, BuildResultTable yields 4
        /// columns, so the button column sits at index 4.
        /// </summary>
        private int dataColumnCount;
        /// <summary>
        /// -1 means no task is selected, matching the combo box's SelectedIndex when it is empty.
        /// </summary>
        private int selectedTaskIndex = -1;
        /// <summary>
        /// Results for the selected task only; it is replaced each time LoadResultsAsync runs.
        /// </summary>
        private List<GroupTaskResultTable> taskResults;
        private ExperimentCatalog experimentCatalog;
        /// <summary>
        /// The last finished run and its task code are kept so ResendResult can retry the send
        /// after a failure.
        /// </summary>
        private ExperimentReport lastReport;
        private string lastTaskCode = StringTable.GetString0();
        /// <summary>
        /// hasPendingUpload is true when the current user's own result exists but its Code is null
        /// or empty.
        /// </summary>
        private bool hasSubmitted;
        private bool hasPendingUpload;
        /// <summary>
        /// Must match BuildResultTable's column order, where the username is the second column
        /// added.
        /// </summary>
        private int usernameColumnIndex = 1;

        public GroupTaskPanel(PanelHost host, TransitionBase transition, System.Action<bool> busyChanged, System.Action closed) : base(host, transition, busyChanged, closed)
        {
            experimentCatalog = new ExperimentCatalog(AppConfig.DataFilePath, StringTable.CatalogName());
        }

        /// <summary>
        /// Stacks the header, a caption and the results grid vertically, each control's Top taken
        /// from the Bottom of the one above. The resize handlers stretch widths and fit the
        /// remaining height.
        /// </summary>
        public override Control BuildControl()
        {
            Panel basePanel = ControlFactory.CreatePanel(10, 10, null);

            Control inst = BuildHeader();
            basePanel.Controls.Add(inst);

            resultsDivider = ControlFactory.CreateCaption(StringTable.GetString0(), 20, 4, 100, 30);

            basePanel.Controls.Add(resultsDivider);
            resultsDivider.Top = inst.Bottom + 4;

            resultsGrid = ControlFactory.CreateGrid(100, 60, false, true);
            resultsGrid.Font = Theme.NormalFont(false);
            resultsGrid.ReadOnly = true;
            resultsGrid.Top = resultsDivider.Bottom;
            resultsGrid.Left = 20;

            // DataBindingComplete can fire more than once per bind. The button column is added
            // only while the grid's column count still equals the data column count, which keeps
            // it from being added twice. LoadResultsAsync clears the columns before rebinding, so
            // each reload adds the button column once.
            resultsGrid.DataBindingComplete += (sender, e) =>
            {
                if (dataColumnCount == resultsGrid.ColumnCount)
                {
                    DataGridViewButtonColumn dataGridViewButtonColumn = new DataGridViewButtonColumn
                    {
                        Name = StringTable.ResultColumnName(),
                        HeaderText = StringTable.GetString45(),
                        Text = StringTable.ViewButtonText(),
                        UseColumnTextForButtonValue = true
                    };
                    resultsGrid.Columns.Add(dataGridViewButtonColumn);
                }
            };

            // RowIndex is -1 for the header row, so header clicks are ignored; only clicks on the
            // appended button column open the detail view.
            resultsGrid.CellClick += (sender, e) =>
            {
                if (e.ColumnIndex == dataColumnCount && e.RowIndex >= 0)
                {
                    ShowResultDetail(e.RowIndex);
                }
            };

            basePanel.Controls.Add(resultsGrid);

            basePanel.Resize += LayoutHelpers.StretchChildWidths;
            basePanel.Resize += LayoutHelpers.FitHeightToRemaining;

            return basePanel;
        }

        /// <summary>
        /// Builds the dropdown, the two detail labels and the four icon buttons. It also wires
        /// selection, button and menu events, so these fields exist from here on.
        /// </summary>
        Control BuildHeader()
        {
            toolTip = new ToolTip();

            Panel basePanel = ControlFactory.CreatePanel(10, 10, null);
            basePanel.Left = 20;
            basePanel.Top = 20;
            basePanel.Height = 130;

            taskSelector = ControlFactory.CreateDropdown(StringTable.TaskSelectorLabel(), new string[]{}, 200, 80, 4);
            basePanel.Controls.Add(taskSelector);
            taskSelector.Left = 0;
            taskSelector.Top = 0;
            // The dropdown's own caption is hidden, leaving only the combo box visible.
            taskSelector.ShowLabel(false);

            FlowLayoutPanel textDetailPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };

            sharedByLabel = CreateDetailLabel(true);
            deadlineLabel = CreateDetailLabel(true);

            // Labels flow left to right in insertion order, so the deadline appears before the
            // sharer.
            textDetailPanel.Controls.Add(deadlineLabel);
            textDetailPanel.Controls.Add(sharedByLabel);
            textDetailPanel.Top = 15;
            textDetailPanel.Left = taskSelector.Right + 4;
            basePanel.Controls.Add(textDetailPanel);
            
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };

            startButton = AddIconButton(buttonPanel, StringTable.StartButtonText(), ScienceVirtualLab.Properties.Resources.start, 100);
            editButton = AddIconButton(buttonPanel, StringTable.EditButtonText(), ScienceVirtualLab.Properties.Resources.edit, 90);
            uploadButton = AddIconButton(buttonPanel, StringTable.UploadButtonText(), ScienceVirtualLab.Properties.Resources.cloud_upload, 120);
            downloadButton = AddIconButton(buttonPanel, StringTable.DownloadButtonText(), ScienceVirtualLab.Properties.Resources.download, 120);

            toolTip.SetToolTip(startButton, StringTable.StartTooltip());
            toolTip.SetToolTip(editButton, StringTable.EditTooltip());
            toolTip.SetToolTip(uploadButton, StringTable.UploadTooltip());
            toolTip.SetToolTip(downloadButton, StringTable.DownloadTooltip());

            // The download button opens a menu offering either a spreadsheet export or an HTML
            // statistics page.
            System.Windows.Forms.ContextMenu downMenu = new System.Windows.Forms.ContextMenu();
            System.Windows.Forms.MenuItem exclItem =
                new MenuItem(StringTable.ExcelMenuText(), ExportToExcel);
            System.Windows.Forms.MenuItem statisticsItem =
                new MenuItem(StringTable.StatisticsMenuText(), ExportStatistics);
            downMenu.MenuItems.Add(exclItem);
            downMenu.MenuItems.Add(statisticsItem);

            // The point is relative to the button, so the menu opens just below its bottom-left
            // corner.
            downloadButton.Click += (sender, args) => { downMenu.Show(downloadButton, new System.Drawing.Point(0, downloadButton.Height)); };

            buttonPanel.Left = 0;
            buttonPanel.Top = taskSelector.Bottom;
            basePanel.Controls.Add(buttonPanel);

            // Start and Edit stay hidden until a task is selected and its results are loaded;
            // OnTaskSelected and LoadResultsAsync decide when they show.
            startButton.Visible = false;
            editButton.Visible = false;

            startButton.Click += StartTask;
            editButton.Click += EditTask;
            uploadButton.Click += (sender, args) => { UploadResult(); };

            taskSelector.InnerComboBox().SelectedIndexChanged += OnTaskSelected;
            
            return basePanel;
        }

        /// <summary>
        /// Tints the icon white, passes iconWidth to CreateButton along with a height of 36, and
        /// adds the new button to the given container.
        /// </summary>
        private ActionButton AddIconButton(Control con, string text, Image icon, int iconWidth = 100)
        {
            int iconPadding = 8;

            ActionButton btn = ControlFactory.CreateButton(text, ImageExtensions.ApplyColorTint(icon, Color.White), iconWidth, 36);
            btn.FillColor(Theme.CanvasColor);
            btn.IconPadding(iconPadding);
            con.Controls.Add(btn);

            return btn;
        }

        /// <summary>
        /// Opens a dialog prefilled from the selected task, so selectedTaskIndex must be valid; the
        /// Edit button is shown only to the user named in SharedBy. Saving changes the
        /// GroupTaskTable object in place and sends it with the EditTaskState marker. The outcome
        /// then arrives in HandleResponse or HandleError.
        /// </summary>
        private void EditTask(object sender, EventArgs e)
        {
            GroupTaskTable groupTask = groupTasks[selectedTaskIndex];

            ModalDialog gtOverlay = ControlFactory.CreateDialog();
            gtOverlay.SetWidthMode(NiceViews.ModalSize.MEDIUM);
            gtOverlay.SetHeightMode(NiceViews.ModalSize.MEDIUM);
            gtOverlay.SetTitle(StringTable.EditTaskTitle());

            TextField titlePanelEntry = gtOverlay.AddTextField(StringTable.TaskTitleLabel(), 1f, groupTask.Title, true, StringTable.GetString0());
            TimePicker deadlineDatePicker = ControlFactory.CreateDatePicker(StringTable.DeadlineDateLabel(), 260, 80);
            deadlineDatePicker.GetPicker().Format = DateTimePickerFormat.Long;
            deadlineDatePicker.GetPicker().ShowUpDown = false;
            // Formatting to a short date and parsing it back drops the time of day, so the date
            // picker holds only the date; the time goes into the separate time picker below.
            DateTime dt = DateTime.Parse(groupTask.DeadlineDateTime().ToShortDateString());
            deadlineDatePicker.GetPicker().Value = dt;
            gtOverlay.AddControl(deadlineDatePicker, .5f, false, StringTable.GetString0());

            TimePicker deadlineTimePicker = ControlFactory.CreateDatePicker(StringTable.DeadlineTimeLabel(), 260, 80);
            gtOverlay.AddControl(deadlineTimePicker, .5f, false, StringTable.GetString0());
            deadlineTimePicker.GetPicker().Text = groupTask.DeadlineDateTime().ToString(StringTable.TimeFormat());

            CheckBox showRunsCheckBox = new CheckBox
            {
                Font = Theme.MediumFont(false),
                Text = StringTable.ShareRunsText(),
                Checked = groupTask.GetBoolValue(StringTable.ShareRunsKey(), true)
            };

            gtOverlay.AddControl(showRunsCheckBox, 1f, false, StringTable.GetString0());

            CheckBox showResultsCheckBox = new CheckBox
            {
                Font = Theme.MediumFont(false),
                Text = StringTable.ShowResultsText(),
                Checked = groupTask.GetBoolValue(StringTable.ShowResultsKey(), true)
            };

            gtOverlay.AddControl(showResultsCheckBox, 1f, false, StringTable.GetString0());

            gtOverlay.InsertButton(StringTable.SaveButtonText(), null, (o, args) =>
            {
                string title = titlePanelEntry.GetInnerText();

                if (String.IsNullOrEmpty(title.Trim()))
                {
                    titlePanelEntry.HelperText(StringTable.TitleRequiredMessage());
                    return;
                }

                // The new deadline in Unix seconds is the date picker's value plus the seconds
                // parsed from the time text. For example, a date at midnight plus a time parsing
                // to 3600 seconds gives midnight's seconds + 3600.
                long postponeBy = TextUtils.FileTimeToUnixSeconds(deadlineDatePicker.GetPicker().Value.ToFileTime());
                postponeBy += Convert.ToInt32(TimeExtensions.ParseDurationSeconds(deadlineTimePicker.GetPicker().Text));

                // Disables the dialog's items so the request cannot be sent twice before the
                // dialog closes.
                gtOverlay.SetItemsEnabled(false);

                groupTask.Deadline = postponeBy;
                groupTask.Title = title;
                
                // Data holds a JSON object. Only the two flag keys are overwritten; every other
                // key is written back unchanged.
                Dictionary<string, object> resultObj =
                    Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(groupTask.Data);
                resultObj[StringTable.ShareRunsKey()] = showRunsCheckBox.Checked;
                resultObj[StringTable.ShowResultsKey()] = showResultsCheckBox.Checked;
                groupTask.Data = Newtonsoft.Json.JsonConvert.SerializeObject(resultObj);

                AlvoToApi.CreateGroupTask(AppConfig.GetCurrentUser(), groupTask, this, StringTable.EditTaskState());
                // The dialog closes right after the request is sent, without waiting for the
                // reply.
                gtOverlay.BeginClose();
            }, StringTable.GetString0(), StringTable.GetString0());

            gtOverlay.AddCancelButton(StringTable.CancelButtonText());
            gtOverlay.ShowDialog();
        }

        /// <summary>
        /// autoSize lets the label grow past its 160x32 minimum to fit longer text.
        /// </summary>
        private Label CreateDetailLabel(bool autoSize = false)
        {
            int width = 160;
            int height = 32;

            Label gtDetailLabel = new Label()
            {
                Width = width,
                Height = height,
                MinimumSize = new System.Drawing.Size(width, height),
                ForeColor = Color.White,
                BackColor = Theme.DarkBorderColor,
                Padding = new System.Windows.Forms.Padding(4),
                AutoSize = autoSize,
                Margin = new System.Windows.Forms.Padding(4),
                Font = Theme.BodyFont(false),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
            };

            return gtDetailLabel;
        }

        /// <summary>
        /// Rebuilds the dropdown items in groupTasks order and selects the first one if any exist.
        /// OnTaskSelected is then called directly, which also covers an empty list where no
        /// selection event fires. When the selection does change, OnTaskSelected can run twice.
        /// </summary>
        public override void RefreshView()
        {
            List<string> gtTitles = new List<string>();

            foreach (GroupTaskTable groupTask in groupTasks)
            {
                gtTitles.Add(groupTask.Title);
            }

            taskSelector.InnerComboBox().Items.Clear();
            taskSelector.InnerComboBox().Items.AddRange(gtTitles.ToArray());

            if (gtTitles.Count > 0)
            {
                selectedTaskIndex = 0;
                taskSelector.InnerComboBox().SelectedIndex = 0;
            }

            OnTaskSelected(taskSelector.InnerComboBox(), null);
        }

        /// <summary>
        /// With an index of -1, clears the labels, grid and caption and hides the header detail
        /// rows. Otherwise it shows the task's details, shows Edit only to the sharer, and starts a
        /// results reload without awaiting it.
        /// </summary>
        private void OnTaskSelected(object sender, EventArgs e)
        {
            selectedTaskIndex = taskSelector.InnerComboBox().SelectedIndex;

            if (selectedTaskIndex >= 0)
            {
                GroupTaskTable gt = groupTasks[selectedTaskIndex];
                sharedByLabel.Text = StringTable.SharedByPrefix() + gt.SharedBy;
                deadlineLabel.Text = StringTable.DeadlinePrefix() + gt.FormattedDeadline();
                editButton.Parent.Visible = true;
                sharedByLabel.Parent.Visible = true;
                // Username comparison is case-sensitive, so only an exact match with SharedBy
                // reveals Edit.
                editButton.Visible = gt.SharedBy.Equals(AppConfig.GetCurrentUser().Username);
                LoadResultsAsync();
            }
            else
            {
                sharedByLabel.Text = StringTable.GetString0();
                deadlineLabel.Text = StringTable.GetString0();
                startButton.Visible = false;
                resultsGrid.DataSource = null;
                resultsDivider.Text = StringTable.GetString0();

                sharedByLabel.Parent.Visible = false;
                editButton.Parent.Visible = false;
            }

        }

        public override void OnActivated()
        {
            base.OnActivated();
            RefreshView();
        }

        /// <summary>
        /// Replaces the task list with the group's tasks, newest EntryTimeStamp first. A
        /// participant not in the group gets an empty list, which RefreshView turns into the
        /// "nothing selected" view.
        /// </summary>
        public override void LoadGroup(StudyGroupTable group, Dictionary<string, ParticipantDetailTable> participantDetails, ParticipantTable participant)
        {
            base.LoadGroup(group, participantDetails, participant);

            groupTasks = new List<GroupTaskTable>();
            var dc = new AppDbContext();
            if (participant.IsInGroup())
                groupTasks = dc.GroupTaskTable.Where(gt => gt.GroupId.Equals(group.GroupId))
                    .OrderByDescending(gt => gt.EntryTimeStamp).ToList();
            else
                groupTasks = new List<GroupTaskTable>();
        }

        /// <summary>
        /// Fetches results for the selected task, or uses an empty list when the participant is not
        /// in the group. It then rebinds the grid, sets the caption and sets button visibility from
        /// the user's own result and the deadline.
        /// </summary>
        private async Task LoadResultsAsync()
        {
            string gtCode = groupTasks[selectedTaskIndex].Code;

            if (CurrentParticipant.IsInGroup())
                taskResults = await ResultRepository.LoadGroupTaskResultsAsync(gtCode);
            else
                taskResults = new List<GroupTaskResultTable>();

            DataTable resultTable = BuildResultTable();

            // Clearing the columns removes the old button column, and setting dataColumnCount
            // before binding lets DataBindingComplete add it back.
            resultsGrid.Columns.Clear();
            dataColumnCount = resultTable.Columns.Count;
            resultsGrid.DataSource = resultTable;

            if (taskResults.Count > 0)
            {
                // A different suffix string is chosen when there is more than one result, and it
                // is passed as the third format argument.
                string s = taskResults.Count > 1 ? StringTable.GetString44() : StringTable.GetString0();
                resultsDivider.Text = string.Format(StringTable.ResultCountFormat(), taskResults.Count, StringTable.ResultWord(), s);
            }
            else
                resultsDivider.Text = StringTable.NoResultsText();

            hasPendingUpload = false;

            GroupTaskResultTable hasSubmited = FindOwnResult();
            hasPendingUpload = hasSubmited != null && String.IsNullOrEmpty(hasSubmited.Code);
            hasSubmitted = hasSubmited != null;

            // Current time converted to Unix seconds, the same units as Deadline. Start shows only
            // if the user has not submitted and the deadline has not passed. The comparison is
            // strict, so with Deadline 1000, a present of 1000 still shows Start and 1001 hides
            // it.
            long present = TextUtils.FileTimeToUnixSeconds(DateTime.Now.ToFileTimeUtc());
            startButton.Visible = !hasSubmitted && !(groupTasks[selectedTaskIndex].Deadline < present);
            uploadButton.Visible = hasPendingUpload;
            downloadButton.Visible = taskResults.Count > 0;
        }

        /// <summary>
        /// Builds four columns: name, username, score and date. Score is typed float when runs are
        /// shareable. Otherwise it is typed string, so the current user sees their own score as
        /// text and every other row shows the hidden-score text. Each result's username must be a
        /// key in ParticipantDetails, because the dictionary indexer throws KeyNotFoundException
        /// otherwise.
        /// </summary>
        private DataTable BuildResultTable()
        {
            //result table
            bool showRunResults = CanShowRuns();

            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(StringTable.NameColumn(), typeof(string));
            dataTable.Columns.Add(StringTable.UsernameColumn(), typeof(string));
            dataTable.Columns.Add(StringTable.ScoreColumn(), showRunResults? typeof(float) : typeof(string));
            dataTable.Columns.Add(StringTable.DateColumn(), typeof(string));

            int resultListCount = taskResults.Count;

            foreach (var result in taskResults)
            {
                var pdt = ParticipantDetails[result.Username];
                DataRow row = dataTable.NewRow();
                // First and last name joined with a separator taken from the string table.
                row[0] = pdt.FirstName + StringTable.GetString45() + pdt.LastName;
                row[1] = result.Username;

                if (showRunResults)
                    row[2] = result.AggregateScore;
                else
                    row[2] = CurrentParticipant.Username.Equals(result.Username) ? result.AggregateScore.ToString() : StringTable.HiddenScoreText();
                row[3] = result.FormattedDate();
                dataTable.Rows.Add(row);
            }

            return dataTable;
        }

        /// <summary>
        /// Checks the submission and deadline rules again at click time, because the deadline may
        /// have passed since the results were loaded. If the task is closed, it shows a message and
        /// stops. Otherwise it reads the lab code, graph configuration and three table values from
        /// the task data, configures the matching experiment and opens the lab window.
        /// </summary>
        private void StartTask(object sender, EventArgs e)
        {
            GroupTaskResultTable runResult = FindOwnResult();
            hasPendingUpload = runResult != null && String.IsNullOrEmpty(runResult.Code);
            hasSubmitted = runResult != null;

            long present = TextUtils.FileTimeToUnixSeconds(DateTime.Now.ToFileTimeUtc());
            startButton.Visible = !hasSubmitted && !(groupTasks[selectedTaskIndex].Deadline < present);
            uploadButton.Visible = hasPendingUpload;

            if (!startButton.Visible)
            {
                ControlFactory.ShowMessage(StringTable.TaskClosedMessage(), StringTable.TaskClosedTitle());
                return;
            }

            GroupTaskTable groupTask = groupTasks[selectedTaskIndex];

            string labCode = groupTask.GetValueFromData(StringTable.GetString130()).ToString();
            string labTitle = groupTask.Title;
            string config = groupTask.GetValueFromData(StringTable.ConfigurationKey());
            
            //Setting up run lab
            ExperimentDefinition experiment = experimentCatalog.FindExperiment(labCode);
            // The config string from the task data is applied to the experiment's graph, and the
            // first, second and third stored values become the table's minimum, maximum and step.
            experiment.LoadExperiment().GetGraph().FromJson(config);
            experiment.LoadExperiment().GetTable().SetMinValue(Convert.ToSingle(groupTask.GetValueFromData(StringTable.FirstValueKey())));
            experiment.LoadExperiment().GetTable().SetMaxValue(Convert.ToSingle(groupTask.GetValueFromData(StringTable.SecondValueKey())));
            experiment.LoadExperiment().GetTable().SetStepValue(Convert.ToSingle(groupTask.GetValueFromData(StringTable.ThirdValueKey())));
            //end setting up

            LabWindow labWindow = new LabWindow(experiment, labTitle, OnLabClosed, OnLabFinished, groupTask.GetBoolValue(StringTable.ShowResultsKey(), true));
            // The host form stays hidden while the lab runs; OnLabClosed shows it again.
            rootControl.FindForm().Visible = false;
            labWindow.Show();
        }

        private void OnLabClosed(object o, EventArgs e)
        {
            rootControl.FindForm().Visible = true;
        }

        /// <summary>
        /// Saves the finished run locally as a result record whose Code comes from the string
        /// table. It reloads the results and sends the run to the server with the SendResultState
        /// marker. If that send fails, HandleResponse or HandleError offers the upload prompt.
        /// </summary>
        void OnLabFinished(string message, ExperimentReport runResult)
        {
            GroupTaskTable gt = groupTasks[selectedTaskIndex];

            GroupTaskResultTable gtResult = new GroupTaskResultTable
            {
                Code = StringTable.GetString0(),
                Data = runResult.ToJson(),
                EntryTimeStamp = TextUtils.FileTimeToUnixSeconds(DateTime.Now.ToFileTimeUtc()),
                TaskCode = gt.Code,
                AggregateScore = runResult.Score,
                Username = AppConfig.GetCurrentUser().Username,
            };

            AppDbContext context = new AppDbContext();
            context.GroupTaskResultTable.Add(gtResult);
            context.SaveChanges();

            // The reload is started without awaiting it, and the new record is also appended to
            // the list that is current at this point.
            Task rt = LoadResultsAsync();
            taskResults.Add(gtResult);

            // Stored for ResendResult, which repeats the same send from the upload prompt.
            lastReport = runResult;
            lastTaskCode = gt.Code;

            AlvoToApi.SubmitFeedback(AppConfig.GetCurrentUser(), Group.GroupId, gt.Code, runResult, this, StringTable.SendResultState());
        }

        /// <summary>
        /// Uses the state string to decide which request the reply belongs to. A failed or
        /// unsuccessful send opens the upload prompt. Uploads and edits show a connection message
        /// on transport failure, and otherwise show the reply's display text. A successful reply
        /// also calls OnBusyChanged(true).
        /// </summary>
        public void HandleResponse(string ss, object uploadState)
        {
            JsonResponse transportObject = new JsonResponse(ss);
            string state = uploadState.ToString();

            if (state.Equals(StringTable.SendResultState()))
            {
                if (transportObject.Failed || !transportObject.Success)
                {
                    ShowUploadPrompt();
                    return;
                }

                this.OnBusyChanged(true);
                return;
            }

            // Upload replies show the display text whether or not Success is set; only
            // OnBusyChanged depends on it.
            if (state.Equals(StringTable.UploadResultState()))
            {
                if (transportObject.Failed)
                {
                    ControlFactory.ShowMessage(StringTable.ConnectionErrorMessage(), StringTable.UploadResultTitle());
                    return;
                }

                if (transportObject.Success)
                {
                    this.OnBusyChanged(true);
                }

                ControlFactory.ShowMessage(transportObject.BuildDisplayText(), StringTable.UploadResultTitle());
                return;
            }

            if (state.Equals(StringTable.EditTaskState()))
            {
                if (transportObject.Failed)
                {
                    ControlFactory.ShowMessage(StringTable.ConnectionErrorMessage(), StringTable.EditTaskTitle());
                    return;
                }
                this.OnBusyChanged(true);

                ControlFactory.ShowMessage(transportObject.BuildDisplayText(), StringTable.EditTaskTitle());
            }
        }

        /// <summary>
        /// Uses the same state dispatch as HandleResponse for errors. A failed send again offers
        /// the upload prompt, while uploads and edits only show a failure message.
        /// </summary>
        public void HandleError(string error, object uploadState)
        {
            string state = uploadState.ToString();

            if (state.Equals(StringTable.SendResultState()))
            {
                ShowUploadPrompt();
                return;
            }

            if (state.Equals(StringTable.UploadResultState()))
            {
                ControlFactory.ShowMessage(StringTable.RequestFailedMessage(), StringTable.UploadResultTitle());
                return;
            }

            if (state.Equals(StringTable.EditTaskState()))
            {
                ControlFactory.ShowMessage(StringTable.RequestFailedMessage(), StringTable.EditTaskTitle());
            }
        }

        /// <summary>
        /// Offers to retry the send now, through ResendResult, or to leave it for later.
        /// </summary>
        private void ShowUploadPrompt()
        {
            ModalDialog resultOverlay = ControlFactory.CreateDialog();
            resultOverlay.SetWidthMode(ModalSize.SMALL);
            resultOverlay.SetHeightMode(ModalSize.MEDIUM);
            resultOverlay.SetTitle(StringTable.UploadResultTitle());
            resultOverlay.AddLabel(StringTable.UploadPromptMessage(), false, System.Drawing.ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
            resultOverlay.InsertButton(StringTable.UploadButtonText(), null, ResendResult, StringTable.GetString0(), StringTable.GetString0());
            resultOverlay.AddCancelButton(StringTable.LaterButtonText());
            resultOverlay.ShowDialog();
        }

        /// <summary>
        /// Sends the current user's stored result record for the selected group, and does nothing
        /// if the user has no result.
        /// </summary>
        private void UploadResult()
        {
            GroupTaskResultTable hasSubmited = FindOwnResult();
            if (hasSubmited == null) return;
            AlvoToApi.SubmitTaskResultRecord(AppConfig.GetCurrentUser(), Group.GroupId, hasSubmited, this, StringTable.UploadResultState());
        }

        /// <summary>
        /// Adds the extension when the chosen path lacks it, so "report" becomes "report" plus the
        /// extension. The download button is disabled while the export runs on the UI thread.
        /// </summary>
        private void ExportToExcel(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = StringTable.ExcelFileFilter();
            if (saveFileDialog.ShowDialog() != DialogResult.OK) return;

            string path = saveFileDialog.FileName;

            if (!path.EndsWith(StringTable.ExcelExtension()))
                path += StringTable.ExcelExtension();

            downloadButton.Enabled = false;
            ReportExporter.Export(BuildResultTable(), path);

            ControlFactory.ShowMessage(StringTable.ExportDoneMessage(), StringTable.ExportDoneTitle());
            downloadButton.Enabled = true;
        }
        
        /// <summary>
        /// Builds an HTML table from BuildResultTable: one header row of column names, then one row
        /// per result. Every value is HTML-encoded before the table is placed into the bundled
        /// template. The sharer's username must be a key in ParticipantDetails to fill in the
        /// sharer's full name.
        /// </summary>
        private void ExportStatistics(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = StringTable.HtmlFileFilter();
            if (saveFileDialog.ShowDialog() != DialogResult.OK) return;

            string path = saveFileDialog.FileName;

            if (!path.EndsWith(StringTable.HtmlExtension()))
                path += StringTable.HtmlExtension();

            string templateContent = ScienceVirtualLab.Properties.Resources.datatable_html_template;

            string tableContent = StringTable.GetString0();

            DataTable hh = BuildResultTable();
            int rowCount = hh.Rows.Count;
            int colCount = hh.Columns.Count;

            for (int i = 0; i < colCount; i++)
            {
                tableContent += StringTable.HeaderCellOpen() + WebUtility.HtmlEncode(hh.Columns[i].ColumnName) + StringTable.HeaderCellClose();
            }

            // The header cells are wrapped in one row only after the loop has collected them all.
            tableContent = StringTable.RowOpen() + tableContent + StringTable.RowClose();

            for (int i = 0; i < rowCount; i++)
            {
                string rowValues = StringTable.GetString0();
                
                for (int j = 0; j < colCount; j++)
                {
                    rowValues += string.Format(StringTable.CellFormat(), WebUtility.HtmlEncode(Convert.ToString(hh.Rows[i][j])));
                }

                tableContent = tableContent + StringTable.RowOpen() + rowValues + StringTable.RowClose();
            }

            GroupTaskTable gt = groupTasks[selectedTaskIndex];
            templateContent = templateContent.Replace(StringTable.TaskTitlePlaceholder(), WebUtility.HtmlEncode(gt.Title));
            string teacher = ParticipantDetails[gt.SharedBy].FullName();
            string shared_on = gt.FormattedDate();
            templateContent =
                templateContent.Replace(StringTable.TaskSharedPlaceholder(), WebUtility.HtmlEncode(teacher + StringTable.SharedOnSeparator() + shared_on));

            // The table content is inserted without further encoding, because each cell and header
            // was already encoded above.
            templateContent = templateContent.Replace(StringTable.TaskTablePlaceholder(), tableContent);

            ReportExporter.SaveToFile(templateContent, path);
            ControlFactory.ShowMessage(StringTable.StatisticsSavedMessage(), StringTable.StatisticsSavedTitle());
        }

        /// <summary>
        /// Returns the first result whose username matches the logged-in user exactly, or null if
        /// there is none or the list is empty.
        /// </summary>
        private GroupTaskResultTable FindOwnResult()
        {
            foreach (GroupTaskResultTable result in taskResults)
            {
                if (result.Username.Equals(AppConfig.GetCurrentUser().Username))
                    return result;
            }

            return null;
        }

        /// <summary>
        /// The guards let this run safely when nothing is selected or no tasks are loaded,
        /// returning false in both cases.
        /// </summary>
        bool IsTaskOwner()
        {
            if (selectedTaskIndex < 0 || groupTasks.Count == 0) return false;
            GroupTaskTable gt = groupTasks[selectedTaskIndex];
            return gt.SharedBy.Equals(CurrentParticipant.Username);
        }

        /// <summary>
        /// True when the task's show-results flag is set, read with true passed to GetBoolValue, or
        /// when the participant's CanShareTask permission allows it.
        /// </summary>
        bool CanShowResults()
        {
            if (selectedTaskIndex < 0 || groupTasks.Count == 0) return false;
            GroupTaskTable gt = groupTasks[selectedTaskIndex];
            return gt.GetBoolValue(StringTable.ShowResultsKey(), true) || CurrentParticipant.CanShareTask();
        }

        /// <summary>
        /// Uses the same rule as CanShowResults, but for the share-runs flag.
        /// </summary>
        bool CanShowRuns()
        {
            if (selectedTaskIndex < 0 || groupTasks.Count == 0) return false;
            GroupTaskTable gt = groupTasks[selectedTaskIndex];
            return gt.GetBoolValue(StringTable.ShareRunsKey(), true) || CurrentParticipant.CanShareTask();
        }

        /// <summary>
        /// Only users who have submitted, admins or the task owner can open details. The result is
        /// found by the username shown in the clicked row. When runs are not shared, a user can
        /// open only their own result. The report is rendered into the result template inside a
        /// dialog 120 pixels taller than the 400-pixel browser, so 520 in total.
        /// </summary>
        private void ShowResultDetail(int rowIndex)
        {
            if (!hasSubmitted && !IsAdmin && !IsTaskOwner())
            {
                ControlFactory.ShowMessage(StringTable.SubmitFirstMessage(), StringTable.ResultAccessTitle());
                return;
            }

            string username = resultsGrid.Rows[rowIndex].Cells[usernameColumnIndex].Value.ToString();
            GroupTaskResultTable result = null;
            foreach (GroupTaskResultTable r in taskResults)
            {
                if (r.Username.Equals(username))
                {
                    result = r;
                    break;
                }
            }

            if (result == null) return;

            if (!CanShowRuns() && !this.CurrentParticipant.Username.Equals(result.Username))
            {
                ControlFactory.ShowMessage(StringTable.ResultHiddenMessage(), StringTable.ResultAccessTitle());
                return;
            }

            ExperimentReport runResult = new ExperimentReport();
            runResult.FromJson(result.Data);

            string template = ScienceVirtualLab.Properties.Resources.result_template;
            // Score placeholders in the template are matched by pattern and replaced with labels
            // from the string table.
            template = Regex.Replace(template, StringTable.YourScorePattern(),
                xx => { return StringTable.YourScoreLabel(); });
            template = Regex.Replace(template, StringTable.SharedScorePattern(),
                xx => { return StringTable.SharedScoreLabel(); });

            ModalDialog resultOverlay = ControlFactory.CreateDialog();
            resultOverlay.SetWidthMode(ModalSize.LARGE);
            resultOverlay.SetHeightMode(ModalSize.CUSTOM);

            ParticipantDetailTable ppt = ParticipantDetails[username];
            GroupTaskTable gt = groupTasks[selectedTaskIndex];
            resultOverlay.SetTitle(ppt.FullName());
            var browser = ControlFactory.CreateBrowser(true);
            browser.Height = 400;
            // CanShowResults is passed to the template renderer, so the task's show-results flag
            // decides what the rendered page includes.
            browser.DocumentText = runResult.RenderTemplate(template, CanShowResults());
            resultOverlay.SetCustomHeight(browser.Height + 120);
            resultOverlay.AddControl(browser, 1f, false, StringTable.GetString0());
            resultOverlay.AddCancelButton(StringTable.CancelButtonText());
            resultOverlay.ShowDialog();
        }
        
        /// <summary>
        /// Sends the run kept by OnLabFinished again with the same state marker, so the reply is
        /// handled exactly like the first attempt.
        /// </summary>
        private void ResendResult(object o, EventArgs e)
        {
            AlvoToApi.SubmitFeedback(AppConfig.GetCurrentUser(), Group.GroupId, lastTaskCode, lastReport, this, StringTable.SendResultState());
        }
    }
}
