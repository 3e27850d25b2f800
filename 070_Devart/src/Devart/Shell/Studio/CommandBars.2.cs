/*
 * Command-bar classes backed by DevExpress Bar objects. DXPopupCommandBar keeps its item links,
 * name, caption and visibility on a hidden top-docked Bar (fakeToolBar) and puts every item it
 * creates into a bar-manager category found or added by caption. Visibility changes that come from
 * outside its own Visible setter recompute its Visibility state. DXPopupCommandBarComparer orders
 * popup bars by priority for the manager's row layout. DXToolbarCommandBar builds a locked,
 * whole-row top bar, installs it as the manager's MainMenu and detaches it again in ClearLinks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.Utils;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Frames;

using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Studio;

namespace Devart.Shell.Studio
{
	internal sealed class DXPopupCommandBar : DXCommandBar
	{
		/// <summary>
		/// Category looked up by caption, so popup bars with the same caption share one category.
		/// </summary>
		private BarManagerCategory barCategory;
		/// <summary>
		/// Used by DXPopupCommandBarComparer and by the manager, which groups bars into rows by
		/// Priority / 100.
		/// </summary>
		private int Priority;
		/// <summary>
		/// Comes from the manager's visible argument; a true value keeps the bar shown after layout
		/// whatever the UI context says.
		/// </summary>
		private bool topToolbar;
		private Bar fakeToolBar;
		/// <summary>
		/// True only while the Visible setter is changing fakeToolBar.Visible, so
		/// tooltBar_VisibleChanged skips UpdateVisibility for that change.
		/// </summary>
		private bool isPopupVisibility;

		public DXPopupCommandBar(BarManager barManager, string name, string caption, int priority, Guid parentNodeId, bool topToolbar)
			: base(barManager, CommandBarType.Popup, name, caption, parentNodeId)
		{
			this.Priority = priority;
			this.topToolbar = topToolbar;
			fakeToolBar = new Bar(barManager, name);
			fakeToolBar.Text = caption;
			fakeToolBar.Visible = false;
			fakeToolBar.DockStyle = BarDockStyle.Top;
			// Changes made to the bar by anything other than the Visible setter still refresh
			// Visibility through this handler.
			fakeToolBar.VisibleChanged += new EventHandler(tooltBar_VisibleChanged);
			// Categories are keyed by caption: reuse an existing one rather than adding a
			// duplicate.
			if (barManager.Categories.IndexOf(caption) < 0)
				barCategory = barManager.Categories.Add(caption);
			else
				barCategory = barManager.Categories[caption];
			this.nativeBarManager = fakeToolBar;
		}

		internal int GetPriority()
		{
			return Priority;
		}

		internal bool TopToolbar()
		{
			return topToolbar;
		}

		internal Bar GetFakeToolBar()
		{
			return fakeToolBar;
		}

		/// <summary>
		/// Not visible gives Hidden; visible gives Enabled or Disabled depending on whether the UI
		/// context reports the bar as actually enabled.
		/// </summary>
		public static void UpdateVisibility(ICommandBar state)
		{
			if (!state.Visible) 
			{
				state.Visibility = Visibility.Hidden;
				return;
			}

			state.Visibility = ToolWindowUIContext.IsCommandBarActuallyEnabled(state) ? Visibility.Enabled : Visibility.Disabled;
		}

		void tooltBar_VisibleChanged(object sender, EventArgs e)
		{
			if (!isPopupVisibility)
				UpdateVisibility(this);
		}

		/// <summary>
		/// TextBox, ComboBox and ComboTextBox become DXCommandBarPopup, Separator becomes
		/// DXCommandBarSeparator, and Command, Gallery, DropDown and MRU share DXCommandBarControl.
		/// Any other type throws ArgumentException before a control exists.
		/// </summary>
		protected override DXBarControl CreateBarControl(ICommand command, CommandBarControlType controlType, int id)
		{
			DXBarControl barControl = null;
			switch (controlType)
			{
				case CommandBarControlType.TextBox:
				case CommandBarControlType.ComboBox:
				case CommandBarControlType.ComboTextBox:
					barControl = new DXCommandBarPopup(this, controlType, command, id);
					break;
				case CommandBarControlType.Separator:
					barControl = new DXCommandBarSeparator(this, controlType, command, id);
					break;
				case CommandBarControlType.Command:
				case CommandBarControlType.Gallery:
				case CommandBarControlType.DropDown:
				case CommandBarControlType.MRU:
					barControl = new DXCommandBarControl(this, controlType, command, id);
					break;
				default:

					throw new ArgumentException(string.Format(
							CultureInfo.CurrentCulture, 
							"Controls of type '{0}' are not supported.",
							controlType.ToString()));
			}

			barControl.BarItem.Category = this.barCategory;

			return barControl;
		}

		protected override void ClearLinks()
		{
			this.fakeToolBar.ClearLinks();
		}

		public override void UpdateControls()
		{
			// Walks the links from last to first; an item whose Tag is not a DXBarControl is
			// passed on as null.
			for (int i = this.fakeToolBar.ItemLinks.Count - 1; i >= 0; i--)
				UpdateControlState(this.fakeToolBar.ItemLinks[i].Item.Tag as DXBarControl);
		}

		public override string Name
		{
			get { return this.fakeToolBar.BarName; }
		}

		public override string DisplayName
		{
			get { return this.fakeToolBar.Text; }
		}

		public override bool Visible
		{
			get	{ return this.fakeToolBar.Visible; }
			set
			{
				// Setting the current value again does nothing, so no control refresh happens.
				if (fakeToolBar.Visible != value)
				{
					// The finally block clears the flag even if changing Visible throws, so later
					// external changes are handled again.
					isPopupVisibility = true;
					// Control states are refreshed before hiding, not on show.
					if (!value)
						UpdateControls();
					try
					{
						this.fakeToolBar.Visible = value;
					}
					finally
					{
						isPopupVisibility = false;
					}
				}
			}
		}

		public override LinksInfo LinksPersistInfo
		{
			get { return fakeToolBar.LinksPersistInfo; }
		}

		public override BarItemLinkCollection BarItemLinks
		{
			get { return fakeToolBar.ItemLinks; }
		}
	}

	/// <summary>
	/// Orders DXPopupCommandBar instances by ascending priority; equal priorities compare as 0.
	/// </summary>
	internal sealed class DXPopupCommandBarComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			DXPopupCommandBar popupCommandBar1 = x as DXPopupCommandBar;
			DXPopupCommandBar popupCommandBar2 = y as DXPopupCommandBar;

			if (popupCommandBar1.GetPriority() < popupCommandBar2.GetPriority())
				return -1;
			if (popupCommandBar1.GetPriority() > popupCommandBar2.GetPriority())
				return 1;
			return 0;
		}
	}

	internal sealed class DXToolbarCommandBar : DXCommandBar
	{
		public DXToolbarCommandBar(BarManager barManager, string name, string caption, Guid parentNodeId)
			: base(barManager, CommandBarType.Toolbar, name, caption, parentNodeId)
		{
			// Options hide the bar's own chrome and block closing and customization; MultiLine and
			// UseWholeRow let items wrap across the full row.
			Bar toolBar = new Bar();

			toolBar.BarName = name;
			toolBar.Text = caption;
			toolBar.BarItemHorzIndent = 7;
			toolBar.DockCol = 0;
			toolBar.DockRow = 0;
			toolBar.DockStyle = BarDockStyle.Top;
			toolBar.OptionsBar.AllowQuickCustomization = false;
			toolBar.OptionsBar.DisableClose = true;
			toolBar.OptionsBar.DisableCustomization = true;
			toolBar.OptionsBar.DrawDragBorder = false;
			toolBar.OptionsBar.Hidden = true;
			toolBar.OptionsBar.MultiLine = true;
			toolBar.OptionsBar.UseWholeRow = true;

            // Scales the width and height of the glyph size the manager currently has, separately,
            // through WinUtils.Scale.
            barManager.Controller.PropertiesBar.DefaultGlyphSize = new Size(
                WinUtils.Scale(barManager.Controller.PropertiesBar.DefaultGlyphSize.Width),
                WinUtils.Scale(barManager.Controller.PropertiesBar.DefaultGlyphSize.Height)
            );
			
			barManager.Bars.Add(toolBar);
			// The toolbar becomes the manager's main menu; ClearLinks sets MainMenu back to null.
			barManager.MainMenu = toolBar;
			this.nativeBarManager = toolBar;
		}

		public override bool Visible
		{
			get { return ((Bar)this.nativeBarManager).Visible; }
			set { ((Bar)this.nativeBarManager).Visible = value; }
		}

		public override LinksInfo LinksPersistInfo
		{
			get { return ((Bar)this.nativeBarManager).LinksPersistInfo; }
		}

		public override BarItemLinkCollection BarItemLinks
		{
			get { return ((Bar)this.nativeBarManager).ItemLinks; }
		}

		/// <summary>
		/// Only Command (DXCommandBarControl) and DropDown (DXMenuButton) are accepted; every other
		/// type throws ArgumentException.
		/// </summary>
		protected override DXBarControl CreateBarControl(ICommand command, CommandBarControlType controlType, int id)
		{
			DXBarControl barControl = null;
			switch (controlType)
			{
				case CommandBarControlType.Command:
					barControl = new DXCommandBarControl(this, controlType, command, id);
					break;
				case CommandBarControlType.DropDown:
					barControl = new DXMenuButton(this, controlType, command, id);
					break;
				default:
						throw new ArgumentException(string.Format(
							CultureInfo.CurrentCulture, 
							"Controls of type '{0}' are not supported.",
							controlType.ToString()));
			}
			return barControl;
		}

		protected override void ClearLinks()
		{
			((Bar)this.nativeBarManager).ClearLinks();
			this.barManager.MainMenu = null;
		}
	}
}
