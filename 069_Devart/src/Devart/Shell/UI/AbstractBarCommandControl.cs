/*
 * Wraps a DevExpress bar item so that a shell command can appear on a command bar or menu. The bar
 * item is built lazily: reading BarItem while the field is null calls PostInit, which subclasses
 * override to create the item and assign it through the BarItem setter. That setter names the item
 * after the command and raises BarItemCreated. Placement is held either as a live link or as
 * persisted link info. ResetItems copies the command's enabled, visible, text, tooltip and image
 * state onto the item.
 */
using System;
using System.Diagnostics;
using DevExpress.XtraBars;

namespace Devart.Shell.UI
{
	[DebuggerDisplay("{Caption} ({ToolTip})")]
	internal abstract class AbstractBarCommandControl : ICommandBarControl, IBarItemControl
	{
		/// <summary>
		/// Stays null until PostInit or the BarItem setter fills it. IsControlCreated and the
		/// Shortcut setter read the field directly so that they do not trigger creation.
		/// </summary>
		protected BarItem barItem;

		protected bool created;

		private int position = -1;
		
		public AbstractBarCommandControl(IBarManager owner, CommandBarControlType type, ICommand command, int position)
		{
			// The owner must be a CommandBarManager, otherwise this cast throws
			// InvalidCastException.
			this.Manager = (CommandBarManager)owner;
			this.Type = type;
			this.Command = command;
			this.position = position;
		}

		internal virtual bool IsControlCreated
		{
			get { return this.barItem != null; }
		}

		#region Properties

		public virtual string Caption
		{
			get { return BarItem.Caption; }
			set { BarItem.Caption = value; }
		}

		/// <summary>
		/// Tracks whether item text is painted, not whether the control is shown; Visible is a
		/// separate property.
		/// </summary>
		protected bool visible;

		public virtual bool PaintItemText
		{
			get { return visible; }
			set
			{
				if (visible != value)
				{
					visible = value;
					// On a main menu, turning text on strips ampersands, so "&File" becomes
					// "File".
					if (visible && this.Manager.Type == CommandBarType.MainMenu)
						this.Caption = this.Caption.Replace(@"&", "");
				}
			}
		}

		private ICommand command;

		public virtual ICommand Command
		{
			get { return command; }
			protected set { command = value; }
		}

		public virtual bool Enabled
		{
			get { return BarItem.Enabled; }
			set { BarItem.Enabled = value; }
		}
		public virtual int Position
		{
			get { return position; }
			// Position is fixed by the constructor, and any attempt to set it throws.
			set { throw new InvalidOperationException("Position changing is not allowed."); }
		}

		private IShortcutTableEntry shortcut;

		public virtual IShortcutTableEntry Shortcut
		{
			get { return shortcut; }
			set
			{
				shortcut = value;
				// The shortcut is always stored, but it reaches the bar item only when that item
				// already exists.
				if (this.barItem != null)
				{
					if (shortcut != null)
					{
						this.barItem.ItemShortcut = new BarShortcut((System.Windows.Forms.Keys)shortcut.FirstKey,
							(System.Windows.Forms.Keys)shortcut.SecondKey);
					}
					else
						barItem.ItemShortcut = null;
				}
			}
		}

		public virtual string ToolTip
		{
			get { return BarItem.Hint; }
			set { BarItem.Hint = value; }
		}

		private CommandBarControlType controlType;

		public virtual CommandBarControlType Type
		{
			get { return controlType; }
			private set { controlType = value; }
		}

