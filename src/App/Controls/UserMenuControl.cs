/*
 * Builds a three-item context menu wired to ShowProfile, EditProfile and the supplied close
 * handler, and runs the profile-edit and server-verification flow behind it. EditProfile opens a
 * modal dialog whose ProfileEditState validates the fields, writes them to the cached user, fires
 * the user-changed callback and calls RunVerification. RunVerification sends a register or update
 * request to AlvoToApi along with a state string. The reply comes back through HandleResponse or
 * HandleError, which branch on that string. A register reply asks for a code, the code goes out
 * with a third state string, and the reply to that completes verification.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Acoustics.Charting;
using App.Text;
using Controls;

namespace App.Controls
{
    class UserMenuControl : IPage
    {
        private const string VerifyStep1 = "verify_1";
        private const string VerifyStep2 = "verify_2";
        private const string EditAction = "edit";

        /// <summary>
        /// Called with this control as sender and null event args each time NotifyVerified runs,
        /// including once from the constructor, so it must not be null.
        /// </summary>
        private EventHandler userChangedHandler;
        private EventHandler closeHandler;

        private ContextMenu menu;
        public ContextMenu Menu
        {
            get { return this.menu; }
            set { this.menu = value; }
        }

        /// <summary>
        /// RunVerification sets this before it sends a request, and HandleResponse and HandleError
        /// read it to title their dialogs, so the title always matches the last request sent.
        /// </summary>
        private string dialogTitle = StringTable.GetString0();

        public UserMenuControl(EventHandler userChanged, EventHandler close)
        {
            this.userChangedHandler = userChanged;
            this.closeHandler = close;

            // Items appear in the menu in the order they are added below.
            this.Menu = new ContextMenu();
            MenuItem profileItem = new MenuItem(StringTable.GetString946(), new EventHandler(this.ShowProfile));
            MenuItem editItem = new MenuItem(StringTable.GetString947(), new EventHandler(this.EditProfile));
            MenuItem closeItem = new MenuItem(StringTable.GetString948(), close);
            this.Menu.MenuItems.Add(profileItem);
            this.Menu.MenuItems.Add(editItem);
            this.Menu.MenuItems.Add(closeItem);

            // NotifyVerified runs at the end so the owner is told about the current user as soon
            // as the menu exists.
            AppConfig.GetCurrentUser();
            this.NotifyVerified();
        }

        /// <summary>
        /// The state object keeps the dialog and its fields so the Save button handler can reach
        /// them after this method returns. The user is looked up in UserCache by id rather than
        /// taken from AppConfig's current user.
        /// </summary>
        private void EditProfile(object sender, EventArgs e)
        {
            ProfileEditState state = new ProfileEditState();
            state.Owner = this;
            int userId = AppConfig.GetUserId();
            state.User = UserCache.GetInstance().GetById(userId);
            state.Dialog = ControlFactory.CreateDialog();
            state.Dialog.SetWidthMode(NiceViews.ModalSize.MEDIUM);
            state.Dialog.SetHeightMode(NiceViews.ModalSize.MEDIUM);
            state.Dialog.SetTitle(StringTable.GetString949());

            // Tag links each inner box back to its field wrapper, and the TextChanged validators
            // mark errors as the user types; SaveProfile checks those errors before anything else.
            state.FirstNameBox = state.Dialog.AddTextField(StringTable.GetString478(), 0.5f, StringTable.GetString0(), false, StringTable.GetString0());
            state.FirstNameBox.IdleColor(Theme.TextColor);
            state.FirstNameBox.InnerTextBox().Text = state.User.FirstName;
            state.FirstNameBox.InnerTextBox().Tag = state.FirstNameBox;
            state.FirstNameBox.InnerTextBox().TextChanged += new EventHandler(LoginForm.ValidateNameInput);

            state.LastNameBox = state.Dialog.AddTextField(StringTable.GetString479(), 0.5f, StringTable.GetString0(), false, StringTable.GetString0());
            state.LastNameBox.IdleColor(Theme.TextColor);
            state.LastNameBox.InnerTextBox().Text = state.User.LastName;
            state.LastNameBox.InnerTextBox().Tag = state.LastNameBox;
            state.LastNameBox.InnerTextBox().TextChanged += new EventHandler(LoginForm.ValidateNameInput);

            state.CountryBox = state.Dialog.AddComboField(StringTable.GetString480(), AppConfig.GetCountryNames().ToList(), 0.5f, StringTable.GetString0(), false, StringTable.GetString0());
            state.CountryBox.IdleColor(Theme.TextColor);
            state.CountryBox.InnerComboBox().Text = state.User.Country;
            state.CountryBox.InnerComboBox().Tag = state.CountryBox;

            state.EmailBox = state.Dialog.AddTextField(StringTable.GetString466(), 0.5f, StringTable.GetString0(), false, StringTable.GetString0());
            state.EmailBox.IdleColor(Theme.TextColor);
            state.EmailBox.InnerTextBox().Text = state.User.Email;
            state.EmailBox.InnerTextBox().Tag = state.EmailBox;
            state.EmailBox.InnerTextBox().TextChanged += new EventHandler(LoginForm.ValidateEmailInput);
            // The email can be edited only while the user is not yet verified.
            state.EmailBox.InnerTextBox().Enabled = !state.User.IsVerified();

            state.Dialog.InsertButton(StringTable.GetString947(), null, new EventHandler(state.SaveProfile), StringTable.GetString0(), StringTable.GetString0());
            state.Dialog.AddButton(StringTable.GetString470(), null, new EventHandler(state.CloseDialog), StringTable.GetString0(), StringTable.GetString0());
            state.Dialog.ShowDialog();
        }

        /// <summary>
        /// Builds a read-only summary of AppConfig's current user. Each line except the last, the
        /// country, ends with the separator.
        /// </summary>
        private void ShowProfile(object sender, EventArgs e)
        {
            TELNOTIA.User user = AppConfig.GetCurrentUser();
            ModalDialog dialog = ControlFactory.CreateDialog();
            dialog.SetTitle(StringTable.GetString946());
            dialog.SetWidthMode(NiceViews.ModalSize.SMALL);
            dialog.SetHeightMode(NiceViews.ModalSize.MEDIUM);
            string text = StringTable.GetString950() + user.FirstName + StringTable.GetString409();
            text += StringTable.GetString951() + user.LastName + StringTable.GetString409();
            text += StringTable.GetString952() + user.Email + StringTable.GetString409();
            text += StringTable.GetString953() + user.Country;
            dialog.AddLabel(text, true, ContentAlignment.TopLeft, 0.0f, 1.0f, true, StringTable.GetString0());
            dialog.AddCancelButton(StringTable.GetString456());
            dialog.ShowDialog();
        }

        /// <summary>
        /// Fires the callback whatever the user's state. It runs from the constructor, after a save
        /// and after each successful verification reply.
        /// </summary>
        public void NotifyVerified()
        {
            AppConfig.GetCurrentUser();
            this.userChangedHandler(this, null);
        }

        /// <summary>
        /// An unverified user triggers a register request, a verified user with pending edits
        /// triggers an update, and a verified user without edits sends nothing. The last argument
        /// comes back as the state in HandleResponse.
        /// </summary>
        public void RunVerification()
        {
            TELNOTIA.User user = AppConfig.GetCurrentUser();
            if (!user.IsVerified())
            {
                this.dialogTitle = StringTable.GetString954();
                AlvoToApi.RegisterUserProfile(AppConfig.GetCurrentUser(), this, StringTable.GetString955());
                return;
            }

            if (user.IsEdited())
            {
                this.dialogTitle = StringTable.GetString956();
                AlvoToApi.UpdateUserProfile(AppConfig.GetCurrentUser(), this, StringTable.GetString957());
            }
        }

        /// <summary>
        /// A reply that failed or was unsuccessful shows the server text and stops. Otherwise the
        /// state string picks the branch. The register state opens a code-entry dialog, and the
        /// code state reads the username and hash from the data object and marks the user verified.
        /// Any other state, which here means the update reply, marks the user verified and starts a
        /// sync.
        /// </summary>
        public void HandleResponse(string json, object state)
        {
            VerifyCodeState codeState = new VerifyCodeState();
            codeState.Owner = this;
            // state must be non-null because ToString is called on it before anything else.
            string text = state.ToString();
            JsonResponse response = new JsonResponse(json);
            codeState.Dialog = ControlFactory.CreateDialog();
            codeState.Dialog.SetTitle(this.dialogTitle);
            codeState.Dialog.SetWidthMode(NiceViews.ModalSize.SMALL);
            codeState.Dialog.SetHeightMode(NiceViews.ModalSize.MEDIUM);
            // A reply that failed to parse also has Success false, so this branch shows its stored
            // error message.
            if (!response.Success)
            {
                codeState.Dialog.AddLabel(response.BuildDisplayText(), false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
                codeState.Dialog.AddCancelButton(StringTable.GetString456());
                codeState.Dialog.ShowDialog();
                return;
            }
            if (text.Equals(StringTable.GetString955()))
            {
                codeState.Dialog.AddLabel(StringTable.GetString958(), true, ContentAlignment.TopLeft, 0f, 1f, true, StringTable.GetString0());
                codeState.CodeBox = codeState.Dialog.AddTextField(StringTable.GetString959(), 1f, StringTable.GetString0(), false, StringTable.GetString0());
                codeState.Dialog.InsertButton(StringTable.GetString467(), null, new EventHandler(codeState.SubmitCode), StringTable.GetString0(), StringTable.GetString0());
                codeState.Dialog.AddCancelButton(StringTable.GetString470());
                codeState.Dialog.ShowDialog();
                return;
            }
            if (text.Equals(StringTable.GetString960()))
            {
                // GetDictionary throws if the data entry is absent or not a JSON object; that
                // happens before the user's flags change.
                Dictionary<string, string> data = response.GetDictionary(StringTable.GetString244());
                TELNOTIA.User verifiedUser = AppConfig.GetCurrentUser();
                verifiedUser.Verified = 1;
                verifiedUser.Edited = 0;
                verifiedUser.Username = data[StringTable.GetString235()];
                verifiedUser.Hash = data[StringTable.GetString961()];
                UserCache.GetInstance().RemoveUser(verifiedUser);
                codeState.Dialog.AddLabel(StringTable.GetString962(), false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
                codeState.Dialog.AddCancelButton(StringTable.GetString456());
                codeState.Dialog.ShowDialog();
                this.NotifyVerified();
                return;
            }
            TELNOTIA.User currentUser = AppConfig.GetCurrentUser();
            currentUser.Verified = 1;
            currentUser.Edited = 0;
            UserCache.GetInstance().RemoveUser(currentUser);
            // The handler is created only for what its constructor does, and the instance is not
            // kept.
            new SyncRequestHandler(currentUser, null, null, StringTable.GetString0());
            codeState.Dialog.AddLabel(StringTable.GetString963(), false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
            codeState.Dialog.AddCancelButton(StringTable.GetString456());
            codeState.Dialog.ShowDialog();
            this.NotifyVerified();
        }

        /// <summary>
        /// The JSON and state are not read, so every transport error shows the same message under
        /// the title of the last request.
        /// </summary>
        public void HandleError(string json, object state)
        {
            ModalDialog dialog = ControlFactory.CreateDialog();
            dialog.SetTitle(this.dialogTitle);
            dialog.SetWidthMode(NiceViews.ModalSize.SMALL);
            dialog.SetHeightMode(NiceViews.ModalSize.MEDIUM);
            dialog.AddLabel(StringTable.GetString964(), false, ContentAlignment.MiddleCenter, 1f, 1f, true, StringTable.GetString0());
            dialog.AddCancelButton(StringTable.GetString456());
            dialog.ShowDialog();
        }

        /// <summary>
        /// Filled in by EditProfile before the dialog opens; its fields are the only link between
        /// the dialog buttons and the user being edited.
        /// </summary>
        private sealed class ProfileEditState
        {
            public TextField FirstNameBox;
            public TextField LastNameBox;
            public ComboBoxField CountryBox;
            public TextField EmailBox;
            public TELNOTIA.User User;
            public UserMenuControl Owner;
            public ModalDialog Dialog;

            public ProfileEditState()
            {
            }

            /// <summary>
            /// Checks run in this order. A field already flagged by its live validator stops the
            /// save without a new message. Next, empty first name, last name or country are all
            /// flagged together; the names are trimmed but the country is not. An email already in
            /// the cache is then rejected. Only after these checks are the values written and
            /// saved. This method does not check whether the email is empty.
            /// </summary>
            internal void SaveProfile(object sender, EventArgs e)
            {
                string text = this.FirstNameBox.InnerTextBox().Text.Trim();
                string text2 = this.LastNameBox.InnerTextBox().Text.Trim();
                string text3 = this.CountryBox.InnerComboBox().Text;
                string text4 = this.EmailBox.InnerTextBox().Text.Trim();
                if (this.FirstNameBox.HasError() || this.LastNameBox.HasError() || this.EmailBox.HasError() || this.CountryBox.HasError())
                {
                    return;
                }
                bool flag = false;
                if (string.IsNullOrEmpty(text))
                {
                    this.FirstNameBox.HasError(true);
                    this.FirstNameBox.HelperText(StringTable.GetString487());
                    flag = true;
                }
                if (string.IsNullOrEmpty(text2))
                {
                    this.LastNameBox.HasError(true);
                    this.LastNameBox.HelperText(StringTable.GetString487());
                    flag = true;
                }
                if (string.IsNullOrEmpty(text3))
                {
                    this.CountryBox.HasError(true);
                    this.CountryBox.HelperText(StringTable.GetString487());
                    flag = true;
                }
                if (flag)
                {
                    return;
                }
                UserCache cache = UserCache.GetInstance();
                // An address already in the cache is accepted only when it equals the user's
                // current address under ordinal string.Equals, so leaving the email unchanged
                // passes.
                if (cache.ContainsEmail(text4) && !text4.Equals(this.User.Email))
                {
                    this.EmailBox.HasError(true);
                    this.EmailBox.HelperText(StringTable.GetString489());
                    return;
                }
                this.User.FirstName = text;
                this.User.LastName = text2;
                this.User.Email = text4;
                this.User.Country = text3;
                // The cache is updated first, then listeners are notified, then RunVerification
                // decides from AppConfig's current user which request to send, and the dialog
                // closes last.
                cache.UpdateUser(this.User);
                this.Owner.NotifyVerified();
                this.Owner.RunVerification();
                this.Dialog.BeginClose();
            }

            internal void CloseDialog(object sender, EventArgs e)
            {
                this.Dialog.BeginClose();
            }
        }

        /// <summary>
        /// Holds the code-entry dialog built by HandleResponse so SubmitCode can read the code and
        /// close it.
        /// </summary>
        private sealed class VerifyCodeState
        {
            public UserMenuControl Owner;
            public ModalDialog Dialog;
            public TextField CodeBox;

            public VerifyCodeState()
            {
            }

            /// <summary>
            /// A blank code is flagged in place. Otherwise the code is sent with the state string
            /// that HandleResponse uses for its code branch, and the dialog closes without waiting
            /// for the reply.
            /// </summary>
            internal void SubmitCode(object sender, EventArgs e)
            {
                string code = this.CodeBox.GetInnerText().Trim();
                if (string.IsNullOrEmpty(code))
                {
                    this.CodeBox.HelperText(StringTable.GetString309());
                    this.CodeBox.HasError(true);
                    return;
                }
                AlvoToApi.RegisterUserWithCode(AppConfig.GetCurrentUser(), code, this.Owner, StringTable.GetString960());
                this.Dialog.BeginClose();
            }
        }
    }
}
