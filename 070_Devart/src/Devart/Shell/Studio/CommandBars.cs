/*
 * Describes command bars and their items, and wraps each command as a DevExpress bar control.
 * CommandBarEntry keeps its child entries sorted by Tag. CommandBarControlBase creates its
 * DevExpress BarItem lazily, the first time BarItem is read. Its UpdateState copies enabled,
 * visible, caption, tooltip and image state from an ICommand onto that item. CommandBarButtonItem
 * builds a BarButtonItem and passes clicks to the parent bar. For split buttons it takes on the
 * command clicked in its drop-down bar. CommandBarSingleChoiceList is a combo box whose items
 * carry images.
 */
using System;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell.Controls;
using Devart.Shell;

namespace Devart.Shell.Studio
{
	#region CommandBarEntry
	internal sealed class CommandBarEntry
	{
		public CommandBarType Type;
		public string Name;
		public string Caption;
		public string RepositoryItemName;
		public string Group;
		public string GuidString;
		public int Tag;
		public bool WantKeyboardFocus;
		public Guid Guid;
		public ArrayList Items;

		#region Constructor

		public CommandBarEntry(CommandBarType type, string name, string caption,
			string itemName, string group, string guid, int tag, bool wantKeyboardFocus, Guid reserved)
		{
			Type = type;
			Name = name;
			Caption = caption;
			RepositoryItemName = itemName;
			Group = group;
			GuidString = guid;
			Tag = tag;
			WantKeyboardFocus = wantKeyboardFocus;
			Guid = reserved;
			Items = new ArrayList();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Inserts before the first child whose Tag is less than or equal to the new Tag, so Items
		/// stays in descending Tag order and a new item goes ahead of existing equal tags. Example:
		/// tags [30,20,10], adding 20 stops at i=1, giving [30,20new,20,10]. Anything that is not a
		/// CommandBarEntry is cast to CommandBarItemEntry, so other types throw
		/// InvalidCastException.
		/// </summary>
		public void AddItemOrdered(object item)
		{
			int itemTag = item is CommandBarEntry ? ((CommandBarEntry)item).Tag : ((CommandBarItemEntry)item).Tag;
			int i = 0;
			while (i < this.Items.Count)
			{
				object entries = this.Items[i];
				int tag = entries is CommandBarEntry ? ((CommandBarEntry)entries).Tag : ((CommandBarItemEntry)entries).Tag;
				if (itemTag >= tag)
					break;
				i++;
			}
			this.Items.Insert(i, item);
		}

		#endregion
	}
	#endregion

	#region CommandBarItemEntry
	internal sealed class CommandBarItemEntry
	{
		public CommandBarControlType Type;
		public string Guid;
		public string Group;
		public string Name;
		public int Tag;
		public string Parameter;
		public int BarTag;
		public bool WantKeyboardFocus;
		public CommandBarItemEntry(CommandBarControlType type, string guid, string group, string name,
			int tag, string param, int barTag, bool wantKeyboardFocus)
		{
			Type = type;
			Guid = guid;
			Group = group;
			Name = name;
			Tag = tag;
			Parameter = param;
			BarTag = barTag;
			WantKeyboardFocus = wantKeyboardFocus;
		}
	}
	#endregion

	#region CommandBarControlBase
	abstract internal class CommandBarControlBase : IUpdatableControl, ICommandBarControl
	{
		#region protected Members
		protected CommandBarBase fParentBar;
		protected CommandBarControlType fType;
		protected ICommand fCommand;
		protected IShortcutTableEntry fShortcut;
		protected DevExpress.XtraBars.LinkPersistInfo fLinkPersistInfo;
		protected DevExpress.XtraBars.BarItemLink fBarItemLink;
		protected DevExpress.XtraBars.BarItem fBarItem;
		protected bool fClick;
		protected bool fCaptionVisible;

		/// <summary>
		/// Holds -1 only until the constructor stores the position it is given.
		/// </summary>
		protected int fPosition = -1;

		/// <summary>
		/// Backing delegate for BarItemCreated, raised from the BarItem setter.
		/// </summary>
		private EventHandler FBarItemCreated;
        #endregion

        #region Constructor
        public CommandBarControlBase(CommandBarBase parentBar, CommandBarControlType type, ICommand command, int position)
		{
			fParentBar = parentBar;
			fType = type;
			fCommand = command;
			fPosition = position;
		}

		#endregion

