/*
 * Screen listing the signed-in user's study groups beside a panel for the selected group. The list
 * is read from the local database; Sync asks the lab service to refresh it, and its reply, through
 * HandleResponse, reloads the list. Selecting a row loads the group into all three GroupPanelBase
 * panels and opens the one chosen in panelSelector. Create and join send their requests with this
 * screen as the page and their dialog title as the state, so replies with a state show a message
 * and trigger another Sync.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELNOTIA;
using App.Experiments;
using App.Text;
using Acoustics.Charting;
using Controls;
using Experiments;
using NiceViews;

namespace App.Controls
{
    /// <summary>
    /// The signed-in user's study groups: create one, join one by its ID, and the chosen group's details, members and tasks
    /// </summary>
    class ResultsScreen : ScreenBase, IPage
    {
        /// <summary>
        /// Row i of the grid is groups[i], because both come from the same ordered list.
        /// </summary>
        private DataGridView groupsGrid;
        private Panel contentPanel;
        private SegmentedBar panelSelector;
        /// <summary>
        /// Listed in the same order as the selector items, since SelectedIndex indexes this list.
        /// </summary>
        private List<GroupPanelBase> panels;
        /// <summary>
        /// The panel on show; null until a group is first shown.
        /// </summary>
        private GroupPanelBase currentPanel;
        private List<StudyGroupTable> groups = new List<StudyGroupTable>();
        /// <summary>
        /// Kept across reloads by matching GroupId, because a reload creates new row objects.
        /// </summary>
        private StudyGroupTable selectedGroup;

        public ResultsScreen(PanelHost host, TransitionBase transition) : base(host, transition)
        {
        }

        /// <summary>
        /// Side panel first, then content, laid out left to right and refitted on resize.
        /// </summary>
        public override Control BuildControl()
        {
            Panel panel = new Panel
            {
                BackColor = Theme.CanvasColor,
                Top = 0,
                Left = 0,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
            panel.Controls.Add(CreateSidePanel());
            panel.Controls.Add(CreateContentPanel());
            LayoutHelpers.LayoutChildrenHorizontally(panel);
            panel.Resize += LayoutHelpers.StretchChildHeights;
            panel.Resize += LayoutHelpers.FitWidthToRemaining;
            return panel;
        }

        public override void OnActivated()
        {
            base.OnActivated();
            host2.Menu.BlankItem.SetText(StringTable.GroupsTitle());
            host2.Menu.BlankItem.Refresh();
            host2.Menu.ApplyVisibility(new[] { StringTable.GetString263() });
            ReloadGroups();
            Sync();
        }

        /// <summary>
        /// The create and join buttons over the list of groups
        /// </summary>
        private Control CreateSidePanel()
        {
            Panel sidePanel = new Panel
            {
                Width = PanelWidth,
                Left = 0,
                Top = 0,
                Margin = new Padding(0),
                Padding = new Padding(0),
                BackColor = Theme.CanvasAltColor
            };
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                Width = PanelWidth,
                Height = 2 * (36 + 6) + 4,
                Margin = new Padding(0),
                Padding = new Padding(2)
            };
            // Each button is PanelWidth − 10 wide, so two cannot share a row and they stack in the
            // left-to-right flow.
            ActionButton createButton = ControlFactory.CreateButton(StringTable.CreateGroupText(), ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.register, Color.White), PanelWidth - 10, 36);
            ActionButton joinButton = ControlFactory.CreateButton(StringTable.JoinGroupText(), ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.login, Color.White), PanelWidth - 10, 36);
            createButton.Click += OnCreateClick;
            joinButton.Click += OnJoinClick;
            buttonPanel.Controls.Add(createButton);
            buttonPanel.Controls.Add(joinButton);

            groupsGrid = ControlFactory.CreateGrid(PanelWidth, 60, false, true);
            groupsGrid.ReadOnly = true;
            groupsGrid.RowHeadersVisible = false;
            // A cell click selects a group by its row index.
            groupsGrid.CellClick += OnGroupClick;

            sidePanel.Controls.Add(buttonPanel);
            sidePanel.Controls.Add(groupsGrid);
            LayoutHelpers.LayoutChildrenVertically(sidePanel);
            sidePanel.Resize += LayoutHelpers.FitHeightToRemaining;
            return sidePanel;
        }

        /// <summary>
        /// The chosen group's panels, one at a time, under a bar that picks one
        /// </summary>
        private Control CreateContentPanel()
        {
            contentPanel = ControlFactory.CreatePanel(10, 10, null);
            contentPanel.BackColor = Theme.CanvasColor;

            Panel selectorPanel = ControlFactory.CreatePanel(100, HeaderHeight + 8, null);
            panelSelector = ControlFactory.CreateTrackBar(360, 32);
            panelSelector.Items.Add(StringTable.GroupTabText());
            panelSelector.Items.Add(StringTable.MembersTabText());
            panelSelector.Items.Add(StringTable.TasksTabText());
            panelSelector.MouseClick += OnPanelSelected;
            selectorPanel.Controls.Add(panelSelector);
            selectorPanel.Resize += LayoutHelpers.CenterFirstHorizontally;
            selectorPanel.Resize += LayoutHelpers.CenterFirstVertically;

            Panel pageContainer = ControlFactory.CreatePanel(10, 10, null);
            pageContainer.Resize += LayoutHelpers.StretchChildWidths;
            pageContainer.Resize += LayoutHelpers.StretchChildHeights;

            contentPanel.Controls.Add(selectorPanel);
            contentPanel.Controls.Add(pageContainer);
            LayoutHelpers.LayoutChildrenVertically(contentPanel);
            contentPanel.Resize += LayoutHelpers.StretchChildWidths;
            contentPanel.Resize += LayoutHelpers.FitHeightToRemaining;
            // Hidden until a group is selected; ReloadGroups hides it again when the selected
            // group is gone.
            contentPanel.Visible = false;

            // one slide each: two panels may slide in at once (a tab clicked while a fetch reloads the group)
            PanelHost pageHost = new PanelHost(pageContainer);
            // All three panels share one host, and each gets the same change and reload callbacks.
            panels = new List<GroupPanelBase>
            {
                new GroupInfoPanel(pageHost, ScreenBase.CreateSlideTransition(1), OnGroupChanged, ReloadGroups),
                new ParticipantsPanel(pageHost, ScreenBase.CreateSlideTransition(1), OnGroupChanged, ReloadGroups),
                new GroupTaskPanel(pageHost, ScreenBase.CreateSlideTransition(1), OnGroupChanged, ReloadGroups)
            };
            return contentPanel;
        }

        /// <summary>
        /// The user's groups from the local tables (the ones the user has not left); the chosen one shown again
        /// </summary>
        private void ReloadGroups()
        {
            string username = AppConfig.GetCurrentUser().Username;
            using (AppDbContext context = new AppDbContext())
            {
                // Only memberships with Exit equal to 0 count, so groups the user has left are not
                // listed.
                List<string> groupIds = context.ParticipantTable.Where(p => p.Username == username && p.Exit == 0).Select(p => p.GroupId).ToList();
                // Sorted by name, which is also the order of the grid rows.
                groups = context.StudyGroupTable.Where(g => groupIds.Contains(g.GroupId)).OrderBy(g => g.Name).ToList();
            }

            DataTable table = new DataTable();
            table.Columns.Add(StringTable.GetString602(), typeof(string));
            table.Columns.Add(StringTable.GetString1037(), typeof(string));
            foreach (StudyGroupTable group in groups)
                table.Rows.Add(group.Name, group.GroupId);
            // Replacing the data source rebuilds the grid rows from the new list.
            groupsGrid.DataSource = table;

            // The lambda reads the old selection before the assignment. The result is null when
            // nothing was selected or the group is no longer listed.
            selectedGroup = groups.Find(g => selectedGroup != null && g.GroupId == selectedGroup.GroupId);
            if (selectedGroup != null)
                ShowGroup(selectedGroup);
            else
                contentPanel.Visible = false;
        }

        /// <summary>
        /// Loads the group, its members' details and the user's membership into the panels and shows the chosen panel
        /// </summary>
        private void ShowGroup(StudyGroupTable group)
        {
            selectedGroup = group;
            string username = AppConfig.GetCurrentUser().Username;
            Dictionary<string, ParticipantDetailTable> details;
            ParticipantTable participant;
            using (AppDbContext context = new AppDbContext())
            {
                // Every participant detail row is loaded, keyed by username; a duplicate username
                // makes ToDictionary throw.
                details = context.ParticipantDetailTable.ToList().ToDictionary(d => d.Username);
                // First throws when the user has no membership row for this group, so the group
                // must come from the user's list.
                participant = context.ParticipantTable.First(p => p.GroupId == group.GroupId && p.Username == username);
            }
            foreach (GroupPanelBase panel in panels)
                panel.LoadGroup(group, details, participant);

            contentPanel.Visible = true;
            // On the first show the panel follows the selector; after that the panel on show
            // stays, and it is reopened with the new group's data.
            if (currentPanel == null)
                currentPanel = panels[panelSelector.SelectedIndex];
            currentPanel.Open();
        }

        /// <summary>
        /// Brings the user's groups from the lab service into the local tables; the reply reloads the list
        /// </summary>
        private void Sync()
        {
            // Constructing the handler starts the request; the reply arrives through
            // HandleResponse or HandleError.
            new SyncRequestHandler(AppConfig.GetCurrentUser(), this, null, StringTable.GetString0());
        }

        /// <summary>
        /// A panel changed the group on the service: fetch it again
        /// </summary>
        private void OnGroupChanged(bool changed)
        {
            // A callback with false means nothing changed on the service, so no request is sent.
            if (changed)
                Sync();
        }

        #region Events

        private void OnGroupClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks give row −1 and are ignored, as are rows outside the list.
            if (e.RowIndex < 0 || e.RowIndex >= groups.Count) return;
            ShowGroup(groups[e.RowIndex]);
        }

        private void OnPanelSelected(object sender, EventArgs e)
        {
            // Clicking the segment already on show does not reopen it.
            if (currentPanel == panels[panelSelector.SelectedIndex]) return;
            currentPanel = panels[panelSelector.SelectedIndex];
            currentPanel.Open();
        }

        /// <summary>
        /// Creates a group with a name and a mode; its creator is its admin
        /// </summary>
        private void OnCreateClick(object sender, EventArgs e)
        {
            ModalDialog dialog = ControlFactory.CreateDialog();
            dialog.SetWidthMode(ModalSize.SMALL);
            dialog.SetHeightMode(ModalSize.MEDIUM);
            dialog.SetTitle(StringTable.CreateGroupText());
            TextField nameInput = dialog.AddTextField(StringTable.GetString1032(), 1f, StringTable.GetString0(), true, StringTable.GetString0());
            List<string> modes = new List<string> { StringTable.GetString1033(), StringTable.GetString1034() };
            ComboBoxField modeInput = dialog.AddComboField(StringTable.GetString1035(), modes, 1f, StringTable.GetString1033(), true, StringTable.GetString0());
            dialog.InsertButton(StringTable.GetString985(), null, delegate
            {
                // The mode text is lowercased before it is sent, and the dialog closes without
                // waiting for the reply.
                AlvoToApi.JoinGroupWithKey(AppConfig.GetCurrentUser(), nameInput.GetInnerText(), modeInput.GetInnerText().ToLower(), this, StringTable.CreateGroupText());
                dialog.BeginClose();
            }, StringTable.GetString0(), StringTable.GetString0());
            dialog.AddCancelButton(StringTable.GetString470());
            dialog.ShowDialog();
        }

        /// <summary>
        /// Joins a group by its ID
        /// </summary>
        private void OnJoinClick(object sender, EventArgs e)
        {
            ModalDialog dialog = ControlFactory.CreateDialog();
            dialog.SetWidthMode(ModalSize.SMALL);
            dialog.SetHeightMode(ModalSize.MEDIUM);
            dialog.SetTitle(StringTable.JoinGroupText());
            TextField codeInput = dialog.AddTextField(StringTable.GetString1037(), 1f, StringTable.GetString0(), true, StringTable.GetString0());
            dialog.InsertButton(StringTable.GetString985(), null, delegate
            {
                // Surrounding spaces are trimmed from the entered ID before it is sent.
                AlvoToApi.UpdateUserReference(AppConfig.GetCurrentUser(), codeInput.GetInnerText().Trim(), this, StringTable.JoinGroupText());
                dialog.BeginClose();
            }, StringTable.GetString0(), StringTable.GetString0());
            dialog.AddCancelButton(StringTable.GetString470());
            dialog.ShowDialog();
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// The service's reply: a fetch reloads the list; a created or joined group is fetched, and the reply shown
        /// </summary>
        public void HandleResponse(string json, object state)
        {
            // A null state takes the reload path. Any other state is the title given by a create
            // or join call, used below as the message caption.
            if (state == null)
            {
                ReloadGroups();
                return;
            }
            JsonResponse response = new JsonResponse(json);
            // After a successful change the list is fetched again; the message is shown on success
            // and on failure.
            if (response.Success)
                Sync();
            ControlFactory.ShowMessage(response.BuildDisplayText(), state.ToString());
        }

        /// <summary>
        /// The service could not be reached: a fetch keeps the local list, a create or join says so
        /// </summary>
        public void HandleError(string error, object state)
        {
            // A failed fetch is silent and keeps the local list on screen.
            if (state == null) return;
            ControlFactory.ShowMessage(StringTable.GetString964(), state.ToString());
        }

        #endregion
    }
}
