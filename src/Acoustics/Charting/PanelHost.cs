/*
 * Pairs a menu panel with a content panel and tracks the current ScreenBase. SetCurrentView calls
 * OnDeactivated on the previous screen before storing the new one.
 */
using System.Windows.Forms;

namespace Acoustics.Charting
{
	class PanelHost
	{
		
		public PanelHost Parent;
		private Control contentPanel;
		private Control menuPanel;
		
		private HomeMenu menu;
		
		private ScreenBase currentView;
		
		public Control ContentPanel
		{
			get
			{
				return contentPanel;
			}
		}
		
		public Control MenuPanel
		{
			get
			{
				return menuPanel;
			}
		}
		
		public HomeMenu Menu
		{
			get
			{
				return menu;
			}
		}
		
		public PanelHost(Control menuControl, Control contentControl)
		{
			contentPanel = contentControl;
			menuPanel = menuControl;
			menu = new HomeMenu(this);
		}
		
		/// <summary>
		/// This form sets no content panel and creates no HomeMenu, so ContentPanel and Menu return
		/// null for such a host.
		/// </summary>
		public PanelHost(Control menuControl)
		{
			menuPanel = menuControl;
		}
		
		public void SetCurrentView(ScreenBase view)
		{
			if ((currentView != null))
			{
				currentView.OnDeactivated();
			}
			currentView = view;
		}

	}
}