		#region Public Properties and Methods
		/// <summary>
		/// Checks the field directly, so unlike reading BarItem it never triggers lazy creation.
		/// </summary>
		internal virtual bool Created { get { return fBarItem != null; } }

		protected virtual void CreateBarItem()
		{
		}

		/// <summary>
		/// Reading or writing goes through BarItem, which creates the item if it does not exist
		/// yet.
		/// </summary>
		public virtual string Caption
		{
			get { return BarItem.Caption; }
			set { BarItem.Caption = value; }
		}

		/// <summary>
		/// When turned on for a menu bar, '&amp;' mnemonic markers are removed from the current
		/// caption; turning it off does not put them back.
		/// </summary>
		public virtual bool CaptionVisible
		{
			get { return fCaptionVisible; }
			set
			{
				if (fCaptionVisible != value)
				{
					fCaptionVisible = value;
					if (fCaptionVisible && fParentBar.Type == CommandBarType.Menu)
						Caption = Caption.Replace("&", "");
				}
			}
		}

		public virtual ICommand Command
		{
			get
			{
				return fCommand;				
			}
		}

		public virtual bool Enabled
		{
			get { return BarItem.Enabled; }
			set { BarItem.Enabled = value; }
		}

		public virtual int Position
		{
			get { return fPosition; }
			// Position is fixed at construction.
			set { throw new InvalidOperationException("Position changing is not allowed."); }
		}
		
		/// <summary>
		/// The value is always stored, but it is pushed to the DevExpress item only if that item
		/// already exists; a null value clears the item's shortcut.
		/// </summary>
		public virtual IShortcutTableEntry Shortcut
		{
			get { return fShortcut; }
			set
			{ 
				fShortcut = value;
				if (fBarItem != null)
				{
					if (fShortcut != null)
						fBarItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys)fShortcut.FirstKey, 
							(System.Windows.Forms.Keys)fShortcut.SecondKey);
					else
						fBarItem.ItemShortcut = null;
				}
			}
		}

		public virtual string ToolTip
		{
			get { return BarItem.Hint; }
			set { BarItem.Hint = value; }
		}

		public virtual CommandBarControlType Type
		{
			get { return fType; }
		}

		/// <summary>
		/// The setter updates both the live link and the persisted link info so the two agree. The
		/// getter prefers a live link that has an item, then the persisted link, then the persisted
		/// flag, and returns false when neither exists.
		/// </summary>
		public virtual bool Visible
		{
			set 
			{
				if (fBarItemLink != null && fBarItemLink.Item != null)
					fBarItemLink.Visible = value;

				if (fLinkPersistInfo != null)
				{
					fLinkPersistInfo.Visible = value;
					if (fLinkPersistInfo.Link != null)
						fLinkPersistInfo.Link.Visible = value;
				}
			}

			get
			{
				if (fBarItemLink != null && fBarItemLink.Item != null)
					return fBarItemLink.Visible;

				if (fLinkPersistInfo != null)
					if (fLinkPersistInfo.Link != null)
						return fLinkPersistInfo.Link.Visible;
					else
						return fLinkPersistInfo.Visible;

				return false;
				
			}
		}

		public virtual ICommandBar ParentBar
		{
			get { return fParentBar; }
		}
		
		/// <summary>
		/// Means the control has been placed on a bar through a link or link info; this is separate
		/// from Created, which concerns the BarItem.
		/// </summary>
		public virtual bool IsCreated
		{
			get
			{
				return this.LinkPersistInfo != null || this.BarItemLink != null;
			}
		}

		public DevExpress.XtraBars.LinkPersistInfo LinkPersistInfo
		{
			get { return fLinkPersistInfo; }
			set { fLinkPersistInfo = value; }
		}

		public DevExpress.XtraBars.BarItemLink BarItemLink
		{
			get { return fBarItemLink; }
			set { fBarItemLink = value; }
		}

