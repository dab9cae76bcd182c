/*
 * Shows a lab group's members in a grid, gives the group admin per-member actions through a
 * context menu, and gives other members a button to leave. LoadGroup fills the participants
 * dictionary from the local database, and RefreshView, run by OnActivated, binds a DataTable built
 * from that dictionary. When binding completes, a button column is added for admins. A click in
 * that column opens a menu chosen by the member's state; each item asks for confirmation and then
 * calls an AlvoToApi method, passing the panel itself. HandleResponse writes the returned
 * participant fields back to the database and reports the outcome.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELNOTIA;
using Acoustics.Charting;
using App.Text;
using Controls;
using Experiments;
using NiceViews;
using Newtonsoft.Json.Linq;
using ScienceVirtualLab.Properties;

namespace App.Experiments
{
    /// <summary>
    /// لیست همه شرکت کنندگان در یک گروه آزمایشگاهی
    /// </summary>
    class ParticipantsPanel : GroupPanelBase, IPage
    {
        DataGridView gridView;
        /// <summary>
        /// Number of data columns bound by the last RefreshView. The admin button column is
        /// appended after them, so this is also that column's index: with the three columns from
        /// getDataTable it is 3, and the button column sits at index 3.
        /// </summary>
        int columnsCount;
        ActionButton removeBtn;
        ContextMenu menu;
        /// <summary>
        /// Participants the current viewer may see, keyed by username. LoadGroup replaces it,
        /// getDataTable turns its values into rows, and showDialog looks a row up by the username
        /// found in grid column 1.
        /// </summary>
        Dictionary<string, ParticipantTable> participants = new Dictionary<string, ParticipantTable>();

        public ParticipantsPanel(PanelHost retFunc, TransitionBase retInts, Action<bool> onGroupDetailCallback, Action onGroupModeChanged) : base(retFunc, retInts, onGroupDetailCallback, onGroupModeChanged) { }

        public override Control BuildControl()
        {
            // Builds the side panel with the leave button at the top and the grid just below it.
            // RefreshView uses the gridView and removeBtn fields created here, so this must run
            // before the first refresh.
            Panel sideBar = ControlFactory.CreatePanel(10, 10, Color.Green);

            // The remove-user icon is recoloured white; ApplyColorTint keeps each pixel's alpha
            // and replaces its colour, so the icon keeps its shape.
            Image exitImg = ImageExtensions.ApplyColorTint(Resources.remove_user, Color.White);

            removeBtn = ControlFactory.CreateButton(StringTable.GetString1592(), exitImg, 150, 36);
            removeBtn.FillColor(Theme.CanvasColor);
            removeBtn.Left = 20;
            removeBtn.Top = 10;
            sideBar.Controls.Add(removeBtn);

            gridView = ControlFactory.CreateGrid(100, 60, false, true);
            gridView.Font = Theme.NormalFont(false);
            // The grid sits 4 pixels under the button and shares its left edge.
            gridView.Top = removeBtn.Bottom + 4;
            gridView.Left = removeBtn.Left;
            sideBar.Controls.Add(gridView);

            // CellClick drives the admin menu and DataBindingComplete adds the button column, so
            // both must be wired before RefreshView binds data for the first time.
            gridView.CellClick += discoverShowPopup;
            gridView.DataBindingComplete += onColumnAdded;
            sideBar.Resize += LayoutHelpers.FitWidthToRemaining;
            sideBar.Resize += LayoutHelpers.FitHeightToRemaining;
            removeBtn.Click += onLeaveGroupClicked;

            // One ContextMenu is reused for every row; showDialog clears its items before adding
            // the ones for the clicked member.
            menu = new ContextMenu();
            return sideBar;
        }

        #region Events

        /// <summary>
        /// رویداد انتخاب خروج از گروه
        /// </summary>
        private void onLeaveGroupClicked(object sender, System.EventArgs e)
        {
            // Leaving is confirmed in a small modal dialog whose label formats the group name into
            // a StringTable template.
            ModalDialog prompt = ControlFactory.CreateDialog();
            prompt.SetWidthMode(ModalSize.SMALL);
            prompt.SetHeightMode(ModalSize.MEDIUM);
            prompt.SetTitle(StringTable.GetString1592());
            prompt.AddLabel(string.Format(StringTable.GetString1593(), Group.Name), false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
            prompt.InsertButton(StringTable.GetString1594(), null, delegate
            {
                // Sends the current user's own username to UpdateGroupEntry. deleteParticipant
                // makes the same call with another member's username, so leaving uses the same
                // request as removing a member, applied to oneself.
                AlvoToApi.UpdateGroupEntry(AppConfig.GetCurrentUser(), AppConfig.GetCurrentUser().Username, Group.GroupId, this, StringTable.GetString1592());
                // The dialog is closed once the request call has returned.
                prompt.BeginClose();
            }, StringTable.GetString0(), StringTable.GetString0());
            prompt.AddCancelButton(StringTable.GetString470());
            prompt.ShowDialog();
        }

        /// <summary>
        /// وقتی عملیات بایند کردن داده‌ها به پایان رسید، ستون دکمه‌ها را اضافه کن
        /// </summary>
        private void onColumnAdded(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Runs after every binding. Only admins get the button column, and only while the grid
            // holds exactly the data columns. Once the column is added, ColumnCount is
            // columnsCount + 1 (4 for 3 data columns), so a repeated binding event cannot add a
            // second button column.
            if (!IsAdmin || columnsCount != gridView.ColumnCount) return;
            DataGridViewButtonColumn buttonDataColumn = new DataGridViewButtonColumn
            {
                Name = StringTable.GetString1558(),
                HeaderText = StringTable.GetString45(),
                Text = StringTable.GetString1558(),
                UseColumnTextForButtonValue = true
            };
            // The new column lands at index columnsCount, the index discoverShowPopup checks for.
            // Each button shows the column's Text because UseColumnTextForButtonValue is set.
            gridView.Columns.Add(buttonDataColumn);
        }

        /// <summary>
        /// تشخیص کلیک کاربر روی سلول‌های جدول و نمایش منوی پاپ‌آپ در صورت کلیک روی ستون دکمه
        /// </summary>
        private void discoverShowPopup(object sender, DataGridViewCellEventArgs e)
        {
            // Only clicks in the button column (index columnsCount) open the menu. The header row
            // reports RowIndex -1 and is ignored.
            if (e.ColumnIndex != columnsCount || e.RowIndex < 0) return;
            showDialog(e.RowIndex);
        }

        #endregion

        #region ContextMenu

        /// <summary>
        /// نمایش گزینه‌های منو برای شرکت کننده انتخاب شده
        /// </summary>
        private void showDialog(int rowIndex)
        {
            // Non-admins get no actions even if this is reached.
            if (!IsAdmin) return;
            // Column 1 holds the username, which getDataTable writes there. If that username is no
            // longer in participants, the click does nothing.
            string participantUsername = gridView.Rows[rowIndex].Cells[1].Value.ToString();
            if (!participants.ContainsKey(participantUsername)) return;
            ParticipantTable participantData = participants[participantUsername];

            // The group admin's own row shows a message instead of a menu.
            if (participantData.Username.Equals(Group.Admin))
            {
                ControlFactory.ShowMessage(StringTable.GetString1601(), StringTable.GetString1602());
                return;
            }

            // The menu is shared, so the items built for the previously clicked row are removed
            // first.
            menu.MenuItems.Clear();

            // States are checked in a fixed order, and the first match decides the menu: blocked,
            // then not approved, then exited, then the normal member menu. A member who is both
            // blocked and unapproved therefore gets only the unblocking item.
            if (participantData.IsBlocked())
            {
                // For a blocked member the item passes 0 to sendConfirmation and on to
                // SetGroupScore; the blocking items for other members pass 1.
                MenuItem unblockItem = new MenuItem(StringTable.GetString1603(), delegate { sendConfirmation(participantData, 0, StringTable.GetString1731(), StringTable.GetString1732()); });
                menu.MenuItems.Add(unblockItem);
                showMenu();
                return;
            }

            // A member not yet approved can only be approved or blocked.
            if (!participantData.IsApproved())
            {
                MenuItem approveItem = new MenuItem(StringTable.GetString1604(), delegate { sendApprovalConfirmation(participantData); });
                menu.MenuItems.Add(approveItem);
                MenuItem blockItem = new MenuItem(StringTable.GetString1605(), delegate { sendConfirmation(participantData, 1, StringTable.GetString1733(), StringTable.GetString1734()); });
                menu.MenuItems.Add(blockItem);
                showMenu();
                return;
            }

            // A member who has left gets a message instead of a menu.
            if (participantData.Exited())
            {
                ControlFactory.ShowMessage(StringTable.GetString1606(), StringTable.GetString1602());
                return;
            }

            // کسانی که به صفحه آزمایشگاه دسترسی دائمی دارند
            if (participantData.CanShareTask())
            {
                // When CanShareTask is true the item passes access level 0 to SetGroupLimit;
                // otherwise the item passes 1.
                MenuItem toDisableAccessItem = new MenuItem(StringTable.GetString1607(), delegate { sendAccessConfirmation(participantData, 0, StringTable.GetString1735(), StringTable.GetString1607()); });
                menu.MenuItems.Add(toDisableAccessItem);
            }
            else
            {
                MenuItem toEnableAccessItem = new MenuItem(StringTable.GetString1608(), delegate { sendAccessConfirmation(participantData, 1, StringTable.GetString1736(), StringTable.GetString1608()); });
                menu.MenuItems.Add(toEnableAccessItem);
            }

            // حذف کاربر از گروه
            MenuItem removeItem = new MenuItem(StringTable.GetString1609(), delegate { deleteParticipant(participantData); });
            menu.MenuItems.Add(removeItem);

            // مسدود کردن کاربر
            MenuItem blockParticipantItem = new MenuItem(StringTable.GetString1605(), delegate { sendConfirmation(participantData, 1, StringTable.GetString1733(), StringTable.GetString1734()); });
            menu.MenuItems.Add(blockParticipantItem);
            // A normal member's menu has three items: the access toggle, removal and blocking.
            showMenu();
        }

        /// <summary>
        /// نمایش پنجره منو
        /// </summary>
        private void showMenu()
        {
            // Cursor.Position is in screen coordinates. ContextMenu.Show positions relative to the
            // given control, so the point is converted to grid client coordinates to open the menu
            // at the pointer.
            Point pos = gridView.PointToClient(Cursor.Position);
            menu.Show(gridView, pos, LeftRightAlignment.Left);
        }

        #endregion

        #region Sending Data

        /// <summary>
        /// ارسال تایید دسترسی کاربر
        /// </summary>
        private void sendApprovalConfirmation(ParticipantTable participantData)
        {
            // The approval dialog formats the member's username into the question template.
            ModalDialog prompt = ControlFactory.CreateDialog();
            prompt.SetTitle(StringTable.GetString1611());
            prompt.SetWidthMode(ModalSize.SMALL);
            prompt.SetHeightMode(ModalSize.MEDIUM);
            prompt.AddLabel(string.Format(StringTable.GetString1612(), participantData.Username), false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
            prompt.InsertButton(StringTable.GetString467(), null, delegate
            {
                // Approves this member in the current group, passing the panel and the dialog
                // title along.
                AlvoToApi.ApproveContributor(AppConfig.GetCurrentUser(), Group.GroupId, participantData.Username, this, StringTable.GetString1611());
                prompt.BeginClose();
            }, StringTable.GetString0(), StringTable.GetString0());
            prompt.AddCancelButton(StringTable.GetString470());
            prompt.ShowDialog();
        }

        /// <summary> 
        /// ارسال تایید مسدودسازی یا رفع مسدودیت کاربر
        /// </summary>
        private void sendConfirmation(ParticipantTable participantData, int confirmation, string question, string title)
        {
            // Shared by blocking and unblocking. confirmation is forwarded unchanged to
            // SetGroupScore, question is a format template that receives the username, and title
            // is used both as the dialog title and as the last API argument.
            ModalDialog prompt = ControlFactory.CreateDialog();
            prompt.SetTitle(title);
            prompt.SetWidthMode(ModalSize.SMALL);
            prompt.SetHeightMode(ModalSize.MEDIUM);
            prompt.AddLabel(string.Format(question, participantData.Username), false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
            prompt.InsertButton(StringTable.GetString467(), null, delegate
            {
                AlvoToApi.SetGroupScore(AppConfig.GetCurrentUser(), Group.GroupId, participantData.Username, confirmation, this, title);
                prompt.BeginClose();
            }, StringTable.GetString0(), StringTable.GetString0());
            prompt.AddCancelButton(StringTable.GetString470());
            prompt.ShowDialog();
        }

        /// <summary>
        /// ارسال تایید حذف کاربر از گروه آزمایشگاهی
        /// </summary>
        private void deleteParticipant(ParticipantTable participant)
        {
            ModalDialog promt = ControlFactory.CreateDialog();
            promt.SetTitle(StringTable.GetString1613());
            promt.SetWidthMode(ModalSize.SMALL);
            promt.SetHeightMode(ModalSize.MEDIUM);
            promt.AddLabel(string.Format(StringTable.GetString1614(), participant.Username), false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
            promt.InsertButton(StringTable.GetString467(), null, delegate
            {
                // Same UpdateGroupEntry call as leaving the group, but with the selected member's
                // username instead of the current user's.
                AlvoToApi.UpdateGroupEntry(AppConfig.GetCurrentUser(), participant.Username, Group.GroupId, this, StringTable.GetString1613());
                promt.BeginClose();
            }, StringTable.GetString0(), StringTable.GetString0());
            promt.AddCancelButton(StringTable.GetString470());
            promt.ShowDialog();
        }

        /// <summary>
        /// ارسال تایید تغییر دسترسی دائمی کاربر
        /// </summary>
        private void sendAccessConfirmation(ParticipantTable participantData, int accessLevel, string question, string title)
        {
            // accessLevel is forwarded unchanged to SetGroupLimit, with the value chosen in
            // showDialog from CanShareTask; question and title work as in sendConfirmation.
            ModalDialog prompt = ControlFactory.CreateDialog();
            prompt.SetTitle(title);
            prompt.SetWidthMode(ModalSize.SMALL);
            prompt.SetHeightMode(ModalSize.MEDIUM);
            prompt.AddLabel(string.Format(question, participantData.Username), false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
            prompt.InsertButton(StringTable.GetString467(), null, delegate
            {
                AlvoToApi.SetGroupLimit(AppConfig.GetCurrentUser(), Group.GroupId, participantData.Username, accessLevel, this, title);
                prompt.BeginClose();
            }, StringTable.GetString0(), StringTable.GetString0());
            prompt.AddCancelButton(StringTable.GetString470());
            prompt.ShowDialog();
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// دریافت پاسخ سرور و بروزرسانی اطلاعات شرکت کننده
        /// </summary>
        public void HandleResponse(string key, object value)
        {
            // JsonResponse is built from key and tells Failed or Success; the text of value is
            // shown in every message box raised here.
            JsonResponse pkg = new JsonResponse(key);
            string description = value.ToString();

            // A failed reply shows an error under a fixed StringTable title and stops, so nothing
            // is written to the database.
            if (pkg.Failed)
            {
                ControlFactory.ShowMessage(StringTable.GetString408(), description);
                return;
            }

            // Only a successful reply containing the participant object updates local data; any
            // other non-failed reply goes straight to the final message.
            if (pkg.Success && pkg.HasKey(StringTable.GetString1610()))
            {
                Dictionary<string, object> item = ((JObject)pkg.GetValue(StringTable.GetString1610())).ToObject<Dictionary<string, object>>();
                // An empty object has nothing to copy.
                if (item.Count > 0)
                {
                    ParticipantTable newParticipant = new ParticipantTable();
                    // Each field is read by key, so a reply missing any of these keys throws.
                    // Numeric values go through Convert, so JSON integers become int, or long for
                    // the entry timestamp.
                    newParticipant.Username = item[StringTable.GetString235()].ToString();
                    newParticipant.Approved = Convert.ToInt32(item[StringTable.GetString238()]);
                    newParticipant.Blocked = Convert.ToInt32(item[StringTable.GetString239()]);
                    newParticipant.CanShare = Convert.ToInt32(item[StringTable.GetString236()]);
                    newParticipant.EntryTimeStamp = Convert.ToInt64(item[StringTable.GetString233()]);
                    newParticipant.Exit = Convert.ToInt32(item[StringTable.GetString237()]);
                    newParticipant.GroupId = item[StringTable.GetString230()].ToString();

                    // A fresh context finds the stored row by both username and group id; only the
                    // first match is updated.
                    AppDbContext context = new AppDbContext();
                    List<ParticipantTable> participantsList = context.ParticipantTable.Where(x => x.Username.Equals(newParticipant.Username) && x.GroupId.Equals(newParticipant.GroupId)).ToList();
                    if (participantsList.Count > 0)
                    {
                        // Update copies the new values onto the tracked entity and SaveChanges
                        // writes them. OnClosed from the base class is called only when a row was
                        // actually saved.
                        participantsList[0].Update(newParticipant);
                        context.SaveChanges();
                        OnClosed();
                    }
                }
            }

            // Reached after any non-failed reply, whether or not a row was updated;
            // pkg.BuildDisplayText supplies the title.
            ControlFactory.ShowMessage(pkg.BuildDisplayText(), description);
        }

        /// <summary>
        /// نمایش خطای ارتباط با سرور
        /// </summary>
        public void HandleError(string key, object value)
        {
            // Shows the error value under a fixed StringTable title; no panel state changes.
            string answer = value.ToString();
            ControlFactory.ShowMessage(StringTable.GetString964(), answer);
        }

        #endregion

        #region Groups List

        /// <summary>
        /// جدول شرکت کنندگان گروه آزمایشگاهی
        /// </summary>
        private DataTable getDataTable()
        {
            // Three string columns in order: display name, username, status. RefreshView counts
            // them into columnsCount, and showDialog relies on the username being in column 1.
            DataTable groupsDataTable = new DataTable();
            groupsDataTable.Columns.Add(StringTable.GetString602(), typeof(string));
            groupsDataTable.Columns.Add(StringTable.GetString1562(), typeof(string));
            groupsDataTable.Columns.Add(StringTable.GetString1595(), typeof(string));

            foreach (ParticipantTable item in participants.Values)
            {
                // ParticipantDetails must hold an entry for every username in participants.
                ParticipantDetailTable participantDetailsData = ParticipantDetails[item.Username];
                DataRow row = groupsDataTable.NewRow();
                // The display name is the first name, a StringTable separator, then the last name.
                row[0] = participantDetailsData.FirstName + StringTable.GetString45() + participantDetailsData.LastName;
                row[1] = item.Username;
                // Status starts from a default text, and the first matching rule wins: admin,
                // blocked, not yet approved, may share. A blocked member who can also share is
                // therefore shown as blocked.
                string statusLabel = StringTable.GetString1596();
                if (item.Username.Equals(Group.Admin))
                    statusLabel = StringTable.GetString1597();
                else if (item.IsBlocked())
                    statusLabel = StringTable.GetString1598();
                else if (!item.IsApproved())
                    statusLabel = StringTable.GetString1599();
                else if (item.CanShareTask())
                    statusLabel = StringTable.GetString1600();
                row[2] = statusLabel;
                groupsDataTable.Rows.Add(row);
            }
            return groupsDataTable;
        }

        #endregion

        /// <summary>
        /// بروزرسانی تمامی اطلاعات
        /// </summary>
        public override void OnActivated()
        {
            base.OnActivated();
            RefreshView();
        }

        /// <summary>
        /// متد بروزرسانی جدول محتویات
        /// </summary>
        public override void RefreshView()
        {
            // The table is built before the grid is cleared.
            DataTable dataTable = getDataTable();
            gridView.CurrentCell = null;
            // Clearing the columns also removes the previous button column. columnsCount is set
            // before DataSource is assigned because that assignment can raise DataBindingComplete,
            // and onColumnAdded must compare against the new count.
            gridView.Columns.Clear();
            columnsCount = dataTable.Columns.Count;
            gridView.DataSource = dataTable;
            // The leave button is shown to non-admin members only; admins act through the button
            // column instead.
            removeBtn.Visible = !IsAdmin;
        }

        /// <summary>
        /// بارگذاری شرکت کنندگان گروه از پایگاه داده
        /// </summary>
        public override void LoadGroup(StudyGroupTable group, Dictionary<string, ParticipantDetailTable> participantsDetails, ParticipantTable participant)
        {
            // base.LoadGroup runs first; the query below then reads IsAdmin and the given
            // participant.
            base.LoadGroup(group, participantsDetails, participant);
            // A new dictionary replaces the old one, so members of a previously loaded group do
            // not carry over.
            participants = new Dictionary<string, ParticipantTable>();
            AppDbContext context = new AppDbContext();
            // Keeps rows of this group that have not exited. Blocked members are included only for
            // admins. Unapproved members are included only for admins, or when the row is the
            // viewer's own, matched against participant.Username.
            List<ParticipantTable> list = context.ParticipantTable.Where(x => x.GroupId.Equals(group.GroupId) && x.Exit == 0 && (x.Blocked == 0 || IsAdmin) && (x.Approved == 1 || x.Username.Equals(participant.Username) || IsAdmin)).ToList();
            foreach (ParticipantTable item in list)
            {
                // Indexer assignment keeps the last row if the query returns the same username
                // twice.
                participants[item.Username] = item;
            }
        }
    }
}
