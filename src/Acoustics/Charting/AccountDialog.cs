/*
 * Builds and shows a fixed-size modal account window: a title bar shows the machine id, and a left
 * tab bar swaps one page at a time into a shared scrollable content panel. The pages are login,
 * register, an optional contact form and an info label. ShowAccountForm must run first, because it
 * creates loginForm, which the login and register result handlers later hide and close. Login runs
 * a LicenseActivator whose completion callback goes to loginResult. Registration goes through one
 * LicenseMonitor that is given register as its callback and is stopped when the window closes.
 * Every page except login is built on its first tab click and reused afterwards.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using App.Text;
using Controls;
using App.Controls;
using NiceViews;

namespace Acoustics.Charting
{
    /// <summary>
    /// Keeps the form, the content panel and each page as fields so that tab handlers and
    /// asynchronous result callbacks can reach them after buildMainPanel has returned.
    /// </summary>
    class AccountDialog
    {
        /// <summary>
        /// Pixel sizes shared by the form, the main panel and the derived content area, which is
        /// 900 - 240 - 16 = 644 wide and 550 - 50 - 40 = 460 high.
        /// </summary>
        const int pnlWidth = 900;
        const int pnlHeight = 550;
        const int navWidth = 240;
        const int titleBarHeight = 50;
        /// <summary>
        /// Assigned only in ShowAccountForm; loginResult and register dereference it, so neither
        /// may run before the form has been shown.
        /// </summary>
        Form loginForm;
        Panel contentPanel;
        Control loginPanel;
        Control registerPanel;
        Control contactPanel;
        Control activateContent;
        /// <summary>
        /// Held as a field so that register can re-enable it once the monitor reports back.
        /// </summary>
        ActionButton registerBtn;
        /// <summary>
        /// At most one monitor is live: registerUi stops any earlier one before replacing it, and
        /// onFormClosed stops the current one.
        /// </summary>
        LicenseMonitor registerWorker;

        public AccountDialog()
        {
        }

        private Control buildMainPanel()
        {
            Panel main = new Panel
            {
                Width = pnlWidth,
                Height = pnlHeight,
            };

            // This local shadows the constant of the same name and holds the same value, 50.
            int titleBarHeight = AccountDialog.titleBarHeight;
            Panel titleBar = new Panel
            {
                Width = AccountDialog.pnlWidth,
                Height = titleBarHeight,
                BackColor = Theme.DarkPrimaryColor
            };
            // The caption is a prefix plus the machine id, but a click copies only the machine id
            // itself.
            string title = StringTable.ilo() + AppConfig.MachineId;
            var copyImage = ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.copy, Color.White);
            ActionButton titleLbl = ControlFactory.CreateButton(title, copyImage, 400, 36);
            titleLbl.ImageAlign = ContentAlignment.MiddleRight;
            titleLbl.IconPadding(8);
            titleLbl.FillColor(Theme.DarkPrimaryColor);
            titleLbl.Click += (a, b) => TextUtils.CopyToClipboard(AppConfig.MachineId);
            // Centres the button horizontally; at its requested 400-px width this gives (900 -
            // 400) / 2 = 250.
            titleLbl.Left = (AccountDialog.pnlWidth - titleLbl.Width) / 2;
            titleLbl.Top = 5;
            titleBar.Controls.Add(titleLbl);

            main.Controls.Add(titleBar);

            // Placed right of the navigation column and below the title bar; AutoScroll lets pages
            // taller than the 644 by 460 area scroll.
            contentPanel = new Panel
            {
                Width = AccountDialog.pnlWidth - AccountDialog.navWidth - 16,
                Height = AccountDialog.pnlHeight - titleBarHeight - 40,
                AutoScroll = true,
                Left = AccountDialog.navWidth,
                Top = titleBarHeight,
                BackColor = Theme.QuaternaryColor,
            };

            // The login page is built eagerly because loginUiButton adds loginPanel without a null
            // check.
            loginPanel = loginUi();
            var key = ScienceVirtualLab.Properties.Resources.key;
            var cardPayment = ScienceVirtualLab.Properties.Resources.card_payment;
            var bankPayment = ScienceVirtualLab.Properties.Resources.bank_payment;
            var article = ScienceVirtualLab.Properties.Resources.article;

            // The nav bar is 550 - 50 = 500 high so that it fits under the title bar once its host
            // panel is moved down.
            TabBar navBar = new TabBar(AccountDialog.navWidth, AccountDialog.pnlHeight - titleBarHeight, Theme.QuaternaryColor, Color.White, Theme.MediumFont(false), 1, TabBar.TabStyle.BACKGROUND, Theme.DarkPrimaryColor, Theme.TextColor, true);
            navBar.AccentColor = Theme.SecondaryColor;
            navBar.AddTab(StringTable.ilp(), loginUiButton, 50, key);
            navBar.AddTab(StringTable.ilq(), registerUiButton, 50, cardPayment);
            // The contact tab is added only for the default country, so when it is absent the info
            // tab takes its index.
            if (AppConfig.IsDefaultCountry())
            {
                navBar.AddTab(StringTable.ilr(), contactUiButton, 50, bankPayment);
            }
            navBar.AddTab(StringTable.ils(), activateUiButton, 50, article);
            navBar.HostPanel.Top = titleBarHeight;
            main.Controls.Add(navBar.HostPanel);
            main.Controls.Add(contentPanel);
            navBar.SelectTab(0);
            return main;
        }

        private Control loginUi()
        {
            FlowLayoutPanel layout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            TextField emailField = ControlFactory.CreateTextBox(StringTable.ilt(), 450, 80, 4);
            ActionButton loginBtn = ControlFactory.CreateButton(StringTable.ilu(), null, 120, 36);
            loginBtn.FillColor(Theme.QuaternaryColor);
            // Passes the field and the button to login so that the asynchronous result handler can
            // update them without storing them in fields.
            loginBtn.Click += (a, b) => login(emailField, loginBtn);
            layout.Controls.Add(emailField);
            layout.Controls.Add(loginBtn);

            return layout;
        }

        private void login(TextField emailField, ActionButton loginBtn)
        {
            // Stays disabled until loginResult runs, so a second activation cannot start while one
            // is pending.
            loginBtn.Enabled = false;
            // The completion callback casts sender back to LicenseActivator; if sender were
            // anything else, loginResult would receive null.
            LicenseActivator activator = new LicenseActivator(emailField.GetInnerText(), (sender, e) => loginResult(sender as LicenseActivator, emailField, loginBtn));
            activator.Start();
        }

        private void loginResult(LicenseActivator activator, TextField emailField, ActionButton loginBtn)
        {
            // On success the account window closes and a dialog shows the activator's status, with
            // a single button that restarts the application. On failure the status becomes the
            // email field's helper text and the field is flagged as an error.
            if (activator.IsActivated())
            {
                loginForm.Hide();
                loginForm.Close();
                emailField.HasError(false);
                ModalDialog modalDialog = ControlFactory.CreateDialog();
                modalDialog.SetWidthMode(ModalSize.SMALL);
                modalDialog.SetHeightMode(ModalSize.MEDIUM);
                modalDialog.SetTitle(StringTable.ilz());
                modalDialog.AddLabel(activator.StatusMessage(), false, ContentAlignment.MiddleCenter, 1f, 1f, false, StringTable.GetString0());
                modalDialog.InsertButton(StringTable.ima(), null, (a, b) => Application.Restart(), StringTable.GetString0(), StringTable.GetString0());
                modalDialog.ShowDialog();
            } else
            {
                emailField.HelperText(activator.StatusMessage());
                emailField.HasError(true);
            }
            // Re-enabled in both branches so that a failed attempt can be retried.
            loginBtn.Enabled = true;
        }

        private Control registerUi()
        {
            FlowLayoutPanel layout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            // The first field is a label-less, read-only display of a country-dependent value,
            // styled to match the panel background rather than to accept input.
            TextField nameField = ControlFactory.CreateTextBox(StringTable.ilv(), 240, 80, 4);
            TextField emailField = ControlFactory.CreateTextBox(StringTable.ilw(), 350, 80, 4);
            TextField passwordField = ControlFactory.CreateTextBox(StringTable.ilx(), 350, 80, 4);
            nameField.ShowLabel(false);
            nameField.InnerTextBox().ReadOnly = true;
            nameField.InnerTextBox().BackColor = Theme.QuaternaryColor;
            nameField.InnerTextBox().ForeColor = Color.White;
            nameField.InnerTextBox().TextAlign = HorizontalAlignment.Left;
            nameField.InnerTextBox().Font = Theme.MediumFont(true);
            if (AppConfig.IsDefaultCountry())
            {
                nameField.InnerTextBox().Text = AppConfig.FormatDimensionX();
            } else
            {
                nameField.InnerTextBox().Text = AppConfig.FormatDimensionY();
            }

            // Stops any monitor left from an earlier build before the field is replaced, keeping a
            // single active monitor.
            if (registerWorker != null)
            {
                registerWorker.Stop();
            }
            registerWorker = new LicenseMonitor(register);
            registerBtn = ControlFactory.CreateButton(StringTable.ily(), null, 120, 36);
            registerBtn.FillColor(Theme.QuaternaryColor);
            // A click only validates and submits; the monitor's work is started from
            // submitRegistration, not here.
            registerBtn.Click += (a, b) => submitRegistration(emailField, passwordField);
            layout.Controls.Add(nameField);
            layout.Controls.Add(emailField);
            layout.Controls.Add(passwordField);
            layout.Controls.Add(registerBtn);

            return layout;
        }

        private void submitRegistration(TextField emailField, TextField passwordField)
        {
            // Both fields are checked and flagged independently, so every error is shown at once
            // before the method bails out.
            bool hasError = false;
            // When this check on the trimmed email returns false, the email field is flagged and
            // given the error helper text.
            if (!TextUtils.DoesNotMatchIgnoreCase(emailField.GetInnerText().Trim()))
            {
                hasError = true;
                emailField.HasError(true);
                emailField.HelperText(StringTable.imr());
            } else
            {
                emailField.HasError(false);
                emailField.HelperText(StringTable.GetString0());
            }
            if (!TextUtils.IsValidFormatTwo(passwordField.GetInnerText().Trim()))
            {
                hasError = true;
                passwordField.HasError(true);
                passwordField.HelperText(StringTable.imq());
            } else
            {
                passwordField.HasError(false);
                passwordField.HelperText(StringTable.GetString0());
            }
            if (hasError)
            {
                return;
            }
            // Remains disabled until register runs, and register re-enables it first thing.
            registerBtn.Enabled = false;
            // Sends the trimmed values, the same ones that were validated above.
            registerWorker.Activate(emailField.GetInnerText().Trim(), passwordField.GetInnerText().Trim());
        }

        private Control activateUi()
        {
            // MaximumSize caps the width at 644 - 44 = 600 px with unlimited height, so this
            // AutoSize label wraps long text instead of widening.
            return new Label
            {
                Top = 20,
                Left = 20,
                Font = Theme.MediumFont(false),
                ForeColor = Theme.GlareColor,
                AutoSize = true,
                MaximumSize = new Size(contentPanel.Width - 44, 0),
                Text = AppConfig.ApiEndpoint
            };
        }

        private void activateUiButton(object sender, EventArgs evt)
        {
            // Every tab handler clears contentPanel and adds its own page, so page controls are
            // reused rather than recreated.
            contentPanel.Controls.Clear();
            if (activateContent == null)
            {
                activateContent = activateUi();
            }
            contentPanel.Controls.Add(activateContent);
            // Pinning MinimumSize to the preferred size at the 600-px cap keeps the label's full
            // wrapped height inside the scrolling panel.
            activateContent.MinimumSize = activateContent.GetPreferredSize(activateContent.MaximumSize);
        }


        /// <summary>
        /// Callback given to the LicenseMonitor. If IsLicensed is false, a message box shows the
        /// status. If it is true and IsVerified is true, the window closes and a restart dialog
        /// appears. Otherwise a dialog offers a button that launches ProductName through
        /// Process.Start, starts the monitor again and closes the dialog.
        /// </summary>
        private void register()
        {
            // Re-enabled before branching, so every outcome leaves the button usable again.
            registerBtn.Enabled = true;
            if (!registerWorker.IsLicensed())
            {
                ControlFactory.ShowMessage(registerWorker.StatusText(), StringTable.ilq());
            } else if (registerWorker.IsVerified())
            {
                loginForm.Hide();
                loginForm.Close();
                ModalDialog modalDialog = ControlFactory.CreateDialog();
                modalDialog.SetWidthMode(ModalSize.SMALL);
                modalDialog.SetHeightMode(ModalSize.MEDIUM);
                modalDialog.SetTitle(StringTable.ilz());
                modalDialog.AddLabel(registerWorker.StatusText(), false, ContentAlignment.MiddleCenter, 1f, 1f, false, StringTable.GetString0());
                modalDialog.InsertButton(StringTable.ima(), null, (a, b) => Application.Restart(), StringTable.GetString0(), StringTable.GetString0());
                modalDialog.ShowDialog();
            } else
            {
                ModalDialog dialog = ControlFactory.CreateDialog();
                dialog.SetWidthMode(ModalSize.MEDIUM);
                dialog.SetHeightMode(ModalSize.MEDIUM);
                dialog.SetTitle(StringTable.ilq());
                dialog.AddLabel(registerWorker.StatusText(), false, ContentAlignment.MiddleCenter, 1f, 1f, false, StringTable.GetString0());
                dialog.InsertButton(StringTable.ily(), null, (a, b) =>
                {
                    // Launches whatever ProductName returns through the shell, then restarts the
                    // monitor before closing this dialog.
                    Process.Start(registerWorker.ProductName());
                    registerWorker.Start();
                    dialog.BeginClose();
                }, StringTable.GetString0(), StringTable.GetString0());
                dialog.AddCancelButton(StringTable.imb());
                dialog.ShowDialog();
            }
        }

        private void loginUiButton(object sender, EventArgs e)
        {
            // loginPanel is never null here because buildMainPanel creates it before any tab
            // exists.
            contentPanel.Controls.Clear();
            contentPanel.Controls.Add(loginPanel);
            LayoutHelpers.CenterFirstVertically(contentPanel, null);
            LayoutHelpers.CenterFirstHorizontally(contentPanel, null);
        }

        private void registerUiButton(object sender, EventArgs e)
        {
            contentPanel.Controls.Clear();
            if (registerPanel == null)
            {
                registerPanel = registerUi();
            }
            contentPanel.Controls.Add(registerPanel);
            LayoutHelpers.CenterFirstHorizontally(contentPanel, null);
            LayoutHelpers.CenterFirstVertically(contentPanel, null);
        }
        private void contactUiButton(object sender, EventArgs e)
        {
            contentPanel.Controls.Clear();
            if (contactPanel == null)
            {
                contactPanel = contactUi();
            }
            contentPanel.Controls.Add(contactPanel);
            LayoutHelpers.CenterFirstHorizontally(contentPanel, null);
            LayoutHelpers.CenterFirstVertically(contentPanel, null);
        }
        private Control contactUi()
        {
            // Sized from the content area, giving 624 by 456 for the 644 by 460 panel.
            Panel panel = new Panel
            {
                Width = contentPanel.Width - 20,
                Height = contentPanel.Height - 4
            };
            // The left column text is 644 / 2 - 20 = 302 px wide.
            Label contactText = new Label
            {
                Top = 20,
                ForeColor = Theme.GlareColor,
                Font = Theme.MediumFont(false),
                Width = contentPanel.Width / 2 - 20,
                Height = panel.Height - 20
            };
            contactText.Text = string.Format(StringTable.imc(), AppConfig.FormatDimensionX()) + AppConfig.Region;
            panel.Controls.Add(contactText);

            // The right column starts at 644 / 2 + 10 = 332 and is 644 - 332 - 30 = 282 px wide.
            // The dropdown, message box and hint label all share it.
            int left = contentPanel.Width / 2 + 10;
            int width = contentPanel.Width - left - 30;
            // String.Split always returns at least one item, so selecting index 0 below always has
            // an entry to select.
            ComboBoxField reasonField = ControlFactory.CreateDropdown(StringTable.imd(), StringTable.ime().Split(','), width, 80, 4);
            TextField messageField = ControlFactory.CreateTextBox(StringTable.imf(), width, 80, 4);
            reasonField.Left = left;
            messageField.Left = left;
            reasonField.Top = 10;
            reasonField.InnerComboBox().SelectedIndex = 0;
            panel.Controls.Add(reasonField);
            panel.Controls.Add(messageField);
            // Stacks the message box directly under the dropdown; the hint label below it then
            // fills the remaining panel height less 10.
            messageField.Top = reasonField.Bottom;
            Label errLabel = new Label
            {
                Top = messageField.Bottom,
                ForeColor = Theme.GlareColor,
                Font = Theme.NormalFont(false),
                Width = width,
                Height = panel.Height - 10 - messageField.Bottom,
                Text = StringTable.GetString0(),
                Left = left
            };
            panel.Controls.Add(errLabel);
            // Both inputs rebuild the hint on every text change, and the direct call below fills
            // it once for the initial selection.
            reasonField.InnerComboBox().TextChanged += (a, b) => throwHinter(reasonField.InnerComboBox(), messageField.InnerTextBox(), errLabel);
            messageField.InnerTextBox().TextChanged += (a, b) => throwHinter(reasonField.InnerComboBox(), messageField.InnerTextBox(), errLabel);

            throwHinter(reasonField.InnerComboBox(), messageField.InnerTextBox(), errLabel);
            return panel;
        }

        /// <summary>
        /// Formats a hint from the machine id, the trimmed and upper-cased category and
        /// description, and a config value. Empty inputs fall back to placeholder strings, so "
        /// slow load " becomes "SLOW LOAD" and blank text becomes the placeholder.
        /// </summary>
        private void throwHinter(Control category, Control description, Label descriptionErr)
        {
            string cat = category.Text.Trim().ToUpper();
            string descr = description.Text.Trim().ToUpper();
            if (cat.Length == 0)
            {
                cat = StringTable.img();
            }
            if (descr.Length == 0)
            {
                descr = StringTable.imh();
            }
            string hint = string.Format(StringTable.imi(), AppConfig.MachineId, cat, descr, AppConfig.ScreenLabels);
            descriptionErr.Text = hint;
        }

        /// <summary>
        /// Creates the window that loginResult and register later close; ShowDialog blocks until it
        /// is closed.
        /// </summary>
        public void ShowAccountForm()
        {
            loginForm = new Form
            {
                Width = pnlWidth,
                Height = pnlHeight,
                FormBorderStyle = FormBorderStyle.FixedSingle,
                MaximizeBox = false,
                StartPosition = FormStartPosition.CenterScreen,
                BackColor = Theme.QuaternaryColor,
                ShowInTaskbar = true,
                Icon = AppConfig.GetIcon(),
                Text = StringTable.ilu()
            };

            // Subscribed before showing, so the registration monitor is stopped however the window
            // ends up closing.
            loginForm.FormClosed += onFormClosed;
            loginForm.Controls.Add(buildMainPanel());
            loginForm.ShowDialog();
        }

        private void onFormClosed(object sender, FormClosedEventArgs evt)
        {
            if (registerWorker != null)
            {
                registerWorker.Stop();
            }
        }
    }
}