		/// <summary>
		/// The getter calls CreateBarItem on first access; the base version does nothing, so the
		/// result stays null unless a subclass assigns the item.
		/// </summary>
		public DevExpress.XtraBars.BarItem BarItem
		{
			get
			{
				if (fBarItem == null)
					CreateBarItem();
				return fBarItem;
			}
			set
			{
				fBarItem = value;
				if (fBarItem != null && fCommand != null)
					fBarItem.Name = fCommand.Group + "." + fCommand.Name;
				if (FBarItemCreated != null)
					FBarItemCreated(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Persisted link info takes precedence over the live link; with neither, nothing changes.
		/// </summary>
		public virtual void SetBeginGroup(bool AValue)
		{
			if (LinkPersistInfo != null)
				LinkPersistInfo.BeginGroup = AValue;
			else if (BarItemLink != null)
				BarItemLink.BeginGroup = AValue;
		}

		public virtual void PrepareForUpdate()
		{
		}

		public virtual void UpdateState(bool fromCommand)
		{
			// Does nothing until a command exists and the control has been placed on a bar.
			if (fCommand == null || !this.IsCreated)
				return;

			Enabled = fCommand.Enabled;
			Visible = fCommand.Visible;
			
			// A call from the command does a full refresh; otherwise only the parts flagged
			// dynamic in Behaviour are refreshed, and an empty text or tooltip does not overwrite
			// the current one.
			if (fromCommand)
			{				
				if (BarItem != null)
					BarItem.ImageIndex = ((Devart.Shell.Command)fCommand).ImageIndex;
				string caption = fCommand.Text;
				// Strips '&' here for the same reason as CaptionVisible, because the caption is
				// being replaced.
				if (fCaptionVisible && fParentBar.Type == CommandBarType.Menu)
					caption = caption.Replace("&", "");
				Caption = caption;
				ToolTip = fCommand.ToolTip;
			}
			else
			{
				if ((fCommand.Behaviour & CommandBehaviour.DynamicCaption) != 0)
				{
					if (!string.IsNullOrEmpty(fCommand.Text))
						Caption = fCommand.Text;

					if (!string.IsNullOrEmpty(fCommand.ToolTip))
						ToolTip = fCommand.ToolTip;
				}

				if ((fCommand.Behaviour & CommandBehaviour.DynamicImageIndex) != 0)
				{
					if (BarItem != null)
						BarItem.ImageIndex = ((Devart.Shell.Command)fCommand).ImageIndex;
				}
			}
		}

		public event EventHandler BarItemCreated
		{
			add
			{
				FBarItemCreated += value;
			}
			remove
			{
				FBarItemCreated -= value;
			}
		}
		#endregion
	}
	#endregion

	#region CommandBarButtonItem

	internal sealed class CommandBarButtonItem : CommandBarControlBase
	{
		#region Private Members
		//functional fields
		private CommandBarBase FDropDownBar;
		/// <summary>
		/// Keeps the command given at construction; fCommand may later switch to the last command
		/// picked from a split button's drop-down.
		/// </summary>
		private ICommand FCommand;
		#endregion

		#region Constructor
		public CommandBarButtonItem(CommandBarBase parentBar, CommandBarControlType type, ICommand command, int position)
			: base(parentBar, type, command, position)
		{
			FCommand = command;
		}
		#endregion

		#region Public Properties and Methods

		public override bool CaptionVisible
		{
			get 
			{
				// Once the item exists, its paint style is what decides whether the caption shows.
				if (fBarItem != null)
					return fBarItem.PaintStyle == DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph; 
				else
					return base.CaptionVisible;
			}
			set
			{
				base.CaptionVisible = value;
				if (fBarItem != null)
				{
					if (value)
						fBarItem.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
					else
						fBarItem.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
				} 
			}
		}

		public override bool Visible
		{
			set
			{
				// On a toolbar-type Bar, hiding disables the button instead, and showing does not
				// re-enable it; the getter then reports Enabled.
				if (fParentBar.NativeItem is DevExpress.XtraBars.Bar)
				{
					if (!value)
						this.Enabled = false;
					return;
				}
				base.Visible = value;
			}

			get
			{
				if (fParentBar.NativeItem is DevExpress.XtraBars.Bar)
					return this.Enabled;
				return base.Visible;
			}
		}

		public override void UpdateState(bool fromCommand)
		{
			base.UpdateState(fromCommand);
			// After the base refresh, Description mirrors the tooltip on a full refresh.
			if (fromCommand && fBarItem != null)
				((DevExpress.XtraBars.BarButtonItem)BarItem).Description = ToolTip;
			// This part runs even when the base call returned early, and reading BarItem here
			// creates the item if needed.
			if (fCommand != null)
			{
				DevExpress.XtraBars.BarButtonItem item = (DevExpress.XtraBars.BarButtonItem)BarItem;
				// The style switches to Check only when the command becomes checked while the
				// button is not down; otherwise the existing style is kept.
				item.ButtonStyle = (!item.Down && fCommand.Checked) ? DevExpress.XtraBars.BarButtonStyle.Check : item.ButtonStyle;
				item.Down = fCommand.Checked;

				if (BarItem != null)
					BarItem.Visibility = fCommand.Visible ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;

				// If a split button's current command is disabled or hidden, it reverts to its
				// original command.
				if (!fCommand.Enabled || !fCommand.Visible)
				{
					if (Type == CommandBarControlType.SplitButton && fCommand != FCommand)
						SetCommand(FCommand);
				}
			}
		}

		/// <summary>
		/// Only split buttons listen for clicks in the drop-down bar, so they can adopt the clicked
		/// command; the drop-down arrow is enabled if the item already exists.
		/// </summary>
		internal void SetDropDownBar(ICommandBar dropDownBar)
		{
			FDropDownBar = dropDownBar as CommandBarBase;
			if (Type == CommandBarControlType.SplitButton)
				FDropDownBar.ItemClicked += new EventHandler(OnDropDownBarItemClicked);
			UpdateDropDownEnabled();
		}

		protected override void CreateBarItem()
		{
			DevExpress.XtraBars.BarButtonItem item = new DevExpress.XtraBars.BarButtonItem(fParentBar.BarManager, "");
			item.Name = fCommand.Group + "." + fCommand.Name;
			item.Id = fParentBar.BarManager.GetNewItemId();
			item.Tag = this;
			item.AllowRightClickInMenu = false;
			// Drop-down style buttons start with the arrow disabled; UpdateDropDownEnabled turns
			// it on once a drop-down bar is assigned.
			if (fType == CommandBarControlType.DropDownButton || fType == CommandBarControlType.SplitButton
				|| fType == CommandBarControlType.PopupButton)
			{
				item.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
				item.DropDownEnabled = false;
			}
			item.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnItemClick);
			item.BeforePopup += new EventHandler(OnBeforePopup);
			// fBarItem is set before the next calls so they find the item instead of re-entering
			// CreateBarItem through the BarItem getter.
			fBarItem = item;
			UpdateDropDownEnabled();
			// The flag itself is unchanged, but the CaptionVisible setter applies the matching
			// paint style to the new item.
			CaptionVisible = fCaptionVisible;
			// Going through the setter names the item and raises BarItemCreated.
			BarItem = item;
		}
		#endregion

		#region Private Methods

		private void UpdateDropDownEnabled()
		{
			// The arrow is turned on only once both the drop-down bar and the item exist.
			if (FDropDownBar == null || fBarItem == null)
				return;
			((DevExpress.XtraBars.BarButtonItem)fBarItem).DropDownEnabled = true;
		}

		/// <summary>
		/// Rebinds to the new command, renames the item, lets the parent bar update it, then does a
		/// full refresh.
		/// </summary>
		private void SetCommand(ICommand command)
		{
			fCommand = command;
			BarItem.Name = fCommand.Group + "." + fCommand.Name;
			fParentBar.UpdateCommand(this);
			UpdateState(true);
		}

		private void OnItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Popup buttons open their drop-down on a click; this relies on LinkPersistInfo having
			// a link.
			if (fType == CommandBarControlType.PopupButton)
				((DevExpress.XtraBars.BarButtonItemLink)LinkPersistInfo.Link).ShowPopup();

			// fClick ignores a nested click that arrives while the parent is handling one; the
			// finally block resets it even if the handler throws.
			if (!fClick)
			{
				fClick = true;
				try
				{
					fParentBar.OnItemClicked(this);
				}
				finally
				{
					fClick = false;
				}
			}
		}

		private void OnBeforePopup(object sender, EventArgs e)
		{
			DevExpress.XtraBars.BarButtonItem item = (DevExpress.XtraBars.BarButtonItem)fBarItem;
			bool cancel = false;
			// The drop-down bar can cancel; clearing DropDownControl then stops the popup from
			// opening.
			FDropDownBar.OnBeforePopup(ref cancel);
			if (cancel)
			{
				item.DropDownControl = null;
				return;
			}
			// The drop-down bar's native control is attached the first time the popup opens.
			if (item.DropDownControl == null)
				item.DropDownControl = (DevExpress.XtraBars.PopupControl)FDropDownBar.NativeItem;
		}

		private void OnDropDownBarItemClicked(object sender, EventArgs e)
		{
			// The sender is the control clicked in the drop-down, and its command becomes this
			// button's command.
			SetCommand(((ICommandBarControl)sender).Command);
		}
		#endregion
	}
	#endregion

