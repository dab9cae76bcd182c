using System;
using System.Drawing;
using System.Windows.Forms;
using ScienceVirtualLab.Properties;
using App.Controls;
using App.Text;
using Controls;

namespace Acoustics.Charting
{
    class LoginForm
    {
        private const int FormWidth = 750;
        private const int FormHeight = 500;
        private const int PanelMaxWidth = 600;
        private Form form;
        private EventHandler closedHandler;
        private EventHandler loggedInHandler;
        private bool loggedIn;

        public LoginForm(EventHandler onClosed, EventHandler onLoggedIn)
        {
            closedHandler = onClosed;
            loggedInHandler = onLoggedIn;
            InitializeForm();
        }

        private void InitializeForm()
        {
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
            form.FormClosed += OnFormClosed;

            ShowLoginPanel();
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            if (loggedIn)
            {
                loggedInHandler(sender, e);
                return;
            }
            closedHandler(sender, e);
        }

        private void ShowRegisterPanel()
        {
            FlowLayoutPanel Ulultraman = new FlowLayoutPanel();
            Ulultraman.MaximumSize = new Size(PanelMaxWidth, 0);
            Ulultraman.AutoSize = true;
            Ulultraman.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Ulultraman.FlowDirection = FlowDirection.LeftToRight;

            int pWidth = PanelMaxWidth - 30;
            Padding pPadding = new Padding(10);
            //真实姓名
            var nameBox = ControlFactory.CreateTextBox(StringTable.GetString478(), pWidth / 2, 80, 4);
            nameBox.ErrorColor(Theme.PeachColor);
            //学生学号
            var emailBox = ControlFactory.CreateTextBox(StringTable.GetString479(), pWidth / 2, 80, 4);
            emailBox.ErrorColor(Theme.PeachColor);
            //账号
            var passwordBox = ControlFactory.CreateTextBox(StringTable.GetString466(), pWidth / 2, 80, 4);
            passwordBox.ErrorColor(Theme.PeachColor);
            passwordBox.InnerTextBox().TextChanged += ValidateUsernameInput;
            passwordBox.InnerTextBox().Tag = passwordBox;
            //学生班级
            var classBox = ControlFactory.CreateDropdown(StringTable.GetString480(), AppConfig.GetCountryNames(), pWidth / 2, 80, 4);
            classBox.ErrorColor(Theme.PeachColor);
            classBox.InnerComboBox().SelectedIndexChanged += (sender, e) => { classBox.HasError(false); classBox.HelperText(StringTable.GetString0()); };
            nameBox.InnerTextBox().TextChanged += ValidateEmailInput;
            nameBox.InnerTextBox().Tag = nameBox;
            emailBox.InnerTextBox().TextChanged += ValidateEmailInput;
            emailBox.InnerTextBox().Tag = emailBox;
            var y2 = ImageExtensions.ApplyColorTint(Resources.register, Color.White);
            //注册按钮
            var registerButton = ControlFactory.CreateButton(StringTable.GetString481(), y2, 160, 40);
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
            linkLabel.Click += (sender, e) => ShowLoginPanel();
            registerButton.Click += (sender, e) => Register(registerButton, nameBox, emailBox, passwordBox, classBox);
            
            Ulultraman.Controls.Add(nameBox);
            Ulultraman.Controls.Add(emailBox);
            Ulultraman.Controls.Add(classBox);
            Ulultraman.Controls.Add(passwordBox);
            Ulultraman.Controls.Add(registerButton);
            Ulultraman.Controls.Add(linkLabel);
            Ulultraman.MinimumSize = Ulultraman.GetPreferredSize(new Size(PanelMaxWidth, 0));
            form.Controls.Clear();
            form.Controls.Add(Ulultraman);
            LayoutHelpers.CenterFirstVertically(form, null);
            LayoutHelpers.CenterFirstHorizontally(form, null);
        }

