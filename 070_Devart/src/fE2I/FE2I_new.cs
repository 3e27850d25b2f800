/*
 * Wraps bar-manager editors and submenus as shell command-bar controls. ComboBoxControl builds a
 * combo box editor whose items, selection and text are pulled from an IListCommand in UpdateItems
 * and pushed back in PrepareForUpdate and InvokeComboBoxCommand. An updating flag keeps those two
 * directions from re-entering each other. SubMenuControl shows or hides a sub-menu item according
 * to the commands of an attached command bar, and DockingMenuControl creates a docking menu item.
 * ListBoxPopupControl mirrors a list command into a list box inside a popup container, ListCommand
 * and ListCommandItem hold the list data, and CommandSubsystem keeps commands by name and disposes
 * them together.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

using DevExpress.XtraBars.Ribbon;
using Devart.Shell.Common;
using Devart.Shell;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars.Docking;
using System.Drawing;
using System.ComponentModel;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList;


namespace fE2I
{	
		
	
	/// <summary>
	/// Combo box control for a command bar; its editor kind, events and the way it syncs with its
	/// list command depend on AE6x (Search, SearchAllProjects, SearchNameInEditor or any other
	/// type).
	/// </summary>
	internal class ComboBoxControl : HE6n , ICommandBarComboBox, ICommandBarListBox, ICommandBarControl
	{		
		
		public ComboBoxControl(GEjm owner, CommandBarControlType type, ICommand command, int position)
			: base(owner, type, command, position)
		{
			
			
		}		
		
		/// <summary>
		/// Width held here until a bar item exists; the Width setter and CreateBarItem apply it to
		/// the item.
		/// </summary>
		private int width;
		/// <summary>
		/// Last value given to SelectedIndex, kept even when it was out of range for the current
		/// items.
		/// </summary>
		protected int selectedIndex;
		/// <summary>
		/// Saved by BarManager_StartCustomization and put back by BarManager_EndCustomization.
		/// </summary>
		private int widthBeforeCustomization;
		private bool captionVisibleBeforeCustomization;
		/// <summary>
		/// Item drawn and measured in bold; GetFontForItem matches it against items by ToString or
		/// Equals.
		/// </summary>
		private object highlightItem;
		/// <summary>
		/// True while the control is copying to or from the list command, so PrepareForUpdate,
		/// QueryPopUp and InvokeComboBoxCommand return early instead of starting another round.
		/// </summary>
		private bool updating;
		/// <summary>
		/// Returns the highlighted item rather than a font; callers pass it on with "as string", so
		/// a non-string value reaches the command as null.
		/// </summary>
		public object GetMeasuringFont()
		{
			return highlightItem;
		}		
		
		
		public void SetMeasuringFont(object a)
		{
			highlightItem = a;
		}		
		
		/// <summary>
		/// Bold variant of the editor font, built at the end of SubscribeRepositoryItem.
		/// </summary>
		private System.Drawing.Font highlightFont;
		
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItem;
		
		protected DevExpress.XtraEditors.Repository.RepositoryItemComboBox GetRepositoryItem()
		{
			return repositoryItem;
		}		
		private void SetRepositoryItem(DevExpress.XtraEditors.Repository.RepositoryItemComboBox a)
		{
			repositoryItem = a;
		}
		
		
		/// <summary>
		/// Cached drop-down item width; zero means stale, and Items_CollectionChanged resets it to
		/// zero so OnMeasureItem measures again.
		/// </summary>
		private int maxItemWidth;
		
		protected int GetMaxWidth()
		{
			return maxItemWidth;
		}		
		
		
		protected void SetMaxWidth(int a)
		{
			maxItemWidth = a;
		}
		
		/// <summary>
		/// True only for the three search types; SubscribeRepositoryItem copies it onto the editor.
		/// </summary>
		protected virtual bool AutoComplete
		{
			get { return AE6x == CommandBarControlType.Search || AE6x == CommandBarControlType.SearchAllProjects || AE6x == CommandBarControlType.SearchNameInEditor; }
		}
		
		protected BarEditItem ComboBox
		{
			get { return (BarEditItem) BarItem; }
		}
		
		protected override void CreateBarItem()
		{
			// The repository item must exist before SubscribeRepositoryItem, which casts and wires
			// it.
			SetRepositoryItem(CreateRepositoryItem(AE6x));
			SubscribeRepositoryItem(AE6x);
		}
		
		protected virtual DevExpress.XtraEditors.Repository.RepositoryItemComboBox CreateRepositoryItem(CommandBarControlType type)
		{
			// Only the Search type gets an MRU editor; every other type gets a plain combo box.
			if ((type == Devart.Shell.CommandBarControlType.Search))
			{
				return new DevExpress.XtraEditors.Repository.RepositoryItemMRUEdit();
			}
			return new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
		}		
		
		protected virtual void SubscribeRepositoryItem(Devart.Shell.CommandBarControlType type)
		{
			(((DevExpress.XtraEditors.Repository.RepositoryItemComboBox) (this.GetRepositoryItem())).AutoComplete) = this.AutoComplete;
			// Search and SearchNameInEditor commit typed text on Validating; the other types hide
			// the text box, cannot take focus, and react to picks through buffered
			// SelectedValueChanged.
			if (((type == Devart.Shell.CommandBarControlType.Search) || (type == Devart.Shell.CommandBarControlType.SearchNameInEditor)))
			{
				((DevExpress.XtraEditors.Repository.RepositoryItem) (this.GetRepositoryItem())).Validating += new System.ComponentModel.CancelEventHandler(this.repositoryItemComboBox_Validating);
			}
			else
			{
				((DevExpress.XtraEditors.Repository.RepositoryItem) (this.GetRepositoryItem())).AllowFocused = false;
				(((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit) (this.GetRepositoryItem())).TextEditStyle) = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
				((DevExpress.XtraEditors.Repository.RepositoryItemComboBox) (this.GetRepositoryItem())).SelectedValueChanged += new System.EventHandler(this.repositoryItemComboBox_SelectedValueChanged);
				(((DevExpress.XtraEditors.Repository.RepositoryItem) (this.GetRepositoryItem())).EditValueChangedFiringMode) = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			}
			// Every type except SearchNameInEditor tracks the picked index through
			// SelectedIndexChanged.
			if ((type != Devart.Shell.CommandBarControlType.SearchNameInEditor))
			{
				((DevExpress.XtraEditors.Repository.RepositoryItemComboBox) (this.GetRepositoryItem())).SelectedIndexChanged += new System.EventHandler(this.repositoryItemComboBox_SelectedIndexChanged);
			}
			((DevExpress.XtraEditors.Repository.RepositoryItemPopupBase) (this.GetRepositoryItem())).QueryPopUp += new System.ComponentModel.CancelEventHandler(this.repositoryItemComboBox_QueryPopUp);
			((DevExpress.XtraEditors.Repository.RepositoryItemComboBox) (this.GetRepositoryItem())).DrawItem += new DevExpress.XtraEditors.ListBoxDrawItemEventHandler(this.repositoryItemComboBox_DrawItem);
			((DevExpress.XtraEditors.Repository.RepositoryItemComboBox) (this.GetRepositoryItem())).MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.OnMeasureItem);
			((DevExpress.XtraEditors.Repository.RepositoryItemComboBox) (this.GetRepositoryItem())).Items.CollectionChanged += new System.ComponentModel.CollectionChangeEventHandler(this.Items_CollectionChanged);
			((DevExpress.XtraEditors.Repository.RepositoryItemComboBox) (this.GetRepositoryItem())).DropDownRows = 25;
			((DevExpress.XtraEditors.Container.ComponentEditorContainer) this.rE6Y.BarManager).RepositoryItems.Add(((DevExpress.XtraEditors.Repository.RepositoryItem) (this.GetRepositoryItem())));
			// Customization temporarily widens the item and shows its caption; the end handler
			// restores both.
			this.rE6Y.BarManager.StartCustomization += new System.EventHandler(this.BarManager_StartCustomization);
			this.rE6Y.BarManager.EndCustomization += new System.EventHandler(this.BarManager_EndCustomization);
			// Tag points back to this control, and the name is Group.Name of the command.
			DevExpress.XtraBars.BarEditItem item = new DevExpress.XtraBars.BarEditItem(this.rE6Y.BarManager, ((DevExpress.XtraEditors.Repository.RepositoryItem) (this.GetRepositoryItem())));
			(((DevExpress.XtraBars.BarItem) (item)).Id) = this.rE6Y.BarManager.GetNewItemId();
			(((DevExpress.XtraBars.BarItem) (item)).Tag) = this;
			(((DevExpress.XtraBars.BarItem) (item)).Name) = (pE6U.Group + ("." + pE6U.Name));
			// BarItem is assigned first, so the Width and CaptionVisible setters apply the values
			// kept in fields until now to the new item.
			this.BarItem = item;
			this.Width = this.width;
			this.CaptionVisible = this.CE6P;
			Devart.Shell.Common.Utils.WinUtils.FixFPU();
            
			// Same family and size as the editor font, so a highlighted item is measured at a
			// width close to the others.
			highlightFont = new System.Drawing.Font(((DevExpress.XtraEditors.Repository.RepositoryItem) (this.GetRepositoryItem())).Appearance.Font.FontFamily,
                    ((DevExpress.XtraEditors.Repository.RepositoryItem) (this.GetRepositoryItem())).Appearance.Font.Size,
                    System.Drawing.FontStyle.Bold);
		}
		
		/// <summary>
		/// Stores just the text; AreItemsEqual compares ToString against Text, so an override of
		/// one needs a matching override of the other.
		/// </summary>
		protected virtual object CreateComboBoxItem(Devart.Shell.IListCommandItem item)
		{
			return item.Text;
		}
		
		protected virtual bool AreItemsEqual(object comboBoxItem, Devart.Shell.IListCommandItem item)
		{
			return (comboBoxItem.ToString() == item.Text);
		}
		
		/// <summary>
		/// Gives every drop-down item the same width, the cached maximum, which is measured again
		/// whenever the cache is zero.
		/// </summary>
		protected virtual void OnMeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			DevExpress.XtraEditors.ComboBoxEdit comboBox = sender as DevExpress.XtraEditors.ComboBoxEdit;
			if ((comboBox == null))
			{
				return;
			}
			if ((this.GetMaxWidth() == 0))
			{
				this.RecalcComboItemWidth(comboBox);
			}
			e.ItemWidth = this.GetMaxWidth();
		}
		
		/// <summary>
		/// Returns the larger of this item's text width and the running maximum; for example a text
		/// measuring 120.6 pixels rounds to 121, so with maxWidth 100 the result is 121.
		/// </summary>
		protected virtual int CalcItemWidth(object comboBoxItem, System.Drawing.Graphics graphics, int maxWidth)
		{
			return System.Math.Max(System.Convert.ToInt32(graphics.MeasureString(comboBoxItem.ToString(), this.GetFontForItem(comboBoxItem)).Width), maxWidth);
		}
		
		/// <summary>
		/// A match on text or on Equals gets the bold font; everything else, including every item
		/// when no highlight is set, gets the drop-down font.
		/// </summary>
		protected System.Drawing.Font GetFontForItem(object item)
		{
			if ((highlightItem != null))
			{
				if (((item.ToString() == highlightItem.ToString())
							|| item.Equals(highlightItem)))
				{
					return highlightFont;
				}
			}
			return ((DevExpress.XtraEditors.Repository.RepositoryItemPopupBase) (this.GetRepositoryItem())).AppearanceDropDown.Font;
		}
		
		/// <summary>
		/// Starts from the editor's own width, so the list is never narrower than the box: with an
		/// editor 90 wide and items measuring 60 and 140 the result is 140, and with only narrower
		/// items it stays 90.
		/// </summary>
		private void RecalcComboItemWidth(DevExpress.XtraEditors.ComboBoxEdit comboBox)
		{
			System.Drawing.Graphics graphics = comboBox.CreateGraphics();
			int maxWidth = comboBox.Width;
			for (int i = 0; (i 
						< ((System.Collections.CollectionBase) (this.GetRepositoryItem().Items)).Count); i++)
			{
				maxWidth = this.CalcItemWidth(this.GetRepositoryItem().Items[i], graphics, maxWidth);
			}
			graphics.Dispose();
			this.SetMaxWidth(maxWidth);
		}
		
		/// <summary>
		/// Copies the list command's items, highlight, selection and text into the editor; with
		/// fillItems false only selection or text are applied, and nothing happens if the command
		/// is not an IListCommand.
		/// </summary>
		private void UpdateItems(bool fillItems)
		{
			Devart.Shell.IListCommand listCommand = this.pE6U as Devart.Shell.IListCommand;
			if ((listCommand == null))
			{
				return;
			}
			try
			{
				RepositoryItemComboBox comboBox = this.GetRepositoryItem();
				bool updateSelectedItem = true;
				
				Devart.Guard.ArgumentNotNull(this.ComboBox, "ComboBox");
				
				Devart.Guard.ArgumentNotNull(this.ComboBox.Manager, "ComboBox.Manager");
				// When the bar manager's open editor belongs to this item, the items are written
				// into that editor's own Properties, and its selection and text are left as the
				// user has them.
				DevExpress.XtraEditors.ComboBoxEdit activeComboBox = this.ComboBox.Manager.ActiveEditor as DevExpress.XtraEditors.ComboBoxEdit;
				if ((activeComboBox != null))
				{
					
					Devart.Guard.ArgumentNotNull(this.ComboBox.Manager.ActiveEditItemLink, "ComboBox.Manager.ActiveEditItemLink");
					
					Devart.Guard.ArgumentNotNull(this.ComboBox.Manager.ActiveEditItemLink.Item, "ComboBox.Manager.ActiveEditItemLink.Item");
					
					Devart.Guard.ArgumentNotNull(this.BarItem, "BarItem");
					if ((this.ComboBox.Manager.ActiveEditItemLink.Item.Name 
									== this.BarItem.Name))
					{
						comboBox = activeComboBox.Properties;
						updateSelectedItem = false;
					}
				}
				
				Devart.Guard.ArgumentNotNull(comboBox, "comboBox");
				// Set so that events raised while filling do not send the values straight back to
				// the command.
				this.updating = true;
				try
				{
					if (fillItems)
					{
						// Each item is inserted at index 0, ahead of existing entries and in
						// reverse order: command items A, B over an existing list X give B, A, X.
						if ((AE6x == Devart.Shell.CommandBarControlType.Search))
						{
							foreach (Devart.Shell.IListCommandItem item in listCommand.Items)
							{
								comboBox.Items.Insert(0, Devart.Guard.ArgumentNotNull(item, "item").Text);
							}
						}
						else
						{
							// Despite its name, listIsEqual being true means the list is rebuilt:
							// it starts true when the counts differ and turns true at the first
							// position where AreItemsEqual fails.
							System.Boolean listIsEqual = !(((System.Collections.CollectionBase) (comboBox.Items)).Count == (listCommand.Items.Length));
							if ((!listIsEqual))
							{
								for (
								int i = 0;
								(i < (listCommand.Items.Length));
								i++)
								{
									if ((!this.AreItemsEqual(Devart.Guard.ArgumentNotNull(comboBox.Items[i], "comboBox.Items[i]"), Devart.Guard.ArgumentNotNull(listCommand.Items[i], "listCommand.Items[i]"))))
									{
										listIsEqual = true;
										break;
									}
								}
							}
							if (listIsEqual)
							{
								((System.Collections.CollectionBase) (comboBox.Items)).Clear();
								foreach (Devart.Shell.IListCommandItem item in listCommand.Items)
								{
									comboBox.Items.Add(this.CreateComboBoxItem(Devart.Guard.ArgumentNotNull(item, "item in listCommand.Items")));
								}
							}
						}
						// The command's highlight is taken after the items, so GetFontForItem
						// matches it against the new list.
						this.SetMeasuringFont(listCommand.HighlightItem);
					}
					if (updateSelectedItem)
					{
						// SearchAllProjects follows the command's index; every other type follows
						// its text.
						if ((AE6x == Devart.Shell.CommandBarControlType.SearchAllProjects))
						{
							this.SelectedIndex = listCommand.SelectedIndex;
						}
						else
						{
							this.Text = listCommand.Text;
						}
					}
				}
				finally
				{
					this.updating = false;
				}
			}
			catch (System.Exception error)
			{
				// ApplicationException and OperationCanceledException pass through unchanged; any
				// other error is wrapped with the command's name, group and the current stack,
				// with the original as inner exception.
				if ((error is System.ApplicationException 
							|| (error is System.OperationCanceledException)))
				{
					throw;
				}
				throw new System.Exception(("Exception during processing command: "
										+ (listCommand.Name + (": "
												+ (listCommand.Group + (System.Environment.NewLine + ("Current stack" + (System.Environment.NewLine + System.Environment.StackTrace))))))), error);
			}
		}
		
		/// <summary>
		/// Copies the control's current state into the list command before an update; it is skipped
		/// while updating so values UpdateItems is applying are not read back half-done. FillItems
		/// stays false for SearchNameInEditor.
		/// </summary>
		public override void PrepareForUpdate()
		{
			if (updating)
			{
				return;
			}
			Devart.Shell.IListCommand listCommand = this.pE6U as Devart.Shell.IListCommand;
			if ((listCommand != null))
			{
				listCommand.FillItems = (((AE6x != CommandBarControlType.SearchNameInEditor)));
				listCommand.Clear();
				listCommand.SelectedIndex = this.SelectedIndex;
				listCommand.HighlightItem = (this.GetMeasuringFont() as string);
				listCommand.Text = this.Text;
			}
		}
		
		/// <summary>
		/// A full update only clears the text and returns; otherwise items are refilled, except for
		/// SearchNameInEditor, where only selection or text is synced.
		/// </summary>
		public override void UpdateState(bool fullUpdateState)
		{
			base.UpdateState(fullUpdateState);
			if (fullUpdateState)
			{
				this.Text = string.Empty;
				return;
			}
			this.UpdateItems((AE6x != CommandBarControlType.SearchNameInEditor));
		}
		
		
		
		/// <summary>
		/// While AE6g is null the stored CE6P answers; afterwards the value comes from the paint
		/// style, where Standard means no caption.
		/// </summary>
		public override bool CaptionVisible
		{
			get
			{
				if ((this.AE6g == null))
				{
					return this.CE6P;
				}
				return ((this.ComboBox.PaintStyle != DevExpress.XtraBars.BarItemPaintStyle.Standard));
			}
			set
			{
				this.CE6P = value;
				if ((this.AE6g != null))
				{
					if (value)
					{
						(this.ComboBox.PaintStyle) = DevExpress.XtraBars.BarItemPaintStyle.Caption;
					}
					else
					{
						(this.ComboBox.PaintStyle) = DevExpress.XtraBars.BarItemPaintStyle.Standard;
					}
				}
			}
		}
		
		/// <summary>
		/// On a Bar, visibility maps onto Enabled: hiding disables the control, and showing changes
		/// nothing.
		/// </summary>
		public override bool Visible
		{
			get
			{
				if (this.rE6Y.NativeItem is DevExpress.XtraBars.Bar)
				{
					return this.Enabled;
				}
				return base.Visible;
			}
			set
			{
				if (this.rE6Y.NativeItem is DevExpress.XtraBars.Bar)
				{
					if (!value)
					{
						this.Enabled = false;
					}
					return;
				}
				base.Visible = value;
			}
		}
		
		#region ICommandBarComboBox Members
		
		public virtual string this[int index]
		{
			get { return ((string) (this.GetRepositoryItem().Items[index])); }
			
			set { this.GetRepositoryItem().Items[index] = value; }
		}
		
		public int ItemCount
		{
			get { return ((System.Collections.CollectionBase) (this.GetRepositoryItem().Items)).Count; }
		}
		
		/// <summary>
		/// An in-range value selects that item's value; an out-of-range value such as -1 clears the
		/// text only for SearchAllProjects, and for other types the shown value stays. The index is
		/// stored either way.
		/// </summary>
		public virtual int SelectedIndex
		{
			get { return selectedIndex; }
			
			set
			{
				if (((value >= 0)
							&& (value < ((System.Collections.CollectionBase) (this.GetRepositoryItem().Items)).Count)))
				{
					this.ComboBox.EditValue = this.GetRepositoryItem().Items[value];
				}
				else
				{
					if ((this.AE6x == Devart.Shell.CommandBarControlType.SearchAllProjects))
					{
						this.ComboBox.EditValue = string.Empty;
					}
				}
				selectedIndex = value;
			}
		}
		
		/// <summary>
		/// Reads the open editor when this item is the one being edited, otherwise the bar item's
		/// EditValue; both are cast to string.
		/// </summary>
		public virtual string Text
		{
			get
			{
				DevExpress.XtraEditors.ComboBoxEdit activeComboBox = this.ComboBox.Manager.ActiveEditor as DevExpress.XtraEditors.ComboBoxEdit;
				if (((activeComboBox != null) 
							&& (this.ComboBox.Manager.ActiveEditItemLink.Item.Name 
									== this.BarItem.Name)))
				{
					return ((string) (activeComboBox.EditValue));
				}
				return ((string) (this.ComboBox.EditValue));
			}
			
			set
			{
				// The comparison is between objects, so it is by reference, and an equal string
				// held in another instance is still assigned.
				if ((this.ComboBox.EditValue != ((object) (value))))
				{
					this.ComboBox.EditValue = value;
				}
			}
		}
		
		/// <summary>
		/// Before AE6g exists, reads and writes go to the width field only; afterwards they also go
		/// to the bar item.
		/// </summary>
		public int Width
		{
			get
			{
				if ((this.AE6g == null))
				{
					return this.width;
				}
				return this.ComboBox.Width;
			}
			
			set
			{
				this.width = value;
				if ((this.AE6g != null))
				{
					this.ComboBox.Width = value;
				}
			}
		}
		
		/// <summary>
		/// For Search a new entry goes to the top once the list has items and index 0 is returned;
		/// otherwise it is appended and the index from Add is returned.
		/// </summary>
		public virtual int AddItem(string item)
		{
			if ((this.AE6x == CommandBarControlType.Search))
			{
				if ((((System.Collections.CollectionBase) (this.GetRepositoryItem().Items)).Count > 0))
				{
					this.GetRepositoryItem().Items.Insert(0, item);
					return 0;
				}
			}
			return this.GetRepositoryItem().Items.Add(item);
		}
		
		public void ClearItems()
		{
			((System.Collections.CollectionBase) (this.GetRepositoryItem().Items)).Clear();
		}
		
		public void RemoveItem(int index)
		{
			((System.Collections.CollectionBase) (this.GetRepositoryItem().Items)).RemoveAt(index);
		}
		
		/// <summary>
		/// Raised by InvokeComboBoxCommand after the command has run.
		/// </summary>
		public event System.EventHandler Change;
		#endregion
		
		/// <summary>
		/// Copies selection, highlight and text into a list command, then invokes it through rE6Y.
		/// For a list command this happens only when the text changed or the list is empty; with 5
		/// items and the same text it returns early, and Change is not raised. A command that is
		/// not a list command is always invoked.
		/// </summary>
		private void InvokeComboBoxCommand()
		{
			if (!updating)
			{
				updating = true;
				try
				{
					if ((this.pE6U != null))
					{
						Devart.Shell.IListCommand listCommand = this.pE6U as Devart.Shell.IListCommand;
						if ((listCommand != null))
						{
							listCommand.SelectedIndex = this.SelectedIndex;
							listCommand.HighlightItem = (this.GetMeasuringFont() as string);
							// Worked out before Text is overwritten on the next line, which would
							// make the comparison always equal.
							bool textChanged = ((this.ItemCount == 0) 
										|| (listCommand.Text != this.Text));
							listCommand.Text = this.Text;
							if ((!textChanged))
							{
								return;
							}
						}
						this.rE6Y.InvokeCommand(this);
					}
				}
				finally
				{
					updating = false;
				}
				if ((this.Change != null))
				{
					this.Change(this, System.EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Commits typed text for the search types when the editor validates.
		/// </summary>
		private void repositoryItemComboBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.InvokeComboBoxCommand();
		}
		
		/// <summary>
		/// Acts only while the bar manager has an active editor, so values set from code with no
		/// editor open do not invoke the command.
		/// </summary>
		private void repositoryItemComboBox_SelectedValueChanged(object sender, System.EventArgs e)
		{
			if (((this.ComboBox.Manager.ActiveEditor != null)))
			{
				this.InvokeComboBoxCommand();
			}
		}
		
		/// <summary>
		/// Saves width and caption, then shows the caption, enables the item and sets a fixed width
		/// of 90 for the length of customization.
		/// </summary>
		private void BarManager_StartCustomization(object sender, System.EventArgs e)
		{
			widthBeforeCustomization = this.ComboBox.Width;
			captionVisibleBeforeCustomization = this.CaptionVisible;
			this.CaptionVisible = true;
			this.ComboBox.Enabled = true;
			this.ComboBox.Width = 90;
		}
		
		/// <summary>
		/// Width and caption come back from the saved values, but Enabled is taken from the
		/// command, not from before.
		/// </summary>
		private void BarManager_EndCustomization(object sender, System.EventArgs e)
		{
			this.ComboBox.Width = widthBeforeCustomization;
			this.CaptionVisible = captionVisibleBeforeCustomization;
			this.ComboBox.Enabled = pE6U.Enabled;
		}
		
		/// <summary>
		/// Copies the open editor's index into SelectedIndex, which also sets the bar item's value.
		/// </summary>
		private void repositoryItemComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (((this.ComboBox.Manager.ActiveEditor != null)))
			{
				this.SelectedIndex = ((DevExpress.XtraEditors.ComboBoxEdit) (this.ComboBox.Manager.ActiveEditor)).SelectedIndex;
				if (((this.AE6x == Devart.Shell.CommandBarControlType.SearchNameInEditor) 
							&& (this.SelectedIndex > -1)))
				{
					this.InvokeComboBoxCommand();
				}
			}
		}
		
		private void Items_CollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
		{
			this.SetMaxWidth(0);
		}
		
		/// <summary>
		/// Before the drop-down opens, selects the typed text, clears the list command and sets
		/// FillItems. It asks rE6Y to update the command, then fills the editor from it. updating
		/// makes PrepareForUpdate return at once if it is reached meanwhile, and FillItems is reset
		/// even on failure.
		/// </summary>
		private void repositoryItemComboBox_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (updating)
			{
				return;
			}
			DevExpress.XtraEditors.ComboBoxEdit comboEdit = this.ComboBox.Manager.ActiveEditor as DevExpress.XtraEditors.ComboBoxEdit;
			if ((comboEdit != null))
			{
				comboEdit.SelectAll();
			}
			Devart.Shell.IListCommand listCommand = this.Command as Devart.Shell.IListCommand;
			if ((listCommand != null))
			{
				listCommand.Clear();
				listCommand.FillItems = true;
				this.updating = true;
				try
				{
					this.rE6Y.UpdateCommand(this);
					this.UpdateItems(true);
				}
				finally
				{
					listCommand.FillItems = false;
					this.updating = false;
				}
			}
		}
		
		/// <summary>
		/// Applies the highlight font to the drawn item, so drawing and measuring agree.
		/// </summary>
		private void repositoryItemComboBox_DrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
		{
			e.Appearance.Font = this.GetFontForItem(e.Item);
		}
	}
	
	#region ToolbarControls
	
	/// <summary>
	/// Sub-menu button whose enabled and visible state can follow the controls of an attached
	/// command bar.
	/// </summary>
	internal class SubMenuControl : HE6n
	{
		/// <summary>
		/// Set through SetCommandBar; while null, UpdateState changes only the name and
		/// description.
		/// </summary>
		private Devart.Shell.ICommandBar commandBar;
		
		
		public SubMenuControl(GEjm owner, CommandBarControlType type, ICommand command, int position)
			: base(owner, type, command, position)
		{
		}
		
		#region ICommandBarControl Members
		
		/// <summary>
		/// With a command bar and no command of its own, the item is enabled if the bar has any
		/// controls. It is visible once one control has no command or has a visible command; for
		/// example, a hidden command followed by a visible one makes it visible at the second. An
		/// empty caption falls back to the bar's display name.
		/// </summary>
		public override void UpdateState(bool fullUpdateState)
		{
			base.UpdateState(fullUpdateState);
			if ((fullUpdateState 
						&& ((this.AE6g != null))))
			{
				if ((this.pE6U != null))
				{
					(this.AE6g.Name) = (pE6U.Group + ("." + pE6U.Name));
				}
				(this.AE6g.Description) = this.AE6g.Hint;
			}
			if ((this.commandBar != null))
			{
				if ((this.pE6U == null))
				{
					this.Enabled = this.commandBar.Controls.Count > 0;
					bool visible = false;
					foreach (Devart.Shell.ICommandBarControl control in this.commandBar.Controls)
					{
						if ((control.Command != null))
						{
							((Devart.Shell.ICommandTarget) Devart.Shell.ServiceManager.Commands).UpdateCommand(control.Command, null);
							if (control.Command.Visible)
							{
								visible = true;
							}
						}
						else
						{
							visible = true;
						}
						if (visible)
						{
							break;
						}
					}
					this.Visible = visible;
				}
				if (string.IsNullOrEmpty(this.Caption))
				{
					this.Caption = this.commandBar.DisplayName;
				}
			}
		}
		#endregion
		
		internal void SetCommandBar(Devart.Shell.ICommandBar bar)
		{
			commandBar = bar;
		}
		
		/// <summary>
		/// Creates the sub-menu item with an empty caption, links it back through Tag, wires menu
		/// opening and clicks, and registers it with the bar manager.
		/// </summary>
		protected override void CreateBarItem()
		{
			DevExpress.XtraBars.BarSubItem item = new DevExpress.XtraBars.BarSubItem(rE6Y.BarManager, "");
			(item.Id) = rE6Y.BarManager.GetNewItemId();
			(item.Tag) = this;
			item.CanOpenMenuEvent += new DevExpress.XtraBars.CanOpenMenuEventHandler(this.defaultToolbarItem_CanOpenMenu);
			item.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.defaultToolbarItem_ItemClick);
			this.rE6Y.BarManager.Items.Add(item);
			this.BarItem = item;
		}
		
		/// <summary>
		/// cancel is set true only when the item is enabled and the attached bar has at least one
		/// control; otherwise it is false.
		/// </summary>
		protected virtual void defaultToolbarItem_CanOpenMenu(DevExpress.XtraBars.BarCustomContainerItem sender, ref bool cancel)
		{
			cancel = (this.AE6g.Enabled 
						&& ((this.commandBar != null) 
							&& (this.commandBar.Controls.Count > 0)));
		}
		
		/// <summary>
		/// IE6Z blocks a second click from being handled while OnItemClicked is still running.
		/// </summary>
		protected virtual void defaultToolbarItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if (!this.IE6Z)
			{
				this.IE6Z = true;
				try
				{
					this.rE6Y.OnItemClicked(this);
				}
				finally
				{
					this.IE6Z = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Sub-menu variant whose menu check looks only at whether the bar item is enabled, not at the
	/// attached bar's controls.
	/// </summary>
	internal sealed class EnabledSubMenuControl : SubMenuControl
	{
		public EnabledSubMenuControl(GEjm owner, CommandBarControlType type, ICommand command, int position)
			: base(owner, type, command, position)
		{
		}

		/// <summary>
		/// cancel mirrors BarItem.Enabled, with no check of the attached bar.
		/// </summary>
		protected override void defaultToolbarItem_CanOpenMenu(DevExpress.XtraBars.BarCustomContainerItem sender, ref bool cancel)
		{
			cancel = this.BarItem.Enabled;
		}
	}
    #endregion
	
	#region StandardControls
	
	/// <summary>
	/// Button-type control with no command whose bar item is the bar manager's docking menu item.
	/// </summary>
	internal class DockingMenuControl : HE6n
	{
		
		public DockingMenuControl(GEjm owner, int buttonPosition)
			: base(owner, CommandBarControlType.Button, null, buttonPosition)
		{
		}
		
		protected override void CreateBarItem()
		{
			this.AE6g = new DevExpress.XtraBars.BarDockingMenuItem();
		}
	}
	#endregion
	
	#region PopupControl
	
	/// <summary>
	/// List box control shown in a popup, filled from a list command; clicking an item invokes the
	/// command through the owner.
	/// </summary>
	internal class ListBoxPopupControl : Devart.Shell.ICommandBarListBox, Devart.Shell.ICommandBarControl
	{
		protected GEjm owner;
		
		protected Devart.Shell.CommandBarControlType type;
		private Devart.Shell.ListBoxInfoControl listBox;
		private Devart.Shell.IListCommand command;
		private string caption;
		private bool captionVisible;
		
		public ListBoxPopupControl(GEjm owner, Devart.Shell.CommandBarControlType type, Devart.Shell.IListCommand command)
		{
			this.command = command;
			this.owner = owner;
			this.type = type;
			listBox = new Devart.Shell.ListBoxInfoControl();
			// Undo mode is turned on only for the command named UndoListPopup.
			listBox.Undo = (command.Name == "UndoListPopup");
			listBox.Dock = DockStyle.Fill;
			// The click handler invokes the owner's command with this control.
			listBox.ItemClick += new System.EventHandler(this.listBox_DoubleClick);
		}
		
		public Devart.Shell.ListBoxInfoControl GetListBox()
		{
			return listBox;
		}
		
		/// <summary>
		/// Rebuilds the list from the command's item texts, sizes the popup container to the list's
		/// visible height and selects the first entry. owner is cast through sEG9 to reach its
		/// NativeItem.
		/// </summary>
		public void UpdateView()
		{
			((System.Collections.CollectionBase) (listBox.Items)).Clear();
			foreach (Devart.Shell.IListCommandItem item in command.Items)
			{
				listBox.Items.Add(item.Text);
			}
			((System.Windows.Forms.Control) ((((object) this.owner) as sEG9).NativeItem as DevExpress.XtraBars.PopupControlContainer)).Height = listBox.VisibleHeight;
			this.SelectedIndex = 0;
		}
		
		#region ICommandBarControl Members
		public string Caption
		{
			get { return caption; }
			
			set { caption = value; }
		}
		
		public bool CaptionVisible
		{
			get { return captionVisible; }
			
			set { captionVisible = value; }
		}
		
		public ICommand Command
		{
			get { return command; }
		}
		
		public bool Enabled
		{
			get { return listBox.Enabled; }
			
			set { listBox.Enabled = value; }
		}
		
		/// <summary>
		/// Always -1; setting it throws InvalidOperationException.
		/// </summary>
		public int Position
		{
			get { return -1; }
			
			set { throw new System.InvalidOperationException("Position changing is not allowed."); }
		}
		
		/// <summary>
		/// Shortcut and ToolTip accept any value and keep none of them.
		/// </summary>
		public IShortcutTableEntry Shortcut
		{
			get { return null; }
			
			set { }
		}
		
		public string ToolTip
		{
			get { return ""; }
			
			set { }
		}
		
		public Devart.Shell.CommandBarControlType Type
		{
			get { return type; }
		}
		
		public bool Visible
		{
			get { return listBox.Visible; }
			
			set { listBox.Visible = value; }
		}
		
		public Devart.Shell.ICommandBar ParentBar
		{
			get { return owner; }
		}
		
		public string this[int index]
		{
			get { return ((string) (listBox.Items[index])); }
			
			set { listBox.Items[index] = value; }
		}
		
		public int ItemCount
		{
			get { return listBox.Items.Count; }
		}
		
		public int SelectedIndex
		{
			get { return listBox.SelectedIndex; }
			
			set { listBox.SelectedIndex = value; }
		}
		
		public int Width
		{
			get { return listBox.Width; }
			
			set { listBox.Width = value; }
		}
		
		public int AddItem(string item)
		{
			return listBox.Items.Add(item);
		}
		
		public void ClearItems()
		{
			((System.Collections.CollectionBase) (listBox.Items)).Clear();
		}
		
		public void RemoveItem(int index)
		{
			((System.Collections.CollectionBase) (listBox.Items)).RemoveAt(index);
		}
		#endregion
		private void listBox_DoubleClick(object sender, System.EventArgs e)
		{
			this.owner.InvokeCommand(this);
		}
    }
    #endregion
	
	#region ListCommand
	/// <summary>
	/// Plain text item with an image index, which defaults to -1; ToString returns the text, so the
	/// combo box can compare it by text.
	/// </summary>
	internal sealed class ListCommandItem : Devart.Shell.IListCommandItem
	{
		private string text;
		private int imageIndex;
		public ListCommandItem(string text, int imageIndex = -1)
		{
			Text = text;
			ImageIndex = imageIndex;
		}

        #region IListCommandItem Members
        public string Text
		{
			get { return text; }
			
			set { text = value; }
		}
		
		public int ImageIndex
		{
			get { return imageIndex; }
			
			set { imageIndex = value; }
		}
		#endregion
		public override string ToString()
		{
			return Text;
		}
	}
	
	/// <summary>
	/// Command holding a list of text items, a selected index, a highlight and an image list,
	/// filled through AddItem and emptied by Clear.
	/// </summary>
	internal sealed class ListCommand : Devart.Shell.Command, Devart.Shell.IListCommand, Devart.Shell.ICommand
	{
		private string highlightItem;
		private bool fillItems;
		private System.Collections.Generic.List<Devart.Shell.IListCommandItem> items;
		
		/// <summary>
		/// Starts at -1, meaning no item selected.
		/// </summary>
		private int selectedIndex = -1;
		private Devart.Shell.IImageCollection imageList;
		public ListCommand(string name, string enabledImage, string disabledImage, string group, string caption, int id, Devart.Shell.CommandBehaviour behaviour)
			: base(name, enabledImage, disabledImage, group, caption, id, behaviour)
		{
			this.items = new System.Collections.Generic.List<Devart.Shell.IListCommandItem>();
		}
		
		#region IListCommand Members
		
		public int SelectedIndex
		{
			get { return selectedIndex; }
			
			set { selectedIndex = value; }
		}
		
		public bool FillItems
		{
			get { return fillItems; }
			
			set { fillItems = value; }
		}
		
		/// <summary>
		/// Returns a new array on each call, so changing the array does not change the list.
		/// </summary>
		public Devart.Shell.IListCommandItem[] Items
		{
			get { return this.items.ToArray(); }
		}
		
		/// <summary>
		/// Kept only when some item has exactly that text, otherwise stored as null: with items "a"
		/// and "b", setting "b" keeps "b", setting "c" gives null, and any value on an empty list
		/// gives null.
		/// </summary>
		public string HighlightItem
		{
			get { return highlightItem; }
			
			set
			{
				if (((this.items != null) 
							&& this.RearrangeItems(value)))
				{
					highlightItem = value;
				}
				else
				{
					highlightItem = null;
				}
			}
		}
		
		public Devart.Shell.IImageCollection ImageList
		{
			get { return this.imageList; }
			
			set { imageList = value; }
		}
		
		/// <summary>
		/// Appends without checking for duplicate texts.
		/// </summary>
		public void AddItem(string text, int imageIndex = -1)
		{
			this.items.Add(new ListCommandItem(text, imageIndex));
		}
		
		public void Clear()
		{
			this.items.Clear();
		}
		
		#endregion
		/// <summary>
		/// Only checks whether an item with exactly this text exists; the order of items is not
		/// changed.
		/// </summary>
		private bool RearrangeItems(string item)
		{
			foreach (Devart.Shell.IListCommandItem commandItem in this.items)
			{
				if ((commandItem.Text == item))
				{
					return true;
				}
			}
			return false;
		}
	}
	#endregion

    #region Resources
    /// <summary>
    /// Named group of commands with an id, kept by command name and disposed together.
    /// </summary>
    internal sealed class CommandSubsystem : System.IDisposable
	{
		private string name;
		private System.Guid subsystemId;
		private System.Collections.Hashtable commands;
		public CommandSubsystem(string name, System.Guid subsystemId)
		{
			this.name = name;
			this.subsystemId = subsystemId;
		}
		
		public string Name
		{
			get { return name; }
		}
		
		public System.Guid GetSubsystemId()
		{
			return subsystemId;
		}
		
		/// <summary>
		/// The table is created on first use, so Dispose has nothing to do if no command was ever
		/// added.
		/// </summary>
		public System.Collections.Hashtable Commands
		{
			get
			{
				if ((commands == null))
				{
					commands = new System.Collections.Hashtable();
				}
				return commands;
			}
		}
		
		/// <summary>
		/// Hashtable.Add throws ArgumentException for a name that is already present.
		/// </summary>
		public void AddCommand(Devart.Shell.ICommand command)
		{
			this.Commands.Add(command.Name, command);
		}
		
		/// <summary>
		/// Returns null for an unknown name or for a value that is not an ICommand.
		/// </summary>
		public Devart.Shell.ICommand FindCommand(string name)
		{
			return (this.Commands[name] as Devart.Shell.ICommand);
		}
		
		/// <summary>
		/// Disposes every stored command, each cast to Command, then empties the table, so a second
		/// call finds nothing left.
		/// </summary>
		public void Dispose()
		{
			if ((commands != null))
			{
				foreach (Devart.Shell.Command command in commands.Values)
				{
					command.Dispose();
				}
				commands.Clear();
			}
		}
	}
	#endregion
}