	#region CommandBarSingleChoiceList
	internal sealed class CommandBarSingleChoiceList : CommandBarComboBox
	{
		#region Private Members

		//internal objects
		private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox RepositoryImageComboBox;

		#endregion

		#region Constructor

		/// <summary>
		/// The type argument is ignored; the base always receives ComboBox.
		/// </summary>
		public CommandBarSingleChoiceList(CommandBarBase parentBar, CommandBarControlType type,
			ICommand command, int position): base(parentBar, CommandBarControlType.ComboBox, command, position)
		{
		}

		#endregion

		#region Protected Properties, Methods

		protected override bool AutoComplete
		{
			get { return true; }
		}

		public override string this[int index]
		{
			get { return RepositoryImageComboBox.Items[index].ToString(); }
			set { ((DevExpress.XtraEditors.Controls.ComboBoxItem)RepositoryImageComboBox.Items[index]).Value = value; }
		}

		public override int SelectedIndex
		{
			get { return base.SelectedIndex; }
			set
			{
				// An out-of-range value, such as -1, leaves EditValue unchanged but is still
				// recorded in FLastIndex.
				if (value >= 0 && value < RepositoryImageComboBox.Items.Count)
					this.ComboBox.EditValue = RepositoryImageComboBox.Items[value].ToString();
				FLastIndex = value;
			}
		}

