/*
 * Shows a fixed-size, centered window that switches between a sign-in panel and a sign-up panel.
 * Each panel is built fresh and swapped in as the form's only child. Sign-in looks up the entered
 * account string in the user cache, and sign-up checks four fields and adds a new user. Both store
 * the user's id in AppConfig, set the loggedIn flag and close the window. On close, that flag
 * picks which of the two constructor callbacks runs, so the caller learns whether a user signed
 * in. The form is built in the constructor but appears only when Show is called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ScienceVirtualLab.Properties;
using App.Controls;
using App.Text;
using Controls;

namespace Acoustics.Charting
{
    /// <summary>
    /// Wraps a Form rather than deriving from it, so callers reach it only through the constructor
    /// and Show.
    /// </summary>
    class LoginForm
    {
        private const int FormWidth = 750;
        private const int FormHeight = 500;
        private const int PanelMaxWidth = 600;
        /// <summary>
        /// Created once in InitializeForm and kept for the window's life; ShowLoginPanel and
        /// ShowRegisterPanel only replace its contents.
        /// </summary>
        private Form form;
        private EventHandler closedHandler;
        private EventHandler loggedInHandler;
        /// <summary>
        /// Set only by Login and Register just before form.Close, so OnFormClosed can tell a
        /// successful sign-in from a plain dismissal; nothing resets it.
        /// </summary>
        private bool loggedIn;

        /// <summary>
        /// Both handlers are stored and later invoked from OnFormClosed without a null check, so
        /// whichever one a close path reaches must be non-null.
        /// </summary>
        public LoginForm(EventHandler onClosed, EventHandler onLoggedIn)
        {
            closedHandler = onClosed;
            loggedInHandler = onLoggedIn;
            InitializeForm();
        }

        private void InitializeForm()
        {
            // Applies an opacity factor of 0.1 to the background resource, which then sits over
            // the primary BackColor.
            var bImage = ImageExtensions.SetOpacity(Resources.login_bg, 0.1f);
            form = new Form
            {
                ShowIcon = true,
                Icon = AppConfig.GetIcon(),
                Width = FormWidth,
                Height = FormHeight,
                BackColor = Theme.PrimaryColor,
                BackgroundImage = bImage,
                MaximizeBox = false,
                FormBorderStyle = FormBorderStyle.FixedSingle,
                StartPosition = FormStartPosition.CenterScreen,
                Text = AppConfig.ApplicationTitle
            };
            // Subscribed before any panel exists so every way of closing, including the title-bar
            // button, reaches OnFormClosed.
            form.FormClosed += OnFormClosed;

            // The sign-in panel is the initial content; the link on it switches to sign-up.
            ShowLoginPanel();
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            // Exactly one callback runs per close: the logged-in one when Login or Register set
            // the flag, otherwise the closed one, both with the form's own sender and arguments.
            if (loggedIn)
            {
                loggedInHandler(sender, e);
                return;
            }
            closedHandler(sender, e);
        }

        private void ShowRegisterPanel()
        {
            // Built anew on every switch; a MaximumSize of width 600 and height 0 caps only the
            // width, and left-to-right flow with half-width fields lets fields sit side by side.
            FlowLayoutPanel registerPanel = new FlowLayoutPanel();
            registerPanel.MaximumSize = new Size(PanelMaxWidth, 0);
            registerPanel.AutoSize = true;
            registerPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            registerPanel.FlowDirection = FlowDirection.LeftToRight;

            // pWidth is 600 - 30 = 570, so each half-width field created below is 570 / 2 = 285
            // wide.
            int pWidth = PanelMaxWidth - 30;
            Padding pPadding = new Padding(10);
            //真实姓名
            var firstNameBox = ControlFactory.CreateTextBox(StringTable.GetString478(), pWidth / 2, 80, 4);
            firstNameBox.ErrorColor(Theme.PeachColor);
            //学生学号
            var lastNameBox = ControlFactory.CreateTextBox(StringTable.GetString479(), pWidth / 2, 80, 4);
            lastNameBox.ErrorColor(Theme.PeachColor);
            //账号
            var emailBox = ControlFactory.CreateTextBox(StringTable.GetString466(), pWidth / 2, 80, 4);
            emailBox.ErrorColor(Theme.PeachColor);
            // The validators find the wrapping TextField through the inner TextBox's Tag, so each
            // Tag must point back to its wrapper before the user can type.
            emailBox.InnerTextBox().TextChanged += ValidateEmailInput;
            emailBox.InnerTextBox().Tag = emailBox;
            //学生班级
            var countryBox = ControlFactory.CreateDropdown(StringTable.GetString480(), AppConfig.GetCountryNames(), pWidth / 2, 80, 4);
            countryBox.ErrorColor(Theme.PeachColor);
            // Any new selection clears an error left by Register's empty-selection check.
            countryBox.InnerComboBox().SelectedIndexChanged += (sender, e) => { countryBox.HasError(false); countryBox.HelperText(StringTable.GetString0()); };
            firstNameBox.InnerTextBox().TextChanged += ValidateNameInput;
            firstNameBox.InnerTextBox().Tag = firstNameBox;
            lastNameBox.InnerTextBox().TextChanged += ValidateNameInput;
            lastNameBox.InnerTextBox().Tag = lastNameBox;
            var registerIcon = ImageExtensions.ApplyColorTint(Resources.register, Color.White);
            //注册按钮
            var registerButton = ControlFactory.CreateButton(StringTable.GetString481(), registerIcon, 160, 40);
            registerButton.CornerRadius(6);
            //跳转登录界面
            var linkLabel = new LinkLabel
            {
                Text = StringTable.GetString482(),
                Font = Theme.BodyFont(false),
                AutoSize = true,
                LinkColor = Color.White,
                Margin = new Padding(2, 2, pWidth - 150, 2)
            };
            // Clicking the link builds a new sign-in panel, so anything typed on this panel is
            // discarded.
            linkLabel.Click += (sender, e) => ShowLoginPanel();
            // The lambda captures this panel's own field controls, so Register always reads the
            // panel that raised the click.
            registerButton.Click += (sender, e) => Register(registerButton, firstNameBox, lastNameBox, emailBox, countryBox);
            
            // Add order sets flow order: the dropdown is placed before the account box even though
            // it was created after it.
            registerPanel.Controls.Add(firstNameBox);
            registerPanel.Controls.Add(lastNameBox);
            registerPanel.Controls.Add(countryBox);
            registerPanel.Controls.Add(emailBox);
            registerPanel.Controls.Add(registerButton);
            registerPanel.Controls.Add(linkLabel);
            // Pinning MinimumSize to the preferred size at the 600-pixel limit stops GrowAndShrink
            // auto-sizing from collapsing the panel below its laid-out size.
            registerPanel.MinimumSize = registerPanel.GetPreferredSize(new Size(PanelMaxWidth, 0));
            // Clearing first leaves the new panel as the form's only child, and the two centering
            // helpers then position it.
            form.Controls.Clear();
            form.Controls.Add(registerPanel);
            LayoutHelpers.CenterFirstVertically(form, null);
            LayoutHelpers.CenterFirstHorizontally(form, null);
        }

        private void ShowLoginPanel()
        {
            FlowLayoutPanel layoutPanel = new FlowLayoutPanel();
            layoutPanel.MaximumSize = new Size(PanelMaxWidth, 0);
            layoutPanel.AutoSize = true;
            layoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // Top-down flow stacks the account box, button and link in a single column.
            layoutPanel.FlowDirection = FlowDirection.TopDown;

            int pWidth = PanelMaxWidth - 30;
            Padding pPadding = new Padding(10);
            //账号
            var emailBox = ControlFactory.CreateTextBox(StringTable.GetString466(), pWidth, 80, 4);
            emailBox.ErrorColor(Theme.PeachColor);
            emailBox.InnerTextBox().TextChanged += ValidateEmailInput;
            emailBox.InnerTextBox().Tag = emailBox;
            var loginIcon = ImageExtensions.ApplyColorTint(Resources.login, Color.White);
            //登陆按钮
            var loginButton = ControlFactory.CreateButton(StringTable.GetString483(), loginIcon, 160, 40);
            loginButton.CornerRadius(6);
            //跳转注册界面
            var linkLabel = new LinkLabel
            {
                Text = StringTable.GetString484(),
                Font = Theme.BodyFont(false),
                AutoSize = true,
                LinkColor = Color.White
            };
            linkLabel.Click += (sender, e) => ShowRegisterPanel();
            loginButton.Click += (sender, e) => Login(loginButton, emailBox);
            // Enter in the account box signs in just like the button; setting Handled keeps the
            // carriage return from being processed by the TextBox.
            emailBox.InnerTextBox().KeyPress += (sender, e) =>
            {
                if (e.KeyChar == '\r')
                {
                    Login(loginButton, emailBox);
                    e.Handled = true;
                }
            };
            layoutPanel.Controls.Add(emailBox);
            layoutPanel.Controls.Add(loginButton);
            layoutPanel.Controls.Add(linkLabel);
            form.Controls.Clear();
            form.Controls.Add(layoutPanel);
            LayoutHelpers.CenterFirstVertically(form, null);
            LayoutHelpers.CenterFirstHorizontally(form, null);
        }
        
        /// <summary>
        /// Live validation on each text change: empty text counts as valid, so a cleared field
        /// shows no error, while non-empty trimmed text failing IsValidFormatTwo sets the error and
        /// message. sender must be a TextBox whose Tag is its TextField, as both panels arrange.
        /// </summary>
        public static void ValidateEmailInput(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            var field = textBox.Tag as TextField;
            var text = textBox.Text.Trim();
            if (text.Length > 0 && !TextUtils.IsValidFormatTwo(text))
            {
                field.HasError(true);
                field.HelperText(StringTable.GetString485());
            }
            else
            {
                field.HasError(false);
                field.HelperText(StringTable.GetString0());
            }
            // Invalidate repaints the field so the error color and helper text appear at once.
            field.Invalidate();
        }

        /// <summary>
        /// Same pattern as ValidateEmailInput, except the error is raised when
        /// DoesNotMatchIgnoreCase returns false for non-empty text.
        /// </summary>
        public static void ValidateNameInput(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            var field = textBox.Tag as TextField;
            var text = textBox.Text.Trim();
            if (text.Length > 0 && !TextUtils.DoesNotMatchIgnoreCase(text))
            {
                field.HasError(true);
                field.HelperText(StringTable.GetString486());
            }
            else
            {
                field.HasError(false);
                field.HelperText(StringTable.GetString0());
            }
            field.Invalidate();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: an error already flagged by live
        /// validation, then the format check on the trimmed text, then lookup in the user cache.
        /// </summary>
        private void Login(ActionButton button, TextField field)
        {
            var userCache = UserCache.GetInstance();
            var email = field.InnerTextBox().Text.Trim();

            // An error already set by ValidateEmailInput blocks sign-in and leaves its message
            // unchanged.
            if (field.HasError())
            {
                return;
            }
            if (!TextUtils.IsValidFormatTwo(email))
            {
                field.HasError(true);
                field.HelperText(StringTable.GetString487());
                return;
            }
            if (!userCache.ContainsEmail(email))
            {
                field.HasError(true);
                field.HelperText(StringTable.GetString488());
                return;
            }
            // Reached only for an address the cache reports as present.
            var user = userCache.GetByEmail(email);
            AppConfig.SetUserId(user.Id);
            // The flag must be set before Close, because Close raises FormClosed and OnFormClosed
            // reads the flag to pick the callback.
            loggedIn = true;
            form.Close();
        }

        /// <summary>
        /// Reads and trims all inputs first, returns silently if any field still carries a
        /// live-validation error, then flags every empty field before returning, so all missing
        /// fields are shown at once.
        /// </summary>
        private void Register(ActionButton button, TextField firstNameField, TextField lastNameField, TextField emailField, ComboBoxField countryField)
        {
            var firstName = firstNameField.InnerTextBox().Text.Trim();
            var lastName = lastNameField.InnerTextBox().Text.Trim();
            var email = emailField.InnerTextBox().Text.Trim();
            var country = countryField.GetInnerText();
            if (firstNameField.HasError() || lastNameField.HasError() || emailField.HasError() || countryField.HasError())
            {
                return;
            }
            // Records whether any required field was empty; the checks below keep going after a
            // hit instead of returning early.
            var flag = false;
            if (string.IsNullOrEmpty(firstName))
            {
                firstNameField.HasError(true);
                firstNameField.HelperText(StringTable.GetString487());
                flag = true;
            }

            if (string.IsNullOrEmpty(lastName))
            {
                lastNameField.HasError(true);
                lastNameField.HelperText(StringTable.GetString487());
                flag = true;
            }
            if (string.IsNullOrEmpty(email))
            {
                emailField.HasError(true);
                emailField.HelperText(StringTable.GetString487());
                flag = true;
            }
            if (string.IsNullOrEmpty(country))
            {
                countryField.HasError(true);
                countryField.HelperText(StringTable.GetString487());
                flag = true;
            }
            if (flag)
            {
                return;
            }
            var userCache = UserCache.GetInstance();
            
            // An existing account with the same trimmed address stops registration with its own
            // message on the account field.
            if (userCache.ContainsEmail(email))
            {
                emailField.HasError(true);
                emailField.HelperText(StringTable.GetString489());
                return;
            }
            // If AddUser throws, the lines after it do not run, so the button stays disabled and
            // the form stays open.
            button.Enabled = false;
            var user = userCache.AddUser(firstName, lastName, email, country);
            AppConfig.SetUserId(user.Id);
            button.Enabled = true;
            loggedIn = true;
            form.Close();
        }

        /// <summary>
        /// Form.Show is modeless, so this returns at once and the outcome arrives later through the
        /// constructor callbacks.
        /// </summary>
        public void Show()
        {
            form.Show();
        }
    }
}
