/*
 * Lets SideMenu treat every menu item alike: it adds each item's control to its panel and places
 * it by GetAlignment, while the setters change the item's look and state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lib;

namespace Acoustics.Charting
{
	/// <summary>
	/// One item of a SideMenu (HoverLabel / InteractiveLabel through LabelBase)
	/// </summary>
	interface IMenuEntry
	{
		void AddClickHandler(EventHandler handler);
		void SetVisible(bool visible);
		void SetText(string text);
		void SetBackColor(Color color);
		void SetHoverColor(Color color);
		void SetMaximumWidth(int width);
		void SetMinimumWidth(int width);
		void SetItemWidth(int width);
		void SetEnabled(bool enabled);
		void Refresh();
		void Redraw();
		Control GetControl();
		ItemAlignment GetAlignment();
	}
}