        private void ShowLoginPanel()
        {
            FlowLayoutPanel layoutPanel = new FlowLayoutPanel();
            layoutPanel.MaximumSize = new Size(PanelMaxWidth, 0);
            layoutPanel.AutoSize = true;
            layoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            layoutPanel.FlowDirection = FlowDirection.TopDown;

            int pWidth = PanelMaxWidth - 30;
            Padding pPadding = new Padding(10);
            //账号
            var passwordBox = ControlFactory.CreateTextBox(StringTable.GetString466(), pWidth, 80, 4);
            passwordBox.ErrorColor(Theme.PeachColor);
            passwordBox.InnerTextBox().TextChanged += ValidateUsernameInput;
            passwordBox.InnerTextBox().Tag = passwordBox;
            var y2 = ImageExtensions.ApplyColorTint(Resources.login, Color.White);
            //登陆按钮
            var loginButton = ControlFactory.CreateButton(StringTable.GetString483(), y2, 160, 40);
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
            loginButton.Click += (sender, e) => Login(loginButton, passwordBox);
            passwordBox.InnerTextBox().KeyPress += (sender, e) =>
            {
                if (e.KeyChar == '\r')
                {
                    Login(loginButton, passwordBox);
                    e.Handled = true;
                }
            };
            layoutPanel.Controls.Add(passwordBox);
            layoutPanel.Controls.Add(loginButton);
            layoutPanel.Controls.Add(linkLabel);
            form.Controls.Clear();
            form.Controls.Add(layoutPanel);
            LayoutHelpers.CenterFirstVertically(form, null);
            LayoutHelpers.CenterFirstHorizontally(form, null);
        }
        
        public static void ValidateUsernameInput(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            var xfEntryPanel = textBox.Tag as TextField;
            var text = textBox.Text.Trim();
            if (text.Length > 0 && !TextUtils.IsValidFormatTwo(text))
            {
                xfEntryPanel.HasError(true);
                xfEntryPanel.HelperText(StringTable.GetString485());
            }
            else
            {
                xfEntryPanel.HasError(false);
                xfEntryPanel.HelperText(StringTable.GetString0());
            }
            xfEntryPanel.Invalidate();
        }

        public static void ValidateEmailInput(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            var xfEntryPanel = textBox.Tag as TextField;
            var text = textBox.Text.Trim();
            if (text.Length > 0 && !TextUtils.DoesNotMatchIgnoreCase(text))
            {
                xfEntryPanel.HasError(true);
                xfEntryPanel.HelperText(StringTable.GetString486());
            }
            else
            {
                xfEntryPanel.HasError(false);
                xfEntryPanel.HelperText(StringTable.GetString0());
            }
            xfEntryPanel.Invalidate();
        }

        private void Login(ActionButton button, TextField field)
        {
            var userCache = UserCache.GetInstance();
            var text = field.InnerTextBox().Text.Trim();

            if (field.HasError())
            {
                return;
            }
            if (!TextUtils.IsValidFormatTwo(text))
            {
                field.HasError(true);
                field.HelperText(StringTable.GetString487());
                return;
            }
            if (!userCache.ContainsEmail(text))
            {
                field.HasError(true);
                field.HelperText(StringTable.GetString488());
                return;
            }
            var user = userCache.GetByEmail(text);
            AppConfig.SetUserId(user.Id);
            loggedIn = true;
            form.Close();
        }

        private void Register(ActionButton button, TextField nameField, TextField codeField, TextField accountField, ComboBoxField classField)
        {
            var text = nameField.InnerTextBox().Text.Trim();
            var text2 = codeField.InnerTextBox().Text.Trim();
            var text3 = accountField.InnerTextBox().Text.Trim();
            var text4 = classField.GetInnerText();
            if (nameField.HasError() || codeField.HasError() || accountField.HasError() || classField.HasError())
            {
                return;
            }
            var flag = false;
            if (string.IsNullOrEmpty(text))
            {
                nameField.HasError(true);
                nameField.HelperText(StringTable.GetString487());
                flag = true;
            }

            if (string.IsNullOrEmpty(text2))
            {
                codeField.HasError(true);
                codeField.HelperText(StringTable.GetString487());
                flag = true;
            }
            if (string.IsNullOrEmpty(text3))
            {
                accountField.HasError(true);
                accountField.HelperText(StringTable.GetString487());
                flag = true;
            }
            if (string.IsNullOrEmpty(text4))
            {
                classField.HasError(true);
                classField.HelperText(StringTable.GetString487());
                flag = true;
            }
            if (flag)
            {
                return;
            }
            var userCache = UserCache.GetInstance();
            
            if (userCache.ContainsEmail(text3))
            {
                accountField.HasError(true);
                accountField.HelperText(StringTable.GetString489());
                return;
            }
            button.Enabled = false;
            var user = userCache.AddUser(text, text2, text3, text4);
            AppConfig.SetUserId(user.Id);
            button.Enabled = true;
            loggedIn = true;
            form.Close();
        }

        public void Show()
        {
            form.Show();
        }
    }
}
