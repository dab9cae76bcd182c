/*
 * Main application window: a menu panel on top and a content panel below, both handed to a
 * PanelHost that builds the HomeMenu and hosts a HomeScreen. Menu clicks open the home screen, the
 * account dialog, the support form or the user drop-down. Logging out stores user id 0, opens the
 * login form and hides this window until LoginSuccess shows it again; cancelling login closes the
 * window. Activating and deactivating the window switch the home screen's animation on and off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using App.Text;
using Controls;

namespace Acoustics.Charting
{
	public class MainForm: Form
	{
		private Panel _menuPanel;
		private Panel _contentPanel;
		private PanelHost _frameControlManager;
		private HomeScreen _nUnitLogin;
		private UserMenuControl _menuTitle;
		private Timer _profileToastTimer;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The panels start at small sizes and are sized by the LayoutHelpers call and the Resize
		/// handlers attached below.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();
			
			BackColor = Theme.PrimaryColor;
			Padding = new Padding(0);
			Icon = AppConfig.GetIcon();
			
			//Menu
			_menuPanel = new Panel()
			{
				Width = 10, Height = SideMenu.GetMenuHeight(), Top = 0, Left = 0, Margin = new Padding(0), Padding = new Padding(0), BackColor = Theme.DarkPrimaryColor
			};
			
			//Frame
			_contentPanel = new Panel()
			{
				Width = 20, Height = 10, Left = 0, Top = 0, Margin = new Padding(0), Padding = new Padding(0), BackColor = Theme.PrimaryColor
			};
			
			//Profile toast
			_profileToastTimer = new Timer()
			{
				Interval = 3000
			};
			// LoginSuccessfully enables the 3000 ms timer, and its first Tick disables it again,
			// so it fires once, three seconds after a login.
			_profileToastTimer.Tick += new EventHandler(ProfileToastTimerTick);
			
			// The menu panel is added before the content panel, and both are added before the
			// vertical layout call.
			Controls.Add(_menuPanel);
			Controls.Add(_contentPanel);
			
			LayoutHelpers.LayoutChildrenVertically(this);
			
			Resize += new EventHandler(LayoutHelpers.StretchChildWidths);
			Resize += new EventHandler(LayoutHelpers.FitHeightToRemaining);

			_menuPanel.Resize += new EventHandler(LayoutHelpers.StretchChildWidths);

			_contentPanel.Resize += new EventHandler(LayoutHelpers.StretchChildWidths);
			_contentPanel.Resize += new EventHandler(LayoutHelpers.FitHeightToRemaining);
			
			_frameControlManager = new PanelHost(_contentPanel, _menuPanel);
			
			_nUnitLogin = new HomeScreen(_frameControlManager, ScreenBase.CreateSlideTransition(1));
			
			_nUnitLogin.Open();
			
			_menuTitle = new UserMenuControl(new EventHandler(LoginSuccessfully), new EventHandler(LogoutSuccessfully));
			
			// Runs after PanelHost has created the menu. The activate handler is attached only
			// when IsGuestSession is false, the same case in which HomeMenu lays out that entry.
			BindMenuItems();
		}
		
		private void ProfileToastTimerTick(object sender, EventArgs e)
		{
			_profileToastTimer.Enabled = false;
		}
		
		private void BindMenuItems()
		{
			_frameControlManager.Menu.HomeItem.AddClickHandler(new EventHandler(HomeItemClick));
			_frameControlManager.Menu.UserItem.AddClickHandler(new EventHandler(UserItemClick));
			_frameControlManager.Menu.HelpItem.AddClickHandler(new EventHandler(HelpItemClick));
			if (!AppConfig.IsGuestSession())
			{
				_frameControlManager.Menu.ActivateItem.AddClickHandler(new EventHandler(ActivateItemClick));
			}
		}
		
		private void ActivateItemClick(object sender, EventArgs e)
		{
			AccountDialog accountDialog = new AccountDialog();
			accountDialog.ShowAccountForm();
		}

		private void HelpItemClick(object sender, EventArgs e)
		{
			SupportForm supportForm = new SupportForm();
			supportForm.ShowSupportForm();
		}

		/// <summary>
		/// Stores 0 rather than -1, so GetUserId returns 0 without rereading preferences, and the
		/// next start goes to login. The login form's callbacks close this window on cancel or show
		/// it again on success.
		/// </summary>
		private void LogoutSuccessfully(object sender, EventArgs e)
		{
			AppConfig.SetUserId(0);
			_nUnitLogin.Open();
			LoginForm loginForm = new LoginForm(new EventHandler(LoginCancel), new EventHandler(LoginSuccess));
			loginForm.Show();
			_nUnitLogin.ResetScreens();
			this.Hide();
		}

		/// <summary>
		/// Looks up the user by the cached id, puts the display name on the user entry and starts
		/// the one-shot timer.
		/// </summary>
		private void LoginSuccessfully(object sender, EventArgs e)
		{
			TELNOTIA.User user = AppConfig.GetCurrentUser();
			_frameControlManager.Menu.UserItem.SetText(user.GetDisplayName());
			_frameControlManager.Menu.UserItem.Refresh();
			if (_profileToastTimer != null)
			{
				_profileToastTimer.Enabled = true;
			}
		}

		private void MobileMenu_Load(object sender, EventArgs e)
		{
			Text = AppConfig.ApplicationTitle;
		}

		/// <summary>
		/// Disposes the timer and deactivates the home screen when the window closes.
		/// </summary>
		private void MobileMenu_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (_profileToastTimer != null)
			{
				_profileToastTimer.Dispose();
			}
			_nUnitLogin.OnDeactivated();
		}

		/// <summary>
		/// Turns the animation back on only when the home screen reports itself active.
		/// </summary>
		private void ShowTitle(object sender, EventArgs e)
		{
			if (_nUnitLogin.IsActive())
			{
				_nUnitLogin.SetAnimating(true);
			}
		}

		private void HideTitle(object sender, EventArgs e)
		{
			_nUnitLogin.SetAnimating(false);
		}

		private void MobileMenu_Shown(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Runs on every visibility change, but notifies the user menu only when the form becomes
		/// visible, for example when LoginSuccess shows it again after a logout.
		/// </summary>
		private void MobileMenu_VisibleChanged(object sender, EventArgs e)
		{
			if (!Visible){
				return;
			}
			_menuTitle.NotifyVerified();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(884, 661);
			this.Icon = AppConfig.GetIcon();
			this.MinimumSize = new System.Drawing.Size(880, 600);
			this.Name = StringTable.GetString504();
			this.Text = StringTable.GetString505();
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Activated += new System.EventHandler(this.ShowTitle);
			this.Deactivate += new System.EventHandler(this.HideTitle);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MobileMenu_FormClosing);
			this.Load += new System.EventHandler(this.MobileMenu_Load);
			this.Shown += new System.EventHandler(this.MobileMenu_Shown);
			this.VisibleChanged += new System.EventHandler(this.MobileMenu_VisibleChanged);
			this.ResumeLayout(false);

		}

		private void HomeItemClick(object sender, EventArgs e)
		{
			_nUnitLogin.Open();
		}

		/// <summary>
		/// Drops the user menu from the bottom-left corner of the user entry's control, in that
		/// control's coordinates.
		/// </summary>
		private void UserItemClick(object sender, EventArgs e)
		{
			Control anchor = _frameControlManager.Menu.UserItem.GetControl();
			Rectangle bounds = anchor.ClientRectangle;
			_menuTitle.Menu.Show(anchor, new Point(bounds.Left, bounds.Bottom));
		}

		private void LoginCancel(object sender, EventArgs e)
		{
			Close();
		}

		private void LoginSuccess(object sender, EventArgs e)
		{
			base.Show();
		}
	}
}
