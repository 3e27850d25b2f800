/*
 * Wraps DevExpress bar items as command bar controls bound to an ICommand. BarControlBase creates
 * its BarItem on first access through the virtual CreateBarItem. It tracks where the item is
 * placed through either a live BarItemLink or a LinkPersistInfo. UpdateState copies the command's
 * enabled, visible, caption, tooltip and icon state onto the item. CommandBarButton builds a
 * BarButtonItem, forwards clicks to the parent bar and can open an attached command bar as its
 * drop-down. For combo-box buttons, a click in that bar swaps the button's command for the clicked
 * control's command.
 */
using System;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Drawing;
using System.Windows.Forms;

using Shell = Microsoft.VisualStudio.Shell.Interop.SVsShell;
using ShellInterop = Microsoft.VisualStudio.Shell.Interop.IVsShell;
using System.Diagnostics.CodeAnalysis;
using DevExpress.XtraBars;
using Devart.Shell.Utils;
using EnvDTE;
using Thread = System.Threading.Thread;
using Devart.Shell.Controls;
using Devart.Common;
using Font = System.Drawing.Font;

namespace Devart.Shell
{
	#region Bar controls

	internal abstract class BarControlBase : IInternalBarControl
	{
		protected IInternalCommandBar parentBar;
		protected CommandBarControlType type;
		protected ICommand command;
		protected IShortcutTableEntry shortcut;
		protected LinkPersistInfo linkPersistInfo;
		protected BarItemLink barItemLink;
		protected BarItem barItem;
		protected bool executing;
		protected int position = -1;
		protected bool showCaption;

		#region Constructor
		public BarControlBase(IInternalCommandBar parentBar, CommandBarControlType type, ICommand command, int position)
		{
			this.parentBar = parentBar;
			this.type = type;
			this.command = command;
			this.position = position;
		}

		#endregion

		/// <summary>
		/// True once a BarItem exists; unlike IsCreated, it says nothing about whether the item has
		/// been placed on a bar.
		/// </summary>
		internal virtual bool Created
		{
			get 
			{
				return this.barItem != null;
			}
		}

		protected virtual void CreateBarItem()
		{
		}

		#region Properties
		#region ICommandBarControl
		/// <summary>
		/// Caption, Enabled and ToolTip go through the BarItem property, so reading or setting them
		/// creates the item if it does not exist yet.
		/// </summary>
		public virtual string Caption
		{
			get
			{
				return BarItem.Caption;
			}
			set
			{
				BarItem.Caption = value;
			}
		}

		public virtual bool CaptionVisible
		{
			get
			{
				return showCaption;
			}
			set
			{
				if (this.showCaption != value)
				{
					this.showCaption = value;
					// When captions are shown on a menu bar, mnemonic ampersands are dropped, so
					// "&File" becomes "File".
					if (this.showCaption && this.parentBar.Type == CommandBarType.MenuBar)
						this.Caption = this.Caption.Replace("&", "");
				}
			}
		}

		public virtual ICommand Command
		{
			get
			{
				return this.command;
			}
		}

		public virtual bool Enabled
		{
			get
			{
				return BarItem.Enabled;
			}
			set
			{
				BarItem.Enabled = value;
			}
		}

		public virtual int Position
		{
			get
			{
				return this.position;
			}
			set
			{
				throw new InvalidOperationException("Position changing is not allowed.");
			}
		}

		public virtual IShortcutTableEntry Shortcut
		{
			get
			{
				return this.shortcut;
			}
			set
			{
				this.shortcut = value;
				// Before the item exists only the field is stored; afterwards FirstKey and
				// SecondKey are cast to Keys to build the item's two-key shortcut.
				if (this.barItem != null)
				{
					if (this.shortcut != null)
						barItem.ItemShortcut = new BarShortcut((Keys)this.shortcut.FirstKey, (Keys)this.shortcut.SecondKey);
					else
						barItem.ItemShortcut = null;
				}
			}
		}

		public virtual string ToolTip
		{
			get
			{
				return BarItem.Hint;
			}
			set
			{
				BarItem.Hint = value;
			}
		}

		public virtual CommandBarControlType Type
		{
			get
			{
				return this.type;
			}
		}