		public virtual bool Visible
		{
			get
			{
				// A live link that has an item wins; otherwise the persisted info's link is used,
				// then its own flag. The result is false when the control has no placement.
				if (BarLink != null && BarLink.Item != null)
					return BarLink.Visible;
				if (BarLinkPersistInfo != null)
				{
					if (BarLinkPersistInfo.Link != null)
						return BarLinkPersistInfo.Link.Visible;
					else
						return BarLinkPersistInfo.Visible;
				}
				return false;
			}
			set
			{
				// The setter writes every placement that exists, so the live link and the
				// persisted info stay consistent.
				if (BarLink != null && BarLink.Item != null)
					BarLink.Visible = value;
				if (BarLinkPersistInfo != null)
				{
					BarLinkPersistInfo.Visible = value;
					if (BarLinkPersistInfo.Link != null)
						BarLinkPersistInfo.Link.Visible = value;
				}
			}
		}

		private CommandBarManager manager;

		public virtual CommandBarManager Manager
		{
			get { return manager; }
			private set { manager = value; }
		}
		#endregion

		public virtual bool CanUpdate
		{
			get { return true; }
		}

		public virtual bool IsControlAdded
		{
			get { return BarLinkPersistInfo != null || BarLink != null; }
		}

		private DevExpress.XtraBars.LinkPersistInfo barLinkPersistInfo;

		public DevExpress.XtraBars.LinkPersistInfo BarLinkPersistInfo
		{
			get { return barLinkPersistInfo; }
			set { barLinkPersistInfo = value; }
		}

		private DevExpress.XtraBars.BarItemLink barLink;

		public DevExpress.XtraBars.BarItemLink BarLink
		{
			get { return barLink; }
			set { barLink = value; }
		}

		public DevExpress.XtraBars.BarItem BarItem
		{
			get
			{
				// Lazy creation: the first read of BarItem, including through Caption, Enabled or
				// ToolTip, runs PostInit.
				if (barItem == null)
					PostInit();
				return barItem;
			}
			set
			{
				this.barItem = value;
				// Gives the item a name of the form Group.Name, for example "Edit.Copy".
				if (this.barItem != null && this.Command != null)
					this.barItem.Name = Command.Group + "." + Command.Name;
				// The event is raised even when null is assigned.
				this.BarItemCreated?.Invoke(this, EventArgs.Empty);
			}
		}

		protected virtual void PostInit()
		{
		}

		public virtual void AddItems(bool beginGroup)
		{
			// Persisted link info takes priority over the live link.
			if (this.BarLinkPersistInfo != null)
				this.BarLinkPersistInfo.BeginGroup = beginGroup;
			else if (this.BarLink != null)
				this.BarLink.BeginGroup = beginGroup;
		}

		public virtual void RemoveItems()
		{
		}

		public virtual void ResetItems(bool isSwitch)
		{
			// Does nothing without a command or before the control has been placed on a bar.
			if (Command == null || !this.IsControlAdded)
				return;

			// The command must implement ICommandInternal, or this cast throws.
			ICommandInternal internalCommand = (ICommandInternal)Command;

			this.Enabled = Command.Enabled;
			this.Visible = Command.Visible;

			// A switch copies the image, caption and tooltip unconditionally. Otherwise only the
			// parts flagged in Behaviour are copied, and empty texts never overwrite existing
			// ones.
			if (isSwitch)
			{
				if (this.BarItem != null)
					this.BarItem.ImageIndex = internalCommand.ImageIndex;

				string caption = Command.Text;
				if (this.visible && Manager.Type == CommandBarType.MainMenu)
					caption = caption.Replace(@"&", "");

				Caption = caption;
				ToolTip = Command.ToolTip;
			}
			else
			{
				if ((internalCommand.Behaviour & CommandBehaviour.Text) != 0)
				{
					if (!string.IsNullOrEmpty(Command.Text))
						Caption = Command.Text;
					if (!string.IsNullOrEmpty(Command.ToolTip))
						ToolTip = Command.ToolTip;
				}

				#region Bind Image
				if ( 
					((internalCommand.Behaviour & CommandBehaviour.Image) != 0) &&
					this.BarItem != null)
				{
					this.BarItem.ImageIndex = ((ICommandInternal)Command).ImageIndex;
				}

				#endregion
			}
		}

		public event EventHandler BarItemCreated;
	}
}