		public override string Text
		{
			get
			{
				// While this combo is being edited in the bar manager, the live editor value is
				// returned; otherwise the committed EditValue is used, or an empty string when it
				// is null.
				if (ComboBox.Manager.ActiveEditor is DevExpress.XtraEditors.ComboBoxEdit
					&& ComboBox.Manager.ActiveEditItemLink.Item.Name == this.BarItem.Name)
				{
					DevExpress.XtraEditors.ComboBoxEdit editor = (DevExpress.XtraEditors.ComboBoxEdit)ComboBox.Manager.ActiveEditor;
					if (editor.EditValue != null)
						return editor.EditValue.ToString();
				}
				if (ComboBox.EditValue != null)
					return ComboBox.EditValue.ToString();
				return string.Empty;
			}
			set
			{
				// This compares references, so it assigns whenever the new string is a different
				// object.
				if (ComboBox.EditValue != (object)value)
					ComboBox.EditValue = value;
			}
		}

		public override int AddItem(string caption)
		{
			return RepositoryImageComboBox.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(caption));
		}

		public override void UpdateState(bool fromCommand)
		{
			// The command must implement IListCommand; its image list is attached before the base
			// refresh so refreshed items can show their images.
			IImageCollection imageList = ((IListCommand)fCommand).ImageList;
			if (imageList != null && RepositoryImageComboBox.SmallImages != imageList.Images)
				RepositoryImageComboBox.SmallImages = imageList.Images;
			base.UpdateState(fromCommand);
		}

		protected override object CreateComboBoxItem(IListCommandItem item)
		{
			return new DevExpress.XtraEditors.Controls.ImageComboBoxItem(item.Text, item.ImageIndex);
		}

		protected override DevExpress.XtraEditors.Repository.RepositoryItemComboBox CreateRepositoryItem(CommandBarControlType type)
		{
			// The repository is stored in a field that the indexer, AddItem and UpdateState all
			// depend on, so it must be created first.
			RepositoryImageComboBox = new RepositoryItemImageComboBoxEx();
			return RepositoryImageComboBox;
		}

		protected override bool AreItemsEqual(object item, IListCommandItem commandItem)
		{
			DevExpress.XtraEditors.Controls.ImageComboBoxItem comboItem = (DevExpress.XtraEditors.Controls.ImageComboBoxItem)item;
			// Items are treated as equal when both the image index and the text match.
			return comboItem.ImageIndex == commandItem.ImageIndex && comboItem.Description == commandItem.Text;
		}

		protected override int CalcItemWidth(object item, Graphics gr, int height)
		{
			int result = base.CalcItemWidth(item, gr, height);
			// Adds 20 pixels for an image whenever the item has one; for example, a base width of
			// 80 becomes 100.
			if (((DevExpress.XtraEditors.Controls.ImageComboBoxItem)item).ImageIndex >= 0)
				result += 20;
			return result;
		}
		#endregion
	}
	#endregion
}