		public virtual bool Visible
		{
			get
			{
				// The live link takes precedence over the persisted info; with neither, the
				// control reports itself hidden.
				if (barItemLink != null)
					return barItemLink.Visible;
				if (linkPersistInfo != null)
					if (linkPersistInfo.Link != null)
						return linkPersistInfo.Link.Visible;
					else
						return linkPersistInfo.Visible;

				return false;
			}
			set
			{
				if (barItemLink != null)
					barItemLink.Visible = value;
				if (linkPersistInfo != null)
				{
					linkPersistInfo.Visible = value;
					if (linkPersistInfo.Link != null)
						linkPersistInfo.Link.Visible = value;					
				}
			}
		}

		public virtual ICommandBar ParentBar
		{
			get
			{
				return this.parentBar;
			}
		}
		#endregion

		/// <summary>
		/// Counts as created once the control is placed on a bar through a link or persisted link
		/// info; UpdateState does nothing before then.
		/// </summary>
		public virtual bool IsCreated
		{
			get
			{
				return LinkPersistInfo != null || BarItemLink != null;
			}
		}

		public LinkPersistInfo LinkPersistInfo
		{
			get
			{
				return linkPersistInfo;
			}
			set
			{
				linkPersistInfo = value;
			}
		}

		public BarItemLink BarItemLink
		{
			get
			{
				return barItemLink;
			}
			set
			{
				barItemLink = value;
			}
		}

		public BarItem BarItem
		{
			get
			{
				// CreateBarItem is expected to assign the new item through this property's setter.
				if (this.barItem == null)
					CreateBarItem();
				return this.barItem;
			}
			// Names the item after its command as Group.Name, so group "Edit" and name "Copy" give
			// "Edit.Copy", then notifies BarItemCreated listeners.
			set
			{
				this.barItem = value;
				if (this.barItem != null && this.command != null)
					barItem.Name = this.command.Group + "." + command.Name;

				if (BarItemCreated != null)
					BarItemCreated(this, EventArgs.Empty);
			}
		}

		public event EventHandler BarItemCreated;
		#endregion

		public virtual void SetBeginGroup(bool value)
		{
			if (LinkPersistInfo != null)
				LinkPersistInfo.BeginGroup = value;
			else if (BarItemLink != null)
				BarItemLink.BeginGroup = value;
		}
		
		public virtual void PrepareForUpdate()
		{
		}

		public virtual void UpdateState(bool byDefault)
		{
			if (command == null || !IsCreated)
				return;

			this.Enabled = this.command.Enabled;
			this.Visible = this.command.Visible;

			// A default update overwrites icon, caption and tooltip. Otherwise text is refreshed
			// only if the command opts in with UpdateText, and only with non-empty values, so a
			// blank command text keeps the current caption.
			if (byDefault)
			{
				if (BarItem != null)
					this.BarItem.Glyph = this.command.Icon;
				
				string strCaption = this.command.Text;
				if (showCaption && parentBar.Type == CommandBarType.MenuBar)
					strCaption = strCaption.Replace("&", "");

				this.Caption = strCaption;
				this.ToolTip = this.command.ToolTip;
			}
			else
			{
				if ((this.command.Behaviour & CommandControlBehaviours.UpdateText) != 0)
				{
					if (!string.IsNullOrEmpty(this.command.Text))
						this.Caption = this.command.Text;
					if (!string.IsNullOrEmpty(this.command.ToolTip))
						this.ToolTip = this.command.ToolTip;
				}
			}
		}
	}

	internal sealed class CommandBarButton : BarControlBase
	{
		/// <summary>
		/// Bar shown as this button's drop-down; for combo boxes its clicks also change the
		/// button's command.
		/// </summary>
		private IInternalCommandBar attachedCommandBar;
		/// <summary>
		/// The command the button was created with, restored when a swapped-in command becomes
		/// disabled or hidden.
		/// </summary>
		private ICommand originalCommand;

		#region Constructor
		public CommandBarButton(IInternalCommandBar parentBar, CommandBarControlType type, ICommand command, int position)
			: base(parentBar, type, command, position)
		{
			this.originalCommand = command;
		}

		#endregion

		#region Properties
		public override bool CaptionVisible
		{
			get
			{
				if (barItem == null)
					return base.CaptionVisible;
				else
					return barItem.PaintStyle == BarItemPaintStyle.CaptionGlyph;
			}
			set
			{
				base.CaptionVisible = value;
				if (barItem != null)
				{
					if (value)
						barItem.PaintStyle = BarItemPaintStyle.CaptionGlyph;
					else
						barItem.PaintStyle = BarItemPaintStyle.Standard;
				}
			}
		}

