/*
 * Shows a study group's details as read-only text fields under an edit button, and lets an admin
 * rename the group or change its mode in a modal dialog. BuildControl creates the fields once and
 * keeps them in instance fields. RefreshView fills them from Group, so BuildControl must run
 * before RefreshView and LoadGroup before both. The dialog's confirm button sends the new name and
 * lowercased mode to AlvoToApi with this panel as the callback target. HandleResponse or
 * HandleError then reports the outcome in a message box, and a successful reply also calls
 * OnBusyChanged(true).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELNOTIA;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;
using Experiments;
using NiceViews;
using ScienceVirtualLab.Properties;

namespace App.Experiments
{
    /// <summary>
    /// جزئیات اصلی گروه آزمایشگاهی
    /// </summary>
    class GroupInfoPanel : GroupPanelBase, IPage
    {
        /// <summary>
        /// Width passed to CreateTextBox for every read-only field built by getTextBox.
        /// </summary>
        const int labelWidth = 350;
        /// <summary>
        /// Shared left offset for the edit button and the details flow panel, so both start at the
        /// same x position.
        /// </summary>
        const int leftMargin = 20;

        /// <summary>
        /// These five fields are created in getDetailsFlowPanel during BuildControl and are null
        /// until then; RefreshView writes their text.
        /// </summary>
        TextField groupNameTextInput;
        TextField groupKeyTextInput;
        TextField groupModeTextInput;
        TextField groupAdminTextInput;
        TextField sharingEndTimeTextInput;

        /// <summary>
        /// Kept as a field so RefreshView can hide it for users who are not group admins.
        /// </summary>
        ActionButton editBtn;

        public GroupInfoPanel(PanelHost retFunc, TransitionBase retInts, Action<bool> onGroupDetailCallback, Action onGroupModeChanged) : base(retFunc, retInts, onGroupDetailCallback, onGroupModeChanged) { }

        public override Control BuildControl()
        {
            Panel sideBar = ControlFactory.CreatePanel(10, 10, null);

            Image editImg = ImageExtensions.ApplyColorTint(Resources.edit, Color.White);

            editBtn = ControlFactory.CreateButton(StringTable.GetString947(), editImg, 90, 36);
            editBtn.FillColor(Theme.CanvasColor);
            editBtn.Top = 10;
            editBtn.Left = leftMargin;
            editBtn.Click += editBtn_Click;
            sideBar.Controls.Add(editBtn);
            Control flowPanel = getDetailsFlowPanel();
            // Places the details directly below the button, so the button's Top must already be
            // set when this line runs.
            flowPanel.Top = editBtn.Bottom;
            sideBar.Controls.Add(flowPanel);
            // AutoScroll lets the side bar scroll when the stacked fields are taller than the
            // visible area.
            sideBar.AutoScroll = true;
            sideBar.Resize += LayoutHelpers.FitMaximumWidthToRemaining;
            sideBar.Resize += LayoutHelpers.FitMinimumWidthToRemaining;

            return sideBar;
        }

        /// <summary>
        /// رویداد ویرایش گروه
        /// </summary>
        private void editBtn_Click(object sender, System.EventArgs e)
        {
            // Builds a dialog prefilled with the group's current name and its mode in title case,
            // so the mode matches one of the two combo options.
            ModalDialog editForm = ControlFactory.CreateDialog();
            editForm.SetWidthMode(ModalSize.SMALL);
            editForm.SetHeightMode(ModalSize.MEDIUM);
            editForm.SetTitle(StringTable.GetString1615());
            TextField editInput = editForm.AddTextField(StringTable.GetString1032(), 1f, Group.Name, true, StringTable.GetString0());
            List<string> groupsMods = new List<string> { StringTable.GetString1033(), StringTable.GetString1034() };
            ComboBoxField groupsModeCmb = editForm.AddComboField(StringTable.GetString1035(), groupsMods, 1f, TextUtils.ToTitleCase(Group.Mode), true, StringTable.GetString0());
            // Swaps the helper text under the combo: one text when the first mode option is
            // selected, another for any other value.
            groupsModeCmb.InnerComboBox().SelectedIndexChanged += delegate
            {
                string itemStr = groupsModeCmb.GetInnerText();
                groupsModeCmb.HelperText(itemStr.Equals(StringTable.GetString1033()) ? StringTable.GetString1591() : StringTable.GetString1590());
            };
            // forcing it to refresh
            groupsModeCmb.InnerComboBox().SelectedIndex = 1 - groupsModeCmb.InnerComboBox().SelectedIndex;
            // Flipping the index with 1 - index twice returns to the original selection but raises
            // SelectedIndexChanged each time, so the helper text matches the initial mode. This
            // works only while the selection is 0 or 1.
            groupsModeCmb.InnerComboBox().SelectedIndex = 1 - groupsModeCmb.InnerComboBox().SelectedIndex;
            editForm.AddCancelButton(StringTable.GetString470());

            editForm.InsertButton(StringTable.GetString985(), null, delegate
            {
                // Reads the edited values only when the confirm button is pressed, not as the user
                // types.
                string newGroupName = editInput.GetInnerText();
                // The mode is sent lowercased, the reverse of the ToTitleCase used to prefill the
                // combo.
                string newGroupMode = groupsModeCmb.GetInnerText().ToLower();
                // Passing this makes this panel receive the reply through HandleResponse or
                // HandleError; Group is not changed locally here.
                AlvoToApi.SubmitGroupEntry(AppConfig.GetCurrentUser(), Group.GroupId, newGroupName, newGroupMode, this, null);
                // Closes the dialog right after sending, without waiting for the server's reply.
                editForm.BeginClose();
            }, StringTable.GetString0(), StringTable.GetString0());
            editForm.ShowDialog();
        }

        public override void RefreshView()
        {
            // The first field shows Group.GroupId and the second shows Group.Name, in the order
            // they were added in getDetailsFlowPanel.
            groupNameTextInput.InnerTextBox().Text = Group.GroupId;
            groupKeyTextInput.InnerTextBox().Text = Group.Name;
            groupModeTextInput.InnerTextBox().Text = TextUtils.ToTitleCase(Group.Mode);
            groupAdminTextInput.InnerTextBox().Text = Group.Admin;
            // EntryTimeStamp is in Unix seconds; it is turned into a Windows file time so
            // DateTime.FromFileTime can produce a local DateTime.
            DateTime formattedTime = DateTime.FromFileTime(TextUtils.UnixSecondsToFileTime(Group.EntryTimeStamp, true));
            sharingEndTimeTextInput.InnerTextBox().Text = formattedTime.ToLongDateString();
            // Only group admins see the edit button; IsAdmin is set by LoadGroup in the base
            // class.
            editBtn.Visible = IsAdmin;
        }

        /// <summary>
        /// پنل اطلاعات جزییات گروه های آزمایشگاهی
        /// </summary>
        private Control getDetailsFlowPanel()
        {
            // AutoSize with GrowAndShrink makes the panel fit its five children, which wrap left
            // to right.
            FlowLayoutPanel flowPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Left = leftMargin,
                Padding = new Padding(0)
            };

            // The fields are created and then added in the same order, which is the order they
            // appear on screen.
            groupNameTextInput = getTextBox(StringTable.GetString1037());
            groupKeyTextInput = getTextBox(StringTable.GetString602());
            groupModeTextInput = getTextBox(StringTable.GetString1035());
            groupAdminTextInput = getTextBox(StringTable.GetString1616());
            sharingEndTimeTextInput = getTextBox(StringTable.GetString1617());

            flowPanel.Controls.Add(groupNameTextInput);
            flowPanel.Controls.Add(groupKeyTextInput);
            flowPanel.Controls.Add(groupModeTextInput);
            flowPanel.Controls.Add(groupAdminTextInput);
            flowPanel.Controls.Add(sharingEndTimeTextInput);

            return flowPanel;
        }

        /// <summary>
        /// جعبه متن فقط خواندنی
        /// </summary>
        private TextField getTextBox(string header)
        {
            TextField textInput = ControlFactory.CreateTextBox(header, labelWidth, 80, 4);
            // Read-only fields with the canvas background and the label hidden, so each one reads
            // as plain display text.
            textInput.InnerTextBox().ReadOnly = true;
            textInput.InnerTextBox().BackColor = Theme.CanvasColor;
            textInput.InnerTextBox().ForeColor = Theme.GlareColor;
            textInput.InnerTextBox().TextAlign = HorizontalAlignment.Left;
            textInput.ShowLabel(false);
            return textInput;
        }

        /// <summary>
        /// پاسخ ویرایش گروه آزمایشگاهی
        /// </summary>
        public void HandleResponse(string key, object value)
        {
            // The reply has three outcomes. A failed parse shows a generic message. An
            // unsuccessful reply shows the server's own text. A successful reply signals the busy
            // callback before showing the server's text. The value argument is not used.
            JsonResponse pkg = new JsonResponse(key);
            if (pkg.Failed)
            {
                ControlFactory.ShowMessage(StringTable.GetString408(), StringTable.GetString1615());
                return;
            }

            if (!pkg.Success)
            {
                ControlFactory.ShowMessage(pkg.BuildDisplayText(), StringTable.GetString1615());
                return;
            }

            // OnBusyChanged is the onGroupDetailCallback passed to the constructor.
            OnBusyChanged(true);
            ControlFactory.ShowMessage(pkg.BuildDisplayText(), StringTable.GetString1615());
        }

        /// <summary>
        /// نمایش خطای ارتباط با سرور
        /// </summary>
        public void HandleError(string key, object value)
        {
            // Every transport error shows the same message, whatever key or value arrives.
            ControlFactory.ShowMessage(StringTable.GetString964(), StringTable.GetString1615());
        }
    }
}
