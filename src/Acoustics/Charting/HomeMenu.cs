/*
 * Builds and owns the menu bar for a PanelHost. The constructor creates seven entries, lays out
 * all of them except the notification entry in a SideMenu, and adds the menu's control to the
 * host's ContentPanel. Entries are also stored under string keys, so callers can fetch one with
 * GetItem or hide a chosen set with ApplyVisibility. The home and blank entries start hidden. The
 * activate entry is laid out only when AppConfig.IsGuestSession returns false, so AppConfig must
 * be initialized before construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Lib;
using App.Text;

namespace Acoustics.Charting
{
	class HomeMenu
	{
		public const string HomeKey = "home";
		public const string MenuTitleKey = "menu_title";
		public const string ProductNameKey = "product_name";
		public const string ActivateKey = "activate";
		public const string NotifyKey = "notify";
		public const string UserKey = "user";
		public const string HelpKey = "help";
		private PanelHost host;
		private SideMenu menu;
		
		IMenuEntry logoItem;
		
		IMenuEntry activateItem;
		
		IMenuEntry notificationItem;
		
		IMenuEntry userItem;
		
		IMenuEntry helpItem;
		IMenuEntry homeItem;
		IMenuEntry blankItem;
		
		private Dictionary<string, IMenuEntry> items;
		
		public IMenuEntry LogoItem
		{
			get
			{
				return logoItem;
			}
		}
		
		public IMenuEntry ActivateItem
		{
			get
			{
				return activateItem;
			}
		}
		
		public IMenuEntry NotificationItem
		{
			get
			{
				return notificationItem;
			}
		}
		
		public IMenuEntry UserItem
		{
			get
			{
				return userItem;
			}
		}
		
		public IMenuEntry HelpItem
		{
			get
			{
				return helpItem;
			}
		}
		
		public IMenuEntry HomeItem
		{
			get
			{
				return homeItem;
			}
		}
		
		public IMenuEntry BlankItem
		{
			get
			{
				return blankItem;
			}
		}
		
		/// <summary>
		/// episode.ContentPanel must already be set. Only the two-argument PanelHost constructor
		/// sets it, and that constructor is the one that creates HomeMenu.
		/// </summary>
		public HomeMenu(PanelHost episode)
		{
			this.host = episode;

			Color menuColor = Theme.DarkPrimaryColor;
			
			menu = new SideMenu(menuColor);
			
			this.blankItem = ControlFactory.CreateAltItem(StringTable.GetString0(), null, ItemAlignment.Left, StringTable.GetString0());
			this.homeItem = ControlFactory.CreateItem(StringTable.GetString0(), ScienceVirtualLab.Properties.Resources.home, ItemAlignment.Left, StringTable.GetString0());
			this.blankItem.SetVisible(false);
			this.homeItem.SetVisible(false);

			this.logoItem = ControlFactory.CreateAltItem(AppConfig.ProductName, ScienceVirtualLab.Properties.Resources.logo_no_bg, ItemAlignment.Left, StringTable.GetString0());

			// The activate entry uses the warm theme colour for both normal and hover states, with
			// a width between 200 and 250, and Refresh is called after these settings.
			this.activateItem = ControlFactory.CreateItem(StringTable.GetString463(), ScienceVirtualLab.Properties.Resources.activate, ItemAlignment.Center, StringTable.GetString0());
			this.activateItem.SetBackColor(Theme.WarmColor);
			this.activateItem.SetHoverColor(Theme.WarmColor);
			this.activateItem.SetMaximumWidth(250);
			this.activateItem.SetMinimumWidth(200);
			this.activateItem.Refresh();

			this.notificationItem = ControlFactory.CreateItem(StringTable.GetString0(), ScienceVirtualLab.Properties.Resources.notification, ItemAlignment.Right, StringTable.GetString490());

			this.userItem = ControlFactory.CreateItem(StringTable.GetString491(), ScienceVirtualLab.Properties.Resources.user, ItemAlignment.Right, StringTable.GetString492());

			this.helpItem = ControlFactory.CreateItem(StringTable.GetString0(), ScienceVirtualLab.Properties.Resources.help, ItemAlignment.Right, StringTable.GetString493());

			// BuildMenu fills the SideMenu before its control is added to the panel.
			BuildMenu();
			episode.ContentPanel.Controls.Add(menu.GetControl());
			
			items = new Dictionary<string, IMenuEntry>();
			items.Add(StringTable.GetString494(), homeItem);
			items.Add(StringTable.GetString495(), blankItem);
			items.Add(StringTable.GetString263(), logoItem);
			items.Add(StringTable.GetString496(), activateItem);
			items.Add(StringTable.GetString497(), notificationItem);
			items.Add(StringTable.GetString498(), userItem);
			items.Add(StringTable.GetString499(), helpItem);
		  
		}
		
		/// <summary>
		/// Clears the menu before re-adding entries, so calling it again does not duplicate them.
		/// The activate entry is skipped when IsGuestSession returns true.
		/// </summary>
		private void BuildMenu()
		{
			menu.Clear();
			menu.AddEntry(this.homeItem);
			menu.AddEntry(this.blankItem);
			menu.AddEntry(this.logoItem);

			if (!AppConfig.IsGuestSession())
			{
				menu.AddEntry(this.activateItem);
			}

			menu.AddEntry(this.userItem);
			menu.AddEntry(this.helpItem);
			menu.LayoutItems();
			
		}

		/// <summary>
		/// Throws KeyNotFoundException for a key that was not registered in the constructor.
		/// </summary>
		public IMenuEntry GetItem(string key)
		{
			return items[key];
		}
		
		/// <summary>
		/// Converts the array to a list; a null array stays null.
		/// </summary>
		public void ApplyVisibility(string[] keys)
		{
			List<string> keyList;
			if ((keys == null))
			{
				keyList = null;
			}
			else
			{
				keyList = keys.ToList();
			}
			ApplyVisibility(keyList);
		}

		/// <summary>
		/// The list names the entries to hide, and every other registered entry is shown. A null or
		/// empty list therefore shows all seven, including home and blank, which start hidden. For
		/// example, passing only the home key hides home and shows the other six.
		/// </summary>
		public void ApplyVisibility(List<string> keyList = null)
		{
			foreach (var key in items.Keys)
			{
				IMenuEntry item = items[key];
				if ((keyList != null) && (keyList.Contains(key)))
				{
					item.SetVisible(false);
				}
				else
				{
					item.SetVisible(true);
				}
			}
		}
	}
}
