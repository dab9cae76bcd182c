/*
 * Shows a fixed-size modal support window in which a left tab bar swaps one of three pages into a
 * shared scrollable panel: an about label, account details and a contact form. The about label is
 * created with the layout, while the account and contact pages are built on their first tab click
 * and reused afterwards. buildMainPanel must run before any tab handler, because they all use
 * mainUi. The contact page passes this object, as its IPage, to a notify call along with the typed
 * message. HandleResponse and HandleError then re-enable the send button that sendMessage disabled
 * and report the outcome in a message box.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using App.Text;
using Controls;
using Acoustics.Charting;

namespace App.Controls
{
    class SupportForm : IPage
    {
        const int pnlWidth = 850;
        const int pnlHeight = 500;
        const int navWidth = 200;
        const int titleBarHeight = 50;
        /// <summary>
        /// Shared content panel that each tab handler clears and refills.
        /// </summary>
        Panel mainUi;
        Label aboutLabel;
        Control accountUi;
        Control contactUi;
        ActionButton contactBtn;
        /// <summary>
        /// Stored so that HandleResponse can clear the typed message after a successful send.
        /// </summary>
        TextField userContactMessage;

        public SupportForm()
        {
        }

        private Control buildMainPanel()
        {
            Panel main = new Panel
            {
                Width = pnlWidth,
                Height = pnlHeight,
            };

            // The content area is 850 - 200 - 16 = 634 wide and 500 - 40 = 460 high, right of the
            // nav column, with no title bar above it.
            mainUi = new Panel
            {
                Width = SupportForm.pnlWidth - SupportForm.navWidth - 16,
                Height = SupportForm.pnlHeight - 40,
                AutoScroll = true,
                Left = SupportForm.navWidth,
                BackColor = Theme.QuaternaryColor,
            };

            // Wraps its text at 634 - 60 = 574 px with unlimited height.
            aboutLabel = new Label
            {
                Text = AppConfig.ResourcePath,
                Font = Theme.MediumFont(false),
                AutoSize = true,
                ForeColor = Theme.GlareColor,
                MaximumSize = new Size(mainUi.Width - 60, 0),
            };

            var info = ScienceVirtualLab.Properties.Resources.info;
            var contact = ScienceVirtualLab.Properties.Resources.contact;
            var key = ScienceVirtualLab.Properties.Resources.key;

            // With no title bar, the nav bar spans the full 500-px height.
            TabBar navBar = new TabBar(SupportForm.navWidth, SupportForm.pnlHeight, Theme.QuaternaryColor, Color.White, Theme.MediumFont(false), 1, TabBar.TabStyle.BACKGROUND, Theme.DarkPrimaryColor, Theme.TextColor, true);
            navBar.AccentColor = Theme.SecondaryColor;
            navBar.AddTab(StringTable.jga(), aboutButton, 50, info);
            navBar.AddTab(StringTable.jgb(), accountButton, 50, key);
            navBar.AddTab(StringTable.jgc(), contactButton, 50, contact);
            main.Controls.Add(navBar.HostPanel);
            main.Controls.Add(mainUi);
            navBar.SelectTab(0);
            return main;
        }

        private Control buildAccountUi()
        {
            FlowLayoutPanel layout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            int padding = 8;
            string title = StringTable.ilo() + AppConfig.MachineId;
            Image copyImage = ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.copy, Color.White);
            ActionButton machineId = ControlFactory.CreateButton(title, copyImage, 400, 36);
            machineId.ImageAlign = ContentAlignment.MiddleRight;
            machineId.IconPadding(padding);
            machineId.FillColor(Theme.QuaternaryColor);
            machineId.Click += (a, b) => TextUtils.CopyToClipboard(AppConfig.MachineId);

            // Guest sessions show a config value and other sessions a fixed string; a click copies
            // exactly this suffix, without the prefix.
            string serialText = AppConfig.IsGuestSession() ? AppConfig.LicenseMode : StringTable.jgd();
            ActionButton serial = ControlFactory.CreateButton(StringTable.jge() + serialText, copyImage, 400, 36);
            serial.ImageAlign = ContentAlignment.MiddleRight;
            serial.IconPadding(padding);
            serial.FillColor(Theme.QuaternaryColor);
            serial.Click += (a, b) => TextUtils.CopyToClipboard(serialText);
            Divider lblAccount = ControlFactory.CreateCaption(StringTable.ils(), 10, 4, mainUi.Width - 40, 30);

            Control yourAccount = new Label
            {
                Text = AppConfig.ApiEndpoint,
                Font = Theme.MediumFont(false),
                AutoSize = true,
                ForeColor = Theme.GlareColor,
                MaximumSize = new Size(mainUi.Width - 60, 0),
            };

            layout.Controls.Add(machineId);
            layout.Controls.Add(serial);
            layout.Controls.Add(lblAccount);
            layout.Controls.Add(yourAccount);
            // Pinning MinimumSize to the preferred size at the 574-px cap keeps every wrapped line
            // visible inside the flow layout.
            yourAccount.MinimumSize = yourAccount.GetPreferredSize(yourAccount.MaximumSize);

            // A left margin of (634 - 400) / 2 = 117 centres both 400-px buttons in the content
            // panel.
            Padding margin = new Padding((mainUi.Width - machineId.Width) / 2, 4, 4, 4);
            machineId.Margin = margin;
            serial.Margin = margin;

            return layout;
        }

        private Control buildContactUi()
        {
            // Three icon rows come first; only the third is a clickable link.
            FlowLayoutPanel layout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Controls =
                {
                    contactLabel(AppConfig.ScreenLabels, ScienceVirtualLab.Properties.Resources.phone),
                    contactLabel(AppConfig.EnvironmentName, ScienceVirtualLab.Properties.Resources.email),
                    contactLabel(AppConfig.Locale, ScienceVirtualLab.Properties.Resources.web, true)
                }
            };

            var lblMessage = ControlFactory.CreateCaption(StringTable.jgf(), 4, 4, mainUi.Width - 40, 30);
            layout.Controls.Add(lblMessage);

            int txtFieldWidth = 500;
            TextField tboxMessage = ControlFactory.CreateTextBox(StringTable.jgg(), txtFieldWidth, 240, 4);
            tboxMessage.InnerTextBox().Multiline = true;
            tboxMessage.InnerTextBox().Height = 100;
            tboxMessage.InnerTextBox().ScrollBars = ScrollBars.Vertical;
            tboxMessage.InnerTextBox().TextAlign = HorizontalAlignment.Left;
            // Kept in a field because HandleResponse has to reach it after the send completes.
            userContactMessage = tboxMessage;
            Image sendImg = ImageExtensions.ApplyColorTint(ScienceVirtualLab.Properties.Resources.send, Color.White);
            contactBtn = ControlFactory.CreateButton(StringTable.jfw(), sendImg, 150, 36);
            contactBtn.FillColor(Theme.QuaternaryColor);
            tboxMessage.Margin = new Padding(40, 0, 0, 0);
            contactBtn.Margin = new Padding(40, 0, 0, 0);
            lblMessage.Margin = new Padding(20, 0, 0, 0);
            contactBtn.Click += (a, b) => sendMessage(tboxMessage);
            layout.Controls.Add(tboxMessage);
            layout.Controls.Add(contactBtn);

            return layout;
        }

        /// <summary>
        /// Builds a 400 by 30 row: a 30-px square icon tinted to the text colour at the left, and a
        /// 370-px text control starting at x = 30. When link is true, clicking the text passes the
        /// text itself to Process.Start.
        /// </summary>
        private Control contactLabel(string text, Image icon, bool link = false)
        {
            int height = 30;
            int txtWidth = 400;
            PictureBox picture = new PictureBox
            {
                Image = ImageExtensions.ApplyColorTint(icon, Theme.TextColor),
                SizeMode = PictureBoxSizeMode.Zoom,
                Width = height,
                Height = height,
            };

            Control label;
            if (link)
            {
                label = new LinkLabel
                {
                    Text = text,
                    ForeColor = Theme.GlareColor,
                    LinkColor = Theme.GlareColor,
                    Width = txtWidth - height,
                    Height = height,
                    Left = height,
                    Font = Theme.MediumFont(false)
                };
                label.Click += (a, b) => Process.Start(text);
            } else
            {
                label = new Label
                {
                    Text = text,
                    ForeColor = Theme.GlareColor,
                    Width = txtWidth - height,
                    Height = height,
                    Left = height,
                    Font = Theme.MediumFont(false)
                };
            }

            Panel panel = new Panel
            {
                Width = txtWidth,
                Height = height,
                Margin = new Padding(20, 5, 5, 5),
                Controls = { picture, label },
            };
            return panel;
        }

        private void aboutButton(object sender, EventArgs e)
        {
            mainUi.Controls.Clear();
            mainUi.Controls.Add(aboutLabel);
            // Fixes the label's height to its wrapped size before the centring helpers measure it.
            aboutLabel.MinimumSize = aboutLabel.GetPreferredSize(aboutLabel.MaximumSize);
            LayoutHelpers.CenterFirstVertically(mainUi, null);
            LayoutHelpers.CenterFirstHorizontally(mainUi, null);
        }

        private void accountButton(object sender, EventArgs evt)
        {
            mainUi.Controls.Clear();
            // Built on first use; mainUi must already exist because the page's widths derive from
            // it.
            if (accountUi == null)
            {
                accountUi = buildAccountUi();
            }
            mainUi.Controls.Add(accountUi);
        }

        private void contactButton(object sender, EventArgs e)
        {
            mainUi.Controls.Clear();
            mainUi.Controls.Clear();
            if (contactUi == null)
            {
                contactUi = buildContactUi();
            }
            mainUi.Controls.Add(contactUi);
        }


        /// <summary>
        /// Disables sending until a response or error handler runs; the raw, untrimmed text is
        /// sent, with no empty-message check.
        /// </summary>
        private void sendMessage(TextField tboxMessage)
        {
            string message = tboxMessage.GetInnerText();
            contactBtn.Enabled = false;
            AlvoToApi.NotifyUser(AppConfig.GetCurrentUser(), message, this, null);
        }

        public void ShowSupportForm()
        {
            // The form is not kept in a field; ShowDialog blocks until the user closes it.
            new Form
            {
                Width = pnlWidth,
                Height = pnlHeight,
                FormBorderStyle = FormBorderStyle.FixedSingle,
                MaximizeBox = false,
                StartPosition = FormStartPosition.CenterScreen,
                BackColor = Theme.QuaternaryColor,
                ShowInTaskbar = true,
                Icon = AppConfig.GetIcon(),
                Text = StringTable.imy(),
                Controls = { buildMainPanel() },
            }.ShowDialog();
        }

        /// <summary>
        /// Parses the response, re-enables sending and clears the message only on success; in both
        /// cases it shows the parsed display text.
        /// </summary>
        public void HandleResponse(string response, object state)
        {
            JsonResponse result = new JsonResponse(response);
            contactBtn.Enabled = true;
            if (result.Success)
            {
                userContactMessage.InnerTextBox().Text = StringTable.GetString0();
            }
            ControlFactory.ShowMessage(result.BuildDisplayText(), StringTable.jgh());
        }

        /// <summary>
        /// Re-enables the button and shows a fixed error message; the response text is not used.
        /// </summary>
        public void HandleError(string response, object state)
        {
            contactBtn.Enabled = true;
            ControlFactory.ShowMessage(StringTable.jfb(), StringTable.jgh());
        }
    }
}
