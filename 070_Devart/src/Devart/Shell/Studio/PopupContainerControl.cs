/*
 * Presents a list command as a one-control popup instead of a toolbar, plus a collection that
 * keeps bar controls sorted by Position. Before showing, the bar has the command service update
 * the list command with item filling switched on. It cancels the popup unless the command is
 * enabled and visible. Picking an item passes its index to the command, closes the popup, then
 * runs the base invocation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraBars;
using Devart.Shell;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Devart.Shell.Studio
{
	internal class ListPopupCommandBar : CommandBarBase
	{
		private PopupControlContainer popupContainer;
		private IListCommand listCommand;

		public ListPopupCommandBar(BarManager barManager, string name, Guid guid, IListCommand command) : base(barManager, CommandBarType.Bar, name, name, guid)
		{
			listCommand = command;
		}
		/// <summary>
		/// True only while the popup container exists and is shown; assignments are ignored.
		/// </summary>
		public override bool Visible
		{
			get
			{
				return popupContainer != null && popupContainer.Visible;
			}
			set
			{
			}
		}
		public override ICommandBarControl AddControl(ICommand command, CommandBarControlType type, int position)
		{
			throw new NotSupportedException();
		}
		public override CommandStatus InvokeCommand(ICommandBarControl control)
		{
			// The index is stored before hiding and base invocation so the command acts on the
			// user's choice.
			this.listCommand.SelectedIndex = (control as ListCommandBarControl).SelectedIndex;
			this.popupContainer.HidePopup();
			return base.InvokeCommand(control);
		}
		protected override void CreateNativeItem()
		{
			popupContainer = new PopupControlContainer();
			this.popupContainer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			ListCommandBarControl popupEdit = new ListCommandBarControl(this, CommandBarControlType.PopupEdit, this.listCommand);
			popupContainer.Controls.Add(popupEdit.GetControl());
			// This list control is the only entry added here, which OnBeforePopup reads back at
			// index 0.
			BarControls.Add(popupEdit);
			if(listCommand != null)
			{
				listCommand.AddControl(popupEdit);
			}
			NativeControl = this.popupContainer;
		}

		public override void OnBeforePopup(ref bool cancel)
		{
			if(this.listCommand != null)
			{
				this.listCommand.FillItems = true;
				try
				{
					CommandStatus status = ServiceManager.Commands.UpdateCommand(this.listCommand, null);
					cancel = status != CommandStatus.Enabled || !this.listCommand.Visible;
				}
				finally
				{
					// FillItems is reset even if the update throws.
					this.listCommand.FillItems = false;
				}
			}
			if(!cancel && this.NativeItem != null)
			{
				((ListCommandBarControl)this.BarControls[0]).RefreshItems();
			}
		}
	}
	
	internal class CommandBarControlCollection : CollectionBase, ICommandBarControlCollection
	{
		public ICommandBarControl this [int index]
		{
			get
			{
				if(index < 0 || index >= List.Count)
				{
					// Out-of-range indexes yield null rather than an exception, which Add's loop
					// never reaches.
					return null;
				}
				return (ICommandBarControl)List[index];
			}
		}
		#region ICommandBarControlCollection

		internal void Add(ICommandBarControl item)
		{
			int index = 0;
			// Skips past equal positions, so ties keep arrival order: positions 1,3,3 plus a new 3
			// inserts at index 3.
			while (index < List.Count && item.Position >= this[index].Position)
			{
				index++;
			}
			this.List.Insert(index, item);
		}
		internal void Remove(ICommandBarControl item)
		{
			this.List.Remove(item);
		}
		internal int IndexOf(ICommandBarControl item)
		{
			return this.List.IndexOf(item);
		}
		#endregion
	}
}
