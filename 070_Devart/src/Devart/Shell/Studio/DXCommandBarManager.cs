/*
 * Creates and lays out DevExpress-backed command bars and keeps their controls refreshed.
 * Initialize takes the BarManager from the main form service and subscribes to Application.Idle,
 * or creates a standalone manager with no menu animation when there is no main form. On idle,
 * controls are refreshed when the main window is enabled and the timer since the last refresh
 * exceeds 0.3. CreateCommandBar picks the concrete bar class by type and adds it to List.
 * UpdatePopupCommandBarsVisibility docks popup bars in rows grouped by priority and then decides
 * their final visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.Utils;

using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Studio;

namespace Devart.Shell.Studio
{
	internal class DXCommandBarManager : CommandBarManager
	{
		private IMainForm mainForm;
		/// <summary>
		/// Timer start value from MiscUtils.StartTiming, read by FinishTiming to throttle idle
		/// refreshes.
		/// </summary>
		private long tickHandlerCount;

		public DXCommandBarManager()
		{
		}

		public override void Unload()
		{
			// Initialize subscribes only when a main form exists, so unsubscribing follows the
			// same condition.
			if (mainForm != null)
				Application.Idle -= new EventHandler(Application_Idle);

			base.Unload();
		}


		public override void UpdateControls()
		{
			base.UpdateControls();

			// A set, so a control linked from several bars is updated once.
			HashSet<DXBarControl> commandsToUpdate = new HashSet<DXBarControl>();
			foreach (Bar toolBar in this.barManager.Bars)
			{
				// Only visible bars that allow deletion and carry no Tag are scanned.
				if (toolBar.Visible && toolBar.OptionsBar.AllowDelete && toolBar.Tag == null)
					foreach (BarItemLink link in toolBar.ItemLinks)
					{
						DXBarControl barControl = link.Item.Tag as DXBarControl;
						if (barControl != null)
							commandsToUpdate.Add(barControl);
					}
			}

			foreach (DXBarControl barControl in commandsToUpdate)
			{
				((ICommandTarget)ServiceManager.Commands).UpdateCommand(barControl.Command, null);
				barControl.UpdateState(false);
			}
		}

		internal void UpdatePopupCommandBarsVisibility()
		{
			// BeginUpdate with EndUpdate in finally batches the docking changes, even on failure.
			barManager.BeginUpdate();
			try
			{
				// The main menu is pinned to row 0; popup rows start at 1.
				barManager.MainMenu.DockRow = 0;
				barManager.MainMenu.ApplyDockRowCol();

				ArrayList visibleCommandBars = new ArrayList();

				for (int index = 0; index < Count; index++)
					if (this[index] is DXPopupCommandBar)
					{
						DXPopupCommandBar popupCommandBar = this[index] as DXPopupCommandBar;
						// Every popup bar is first made enabled and visible so it takes part in
						// docking.
						popupCommandBar.Visibility = Visibility.Enabled;
						popupCommandBar.Visible = true;
						visibleCommandBars.Add(popupCommandBar);
					}


				visibleCommandBars.Sort(new DXPopupCommandBarComparer());

				int curRow = 0;
				int curCol = 0;
				int flag = -1;

				foreach (DXPopupCommandBar popupCommandBar in visibleCommandBars)
				{
					// Family = priority / 100 + 1. Priorities 150 and 199 both give 2 and share a
					// row at columns 0 and 1; 210 gives 3 and opens a new row. flag starts at -1,
					// so the first bar always opens row 1.
					int toolBarPriorityFamily = popupCommandBar.GetPriority() / 100 + 1;

					if (toolBarPriorityFamily != flag)
					{
						flag = toolBarPriorityFamily;
						curRow++;
						curCol = 0;
					}


                    Bar nativePopupCommandBar = (Bar)popupCommandBar.NativeItem;
					((IDockableObject)nativePopupCommandBar).BarControl = null;
					nativePopupCommandBar.DockRow = curRow;
					nativePopupCommandBar.DockCol = curCol++;
                    // Zero offset packs bars against the left edge in column order.
                    nativePopupCommandBar.Offset = 0;
                    nativePopupCommandBar.DockStyle = BarDockStyle.Top;
					nativePopupCommandBar.ApplyDockRowCol();
				}

				foreach (DXPopupCommandBar popupCommandBar in visibleCommandBars)
				{
					// Top toolbars stay visible; the others show only when the UI context enables
					// them.
					popupCommandBar.Visible = popupCommandBar.TopToolbar() || (ToolWindowUIContext.IsCommandBarActuallyEnabled(popupCommandBar));
				}
			}
			finally
			{
				barManager.EndUpdate();
			}
		}

		protected override void Initialize()
		{
			base.Initialize();

			this.mainForm = ServiceManager.GetService<IMainForm>();
			if (mainForm != null)
			{
				this.barManager = GetNativeBarManager(mainForm);
				Application.Idle += new EventHandler(Application_Idle);
			}
			else
			{
				barManager = new BarManager();
				barManager.MenuAnimationType = AnimationType.None;
			}
		}

		protected override ICommandBar CreateCommandBar(CommandBarType type, string name, string caption, ICommand defaultCommand, string topToolbarName, int topToolbarPriority, Guid parentNodeId, ICommandBar parentCommandBar, bool visible)
		{
			ICommandBar bar = null;

			try
			{
				switch (type)
				{
					case CommandBarType.Popup:
						// The visible argument becomes the popup bar's topToolbar flag.
						bar = new DXPopupCommandBar(barManager, name, caption, topToolbarPriority, parentNodeId, visible);
						break;
					case CommandBarType.Toolbar:
						if (string.IsNullOrEmpty(topToolbarName))
						{
							bar = new DXToolbarCommandBar(barManager, name, caption, parentNodeId);
						}
						else
						{
							ICommandBar parentBar = this[topToolbarName];
							// An unknown parent name returns null without adding anything to List.
							if (parentBar == null)
								return null;
							
							bar = new DXPopupToolbarCommandBar(barManager, parentBar, name, caption, topToolbarPriority, defaultCommand, parentNodeId);
						}

						bar.Visible = visible;
						break;
					case CommandBarType.ContextMenu:
						bar = new DXContextCommandBar(barManager, name, parentNodeId);
						break;
					case CommandBarType.Dropdown:
						bar = new DXDropdownCommandBar(barManager, name, parentNodeId, defaultCommand as IListCommand);
						break;
					default:
						break;
				}
				this.List.Add(bar);
			}
			catch (OperationCanceledException)
			{
			}
			return bar;
		}

		protected override ICommandBarControl CreateCommandControl(CommandBarControlType controlType, ICommand command, string parentCommandBarName, int id, int width, bool labelVisible, ICommandBar parentCommandBar)
		{
			// An explicit parent bar wins; otherwise the bar is looked up by name, and null is
			// returned if neither finds one.
			if (parentCommandBar == null)
				parentCommandBar = this[parentCommandBarName];
			if (parentCommandBar == null)
				return null;

			ICommandBarControl state = parentCommandBar.AddControl(command, controlType, id);
			state.CaptionVisible = labelVisible;

			// Width applies only to combo-box controls.
			if (state is ICommandBarComboBox)
				(state as ICommandBarComboBox).Width = width;

			return state;
		}

		protected override void AttachCommandBarToControl(ICommandBar commandBar, ICommandBarControl control)
		{
			// Only DropDown, MRU or Gallery DXCommandBarControl instances are attached, and only
			// to DX dropdown or context-menu bars.
			if ((control.Type == CommandBarControlType.DropDown
				|| control.Type == CommandBarControlType.MRU
				|| control.Type == CommandBarControlType.Gallery)
				&& (commandBar.Type == CommandBarType.Dropdown
				|| commandBar.Type == CommandBarType.ContextMenu)
				&& control is DXCommandBarControl
				&& ((commandBar is DXContextCommandBar) || (commandBar is DXDropdownCommandBar)))
				((DXCommandBarControl)control).AttachCommandBar(commandBar);
		}

		/// <summary>
		/// Popup bars are enumerated through their hidden toolbar's links; other bars use the base
		/// enumeration.
		/// </summary>
		protected override IEnumerable EnumerateControls(CommandBarBase it)
		{
			DXPopupCommandBar popupCommandBar = it as DXPopupCommandBar;
			if (popupCommandBar == null)
				return EnumerateCommandBarControls(it);
			return EnumerateControls(popupCommandBar.GetFakeToolBar());
		}

		private IEnumerable EnumerateControls(Bar toolBar)
		{
			for (int index = toolBar.ItemLinks.Count - 1; index >= 0; --index)
			{
				// Links are yielded last to first, with null for an item whose Tag is not a
				// DXBarControl.
				DXBarControl barControl = toolBar.ItemLinks[index].Item.Tag as DXBarControl;
				yield return barControl;
			}
		}

		private void Application_Idle(object sender, EventArgs e)
		{
			// Nothing runs until the main window handle exists.
			if (!mainForm.IsHandleCreated)
				return;

			try
			{
				if (Devart.Common.UnsafeNativeMethods.IsWindowEnabled(mainForm.Handle) && MiscUtils.FinishTiming(tickHandlerCount) > 0.3)
				{
					// The timer restarts before UpdateControls, so the interval is measured
					// between refresh starts.
					tickHandlerCount = MiscUtils.StartTiming();
					UpdateControls();
				}
			}
			catch (Exception exception)
			{
				// Errors go to ServiceManager.HandleException instead of escaping the idle event.
				ServiceManager.HandleException(this, exception);
			}
		}
	}
}
