/*
 * Builds a fixed-height panel that lays out menu entries in three groups: left-packed, centred and
 * right-packed. Entries are kept in insertion order, which is also their order within each group.
 * The panel's Layout event reruns LayoutItems, so items are repositioned whenever the panel
 * resizes or its controls change.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Lib;

namespace Acoustics.Charting
{
	/// <summary>
	/// Horizontal menu bar: items packed on the left, in the centre and on the right
	/// </summary>
	class SideMenu
	{
		private const int MenuHeight = 50;
		private const int ItemGap = 5;
		private Panel panel;
		private List<IMenuEntry> items;

		public SideMenu(Color color)
		{
			panel = new Panel
			{
				Height = MenuHeight, Margin = new Padding(0), Padding = new Padding(0), BackColor = color
			};
			items = new List<IMenuEntry>();
			panel.Layout += (sender, e) => LayoutItems();
		}

		public static int GetMenuHeight()
		{
			return MenuHeight;
		}

		public void Clear()
		{
			// The list and the panel's controls are cleared together so later layouts do not place
			// items that are gone.
			items.Clear();
			panel.Controls.Clear();
		}

		public void AddEntry(IMenuEntry item)
		{
			items.Add(item);
			panel.Controls.Add(item.GetControl());
		}

		public void LayoutItems()
		{
			// First pass: totals the width of each group's visible items, each with a trailing
			// ItemGap.
			var widths = new Dictionary<ItemAlignment, int> { { ItemAlignment.Left, 0 }, { ItemAlignment.Center, 0 }, { ItemAlignment.Right, 0 } };
			foreach (IMenuEntry item in items)
			{
				if (item.GetControl().Visible)
				{
					widths[item.GetAlignment()] += item.GetControl().Width + ItemGap;
				}
			}
			// Example: panel 500 wide, two centred items 100 and 60 wide give a total of 170, so
			// the group starts at (500 − 170 + 5) / 2 = 167 and ends at 332, leaving 167 and 168
			// on either side.
			var next = new Dictionary<ItemAlignment, int>
			{
				{ ItemAlignment.Left, ItemGap },
				{ ItemAlignment.Center, (panel.Width - widths[ItemAlignment.Center] + ItemGap) / 2 },
				{ ItemAlignment.Right, panel.Width - widths[ItemAlignment.Right] }
			};
			foreach (IMenuEntry item in items)
			{
				Control control = item.GetControl();
				if (!control.Visible)
				{
					continue;
				}
				control.Left = next[item.GetAlignment()];
				// Each item is centred vertically in the 50-pixel bar.
				control.Top = (panel.Height - control.Height) / 2;
				next[item.GetAlignment()] += control.Width + ItemGap;
			}
		}

		public Control GetControl()
		{
			return panel;
		}
	}
}