		/// <summary>
		/// On a toolbar (a Bar parent), visibility maps to Enabled: hiding disables the button,
		/// while showing leaves it as it is.
		/// </summary>
		public override bool Visible
		{
			get
			{
				if (this.parentBar.NativeItem is Bar)
					return this.Enabled;
				else
					return base.Visible;
			}
			set
			{
				if (this.parentBar.NativeItem is Bar)
				{
					if (!value)
						this.Enabled = false;
				}
				else
					base.Visible = value;

			}
		}
		#endregion 

		#region Methods
		
		public override void UpdateState(bool byDefault)
		{
			base.UpdateState(byDefault);
			if (byDefault && barItem != null)
				this.BarItem.Description = this.ToolTip;

			if (this.command != null)
			{ 
				BarButtonItem button = (BarButtonItem)this.BarItem; 

				// Switches to check style the first time the command reports checked while the
				// button is up; Down then mirrors Checked.
				if (!button.Down && this.command.Checked)
					button.ButtonStyle = BarButtonStyle.Check;
				button.Down = this.command.Checked;
				// A combo-box button whose current command is unavailable falls back to its
				// original command.
				if (!(this.command.Enabled && this.command.Visible))
					if (this.Type == CommandBarControlType.ComboBox && this.command != originalCommand)
						this.SetCommand(this.originalCommand);
			}
		}

		internal void AttachCommandBar(ICommandBar commandBar)
		{
			this.attachedCommandBar = commandBar as IInternalCommandBar;
			if (this.Type == CommandBarControlType.ComboBox)
				this.attachedCommandBar.ItemClicked += new EventHandler(attachedCommandBar_ItemClicked);
			LinkAttachedCommandBar();
		}

		protected override void CreateBarItem()
		{
			BarButtonItem newBarItem = new BarButtonItem(parentBar.BarManager, "");
			newBarItem.Name = command.Group + "." + command.Name;
			newBarItem.Id = parentBar.BarManager.GetNewItemId();
			newBarItem.Tag = this;
			// Drop-down buttons start with their arrow disabled, and LinkAttachedCommandBar
			// enables it once a bar is attached.
			if (type == CommandBarControlType.DropDownBtn || type == CommandBarControlType.ComboBox)
			{
				newBarItem.ButtonStyle = BarButtonStyle.DropDown;
				newBarItem.DropDownEnabled = false;
			}
			newBarItem.ItemClick += new ItemClickEventHandler(Button_Click);
			newBarItem.BeforePopup += new EventHandler(Button_BeforePopup);
			this.BarItem = newBarItem;

			// barItem is set now, so an already attached bar enables the drop-down here.
			this.LinkAttachedCommandBar();
			this.CaptionVisible = showCaption;
		}

		private void LinkAttachedCommandBar()
		{
			if (attachedCommandBar == null || barItem == null)
				return;

			((BarButtonItem)this.barItem).DropDownEnabled = true;
		}

		/// <summary>
		/// Rebinds the button to another command and renames the item. The parent bar then records
		/// the change, and a full default UpdateState makes icon and text follow the new command.
		/// </summary>
		private void SetCommand(ICommand newCommand)
		{
			this.command = newCommand;
			BarButtonItem btn = (BarButtonItem)BarItem;
			btn.Name = this.command.Group + "." + command.Name;

			parentBar.UpdateCommand(this);

			UpdateState(true);
		}
		#endregion

		#region Event handlers
		private void Button_Click(object sender, ItemClickEventArgs e)
		{
			// The executing flag drops clicks that arrive while OnItemClicked is still running for
			// a previous click.
			if (!executing)
			{
				this.executing = true;
				try
				{
					parentBar.OnItemClicked(this);
				}
				finally
				{
					this.executing = false;
				}
			}
		}

		private void Button_BeforePopup(object sender, EventArgs e)
		{
			BarButtonItem barBtnEx = (BarButtonItem)this.barItem;
			bool cancel = false;
			// The attached bar may veto the popup; a veto clears the drop-down control, otherwise
			// the bar's native popup is assigned on first use.
			attachedCommandBar.OnBeforePopup(ref cancel);
			if (cancel)
				barBtnEx.DropDownControl = null;
			else if (barBtnEx.DropDownControl == null) 
				barBtnEx.DropDownControl = (PopupControl)attachedCommandBar.NativeItem;
		}

		/// <summary>
		/// sender is the clicked control of the attached bar, and its command becomes the button's
		/// command.
		/// </summary>
		private void attachedCommandBar_ItemClicked(object sender, EventArgs e)
		{
			this.SetCommand(((ICommandBarControl)sender).Command);
		}
		#endregion
	}
	#endregion
}
