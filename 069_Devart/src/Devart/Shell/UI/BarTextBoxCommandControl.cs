/*
 * Shows a list command as a combo box editor on a bar. PostInit builds the repository combo, wires
 * its events and the bar manager's customization events, then assigns a BarEditItem as the bar
 * item. When the drop-down is about to open, the command is refreshed and its items are loaded,
 * optionally on a background task with animated loading text. The items are then copied into the
 * editor with the command's selected item marked. Choosing an entry, through validation in menus
 * or through selection elsewhere, calls the manager's InvokeCommand; the selected entry is
 * measured and drawn in bold.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;

using DevExpress.XtraBars;

namespace Devart.Shell.UI
{
	internal class BarTextBoxCommandControl : AbstractBarCommandControl
	{
		#region Constructors

		public BarTextBoxCommandControl(IBarManager manager, CommandBarControlType controlType, ICommand command, int position) :
			base(manager, controlType, command, position)
		{
		}

		#endregion

		private object selectedItem;

		public object SelectedItem
		{
			get { return selectedItem; }
			set { selectedItem = value; }
		}

		/// <summary>
		/// Re-entrancy flag, set while the drop-down list is being filled or a command is being
		/// invoked. While it is set, nested editor events that reach QueryPopUp or
		/// ChangeSelectedItem do nothing.
		/// </summary>
		private bool listCreated;

		private Font boldFont;
		/// <summary>
		/// Editor text saved before the loading text is shown, and restored afterwards by
		/// UnmixNameplateText.
		/// </summary>
		private string oldText;

		#region Properties

		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox;

		protected DevExpress.XtraEditors.Repository.RepositoryItemComboBox RepositoryComboBox
		{
			get { return repositoryItemComboBox; }
			private set { repositoryItemComboBox = value; }
		}

		/// <summary>
		/// Cached drop-down width; 0 means stale. It is recalculated on the next MeasureItem and
		/// reset whenever the item collection changes.
		/// </summary>
		private int maxItemWidth;

		protected int MaxItemWidth
		{
			get { return maxItemWidth; }
			set { maxItemWidth = value; }
		}

		/// <summary>
		/// While set, UpdateSelectedItem leaves the editor value alone, so an open or filling list
		/// is not overwritten by a command refresh.
		/// </summary>
		private bool supressUpdateCommand = false;

		protected bool SupressUpdateCommand
		{
			get { return supressUpdateCommand; }
			private set { supressUpdateCommand = value; }
		}

		protected DevExpress.XtraBars.BarEditItem EditItem
		{
			// Reading BarItem here may run PostInit. The cast assumes PostInit assigned a
			// BarEditItem.
			get { return (DevExpress.XtraBars.BarEditItem)this.BarItem; }
		}

		#endregion
		protected override void PostInit()
		{
			// The combo must exist before InitComboBox, because InitComboBox wires events on it.
			this.RepositoryComboBox = this.CreateComboBox(this.Type);
			this.InitComboBox(this.Type);
		}

		protected virtual DevExpress.XtraEditors.Repository.RepositoryItemComboBox CreateComboBox(CommandBarControlType controlType)
		{
			return new DevExpress.XtraEditors.Repository.RepositoryItemComboBox { AutoComplete = true };
		}

		protected virtual void InitComboBox(CommandBarControlType controlType)
		{
			// In a menu the user types text, which is committed on Validating. Elsewhere the
			// editor is a non-focusable, read-only picker whose selection change invokes the
			// command.
			if (controlType == CommandBarControlType.Menu)
				this.RepositoryComboBox.Validating += new System.ComponentModel.CancelEventHandler(repositoryItemComboBox1_Validating);
			else
			{
				this.RepositoryComboBox.AllowFocused = false;
				this.RepositoryComboBox.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
				this.RepositoryComboBox.SelectedValueChanged += new System.EventHandler(repositoryItemComboBox1_SelectedValueChanged);
				this.RepositoryComboBox.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			}

			this.RepositoryComboBox.QueryPopUp += new System.ComponentModel.CancelEventHandler(repositoryItemComboBox1_QueryPopUp);
			this.RepositoryComboBox.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(repositoryItemComboBox1_CloseUp);

			this.RepositoryComboBox.DrawItem += new DevExpress.XtraEditors.ListBoxDrawItemEventHandler(repositoryItemComboBox1_DrawItem);
			this.RepositoryComboBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(MeasureItem);
			this.RepositoryComboBox.Items.CollectionChanged += new System.ComponentModel.CollectionChangeEventHandler(Items_CollectionChanged);
			this.RepositoryComboBox.DropDownRows = 25;

			// The repository item must be registered with the bar manager before the BarEditItem
			// is created over it.
			this.Manager.BarManager.RepositoryItems.Add(this.RepositoryComboBox);

			#region BarManager

			this.Manager.BarManager.StartCustomization += new System.EventHandler(barManager_StartCustomization);
			this.Manager.BarManager.EndCustomization += new System.EventHandler(barManager_EndCustomization);

			DevExpress.XtraBars.BarEditItem item = new DevExpress.XtraBars.BarEditItem(this.Manager.BarManager, this.RepositoryComboBox);
			item.Id = this.Manager.BarManager.GetNewItemId();
			item.Tag = this;
			item.Name = Command.Group + "." + Command.Name;
			// Width and PaintItemText only touch the edit item once it exists, so values set
			// earlier were kept in maxWidth and visible; they are re-applied here.
			this.BarItem = item;
		    Width = maxWidth;
		    PaintItemText = visible;

            // if after font loading floating point unit has exception mask, module fails.
            Devart.Shell.Common.Utils.WinUtils.FixFPU();
            // Same family and size as the editor font, in bold; GetFont returns it for the
            // selected entry.
            this.boldFont = new System.Drawing.Font(RepositoryComboBox.Appearance.Font.FontFamily, RepositoryComboBox.Appearance.Font.Size, FontStyle.Bold);
			#endregion
		}

		/// <summary>
		/// Decides what object is placed into the drop-down for each command item. The default is
		/// its string form.
		/// </summary>
		protected virtual object ConvertCommandItem(object item)
		{
			return item.ToString();
		}

		protected virtual void MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			DevExpress.XtraEditors.ComboBoxEdit combo = sender as DevExpress.XtraEditors.ComboBoxEdit;
			if (combo == null) return;

			if (this.MaxItemWidth == 0)
				CalculateMaxItemWidth(combo);

			e.ItemWidth = this.MaxItemWidth;
		}

		protected virtual int MeasureItemWidth(object item, System.Drawing.Graphics gp, int maxItemWidth)
		{
			// Returns the larger of this entry's text width and the running maximum.
			return Math.Max(Convert.ToInt32(gp.MeasureString(item.ToString(), GetFont(item)).Width), maxItemWidth);
		}

		protected Font GetFont(object item)
		{
			if (this.SelectedItem != null)
			{
				// An entry counts as selected when it matches by string form or by Equals.
				if (item.ToString() == this.SelectedItem.ToString() || item.Equals(this.SelectedItem))
					return boldFont;
			}
			return this.RepositoryComboBox.AppearanceDropDown.Font;
		}

		protected virtual void UpdateSelectedItem()
		{
			if (this.SupressUpdateCommand)
				return;
			// Copies the command's current selection into the editor unless an open drop-down
			// suppresses it.
			IListCommand listCommand = this.Command as IListCommand;
			DevExpress.XtraBars.BarEditItem item = this.EditItem;
			item.EditValue = listCommand.SelectedItem;
		}

		/// <summary>
		/// Converts a chosen entry back into the value passed to InvokeCommand. The default is its
		/// string form.
		/// </summary>
		protected virtual object GetCommandItem(object item)
		{
			return item.ToString();
		}

		#region private methods

		private void CalculateMaxItemWidth(DevExpress.XtraEditors.ComboBoxEdit item)
		{
			Graphics gp = item.CreateGraphics();
			// Starts from the editor width, so the drop-down is never narrower than the editor.
			// For example, editor 100 and entries 80 and 120 give 100, then 100, then 120.
			int maxItemWidth = item.Width;

			for (int i = 0; i < this.RepositoryComboBox.Items.Count; i++)
				maxItemWidth = this.MeasureItemWidth(this.RepositoryComboBox.Items[i], gp, maxItemWidth);

			gp.Dispose();
			this.MaxItemWidth = maxItemWidth;
		}

		#endregion

		public override void ResetItems(bool isSwitch)
		{
			base.ResetItems(isSwitch);
			// A switch clears the editor text; a plain reset re-syncs the selected value from the
			// command.
			if (isSwitch)
			{
				DevExpress.XtraBars.BarEditItem item = this.EditItem;
				item.EditValue = string.Empty;
			}
			else
			{
				this.UpdateSelectedItem();
			}
		}

		public override bool PaintItemText
		{
			get
			{
				// Before creation the stored flag is returned. Afterwards, text counts as painted
				// whenever PaintStyle is not Standard.
				if (this.barItem == null)
					return this.visible;
				else
					return this.EditItem.PaintStyle != BarItemPaintStyle.Standard;
			}
			set
			{
				// Stored always, so that InitComboBox can apply it to an item created later.
				this.visible = value;
				if (this.barItem != null)
				{
					if (value)
						this.EditItem.PaintStyle = BarItemPaintStyle.Caption;
					else
						this.EditItem.PaintStyle = BarItemPaintStyle.Standard;
				}
			}
		}

		public override bool Visible
		{
			get
			{
				// On a Bar owner, visibility maps to Enabled. Hiding disables the item, while
				// setting true leaves Enabled unchanged.
				if (this.Manager.Owner is DevExpress.XtraBars.Bar)
					return this.Enabled;
				else
					return base.Visible;
			}
			set
			{
				if (this.Manager.Owner is DevExpress.XtraBars.Bar)
				{
					if (!value)
						this.Enabled = false;
				}
				else
				{
					base.Visible = value;					
				}
			}
		}

		public virtual string this[int index]
		{
			get
			{
				// The cast requires the entry to be a string, otherwise it throws
				// InvalidCastException.
				return (string)this.RepositoryComboBox.Items[index];
			}
			set
			{
				this.RepositoryComboBox.Items[index] = value;
			}
		}

		public int Count
		{
			get { return this.RepositoryComboBox.Items.Count; }
		}

		private int selectedIndex = 0;

		public virtual int SelectedIndex
		{
			get { return selectedIndex; }
			set { selectedIndex = value; }
		}

		private int maxWidth;

		public int Width
		{
			get
			{
				// Before the item exists, the width lives in maxWidth and is applied by
				// InitComboBox.
				if (this.barItem == null)
					return this.maxWidth;
				else
					return this.EditItem.Width;
			}
			set
			{
				maxWidth = value;
				if (this.barItem != null)
					this.EditItem.Width = value;
			}
		}

		#region Methods
		protected virtual int Add(object value)
		{
			return this.RepositoryComboBox.Items.Add(value);
		}
		protected void Clear()
		{
			this.RepositoryComboBox.Items.Clear();
		}

		protected void RemoveAt(int index)
		{
			this.RepositoryComboBox.Items.RemoveAt(index);
		}
		#endregion

		private void ChangeSelectedItem(DevExpress.XtraEditors.ComboBoxEdit item)
		{
			// The flag stops a command invocation from re-entering itself through the editor
			// events it triggers; the finally block clears the flag even if the command throws.
			if (!this.listCreated)
			{
				this.listCreated = true;
				try
				{
					this.Manager.InvokeCommand(this, GetCommandItem(item.SelectedItem));
				}
				finally
				{
					this.listCreated = false;
				}
			}
		}

		#region Events

		private bool oldPaintItemText;
		private int correctWidth;
		private void barManager_StartCustomization(object sender, EventArgs e)
		{
			// Saves the width and text mode, then forces text on, the item enabled and a width of
			// 90 while the bar is being customized.
			this.correctWidth = this.EditItem.Width;
			this.oldPaintItemText = this.PaintItemText;
			this.PaintItemText = true;
			this.EditItem.Enabled = true;
			this.EditItem.Width = 90;
		}

		private void barManager_EndCustomization(object sender, EventArgs e)
		{
			this.EditItem.Width = this.correctWidth;
			this.PaintItemText = this.oldPaintItemText;
			// Restores the saved width and text mode; the enabled state is taken from the command
			// rather than from the saved value.
			this.EditItem.Enabled = this.Command.Enabled;
		}

		private void Items_CollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
		{
			this.MaxItemWidth = 0;
		}

		/// <summary>
		/// Refills the list each time before it opens. Nothing loads unless UpdateCommand reports
		/// Enabled. After an await the editor may have closed, which is checked with IsEditorActive
		/// before the list is rebuilt. A selected item that is missing from the list is appended
		/// and selected. Suppression stays on until CloseUp, unless the list ends up empty.
		/// </summary>
		private async void repositoryItemComboBox1_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!this.listCreated)
			{
				var comboboxEdit = sender as DevExpress.XtraEditors.ComboBoxEdit;
				comboboxEdit.SelectAll();

				var listCommand = this.Command as IListCommandInternal;
				if (listCommand == null)
					return;

				this.listCreated = true;
				this.SupressUpdateCommand = true;

				try
				{
					if (this.Manager.UpdateCommand(this) != State.Enabled)
						return;

					if (listCommand.LoadAction != null)
					{
						if (listCommand.LoadAsync)
							await this.LoadingItems(comboboxEdit, listCommand);
						else
							listCommand.LoadItems();

						this.SelectedItem = listCommand.GetSelectedItem();
					}

					if (!comboboxEdit.IsEditorActive)
						return;
					comboboxEdit.Properties.Items.Clear();
					comboboxEdit.SelectedItem = null;

					var found = false;
					foreach (var item in listCommand.Items)
					{
						// Null items are rejected by Guard before conversion.
						var converted = this.ConvertCommandItem(Guard.ArgumentNotNull(item, "item in listCommand.Items"));
						comboboxEdit.Properties.Items.Add(converted);
						if (item.ToString() == listCommand.SelectedItem?.ToString())
						{
							found = true;
							comboboxEdit.SelectedItem = converted;
						}
					}
					if (!found && listCommand.SelectedItem != null)
					{
						var converted = this.ConvertCommandItem(listCommand.SelectedItem);
						comboboxEdit.Properties.Items.Add(converted);
						comboboxEdit.SelectedItem = converted;
					}

					// After an asynchronous load, the popup is opened explicitly.
					if (listCommand.LoadAsync)
						comboboxEdit.ShowPopup();
				}
				finally
				{
					if (comboboxEdit.Properties.Items.Count == 0)
						this.SupressUpdateCommand = false;

					this.listCreated = false;
				}
			}
		}
		private async System.Threading.Tasks.Task LoadingItems(DevExpress.XtraEditors.ComboBoxEdit comboboxEdit, IListCommandInternal listCommand)
		{
			// Waits up to 50 ms on the UI thread. If loading has finished without a fault by then,
			// no loading text appears. Otherwise the loading text is shown, and every 500 ms it
			// gets i % 4 dots: i = 0 gives none, i = 3 gives three, and i = 4 gives none again. A
			// fault is passed to HandleException, and the finally block restores the saved text.
			var loadingTask = System.Threading.Tasks.Task.Run(() => listCommand.LoadItems());
			try
			{
				System.Threading.Tasks.Task.WhenAny(loadingTask).Wait(50);
				if (loadingTask.IsCompleted && !loadingTask.IsFaulted)
					return;
				this.MixWithNamePlateText(comboboxEdit);
				for (int i = 0; !loadingTask.IsCompleted; ++i)
				{
					await System.Threading.Tasks.Task.WhenAny(loadingTask, System.Threading.Tasks.Task.Delay(500));
					if (!loadingTask.IsCompleted)
						comboboxEdit.Text = ControlsSR.Loading + new string('.', i % 4);
				}
				if (loadingTask.Status == System.Threading.Tasks.TaskStatus.Faulted && loadingTask.Exception != null)
					ServiceManager.HandleException(this, loadingTask.Exception);
			}
			finally
			{
				this.UnmixNameplateText(comboboxEdit);
			}
		}
		private void repositoryItemComboBox1_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
		{
			// Closing the drop-down lets command refreshes update the editor value again.
			this.SupressUpdateCommand = false;
		}

		private void MixWithNamePlateText(DevExpress.XtraEditors.ComboBoxEdit comboboxEdit)
		{
			this.oldText = comboboxEdit.Text;
			comboboxEdit.Text = ControlsSR.Loading;
		}
		private void UnmixNameplateText(DevExpress.XtraEditors.ComboBoxEdit comboboxEdit)
		{
			comboboxEdit.Text = this.oldText;
		}

		private void repositoryItemComboBox1_DrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
		{
			// Renders the selected entry bold, consistent with how it was measured.
			e.Appearance.Font = GetFont(e.Item);
		}

		private void repositoryItemComboBox1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.ChangeSelectedItem((DevExpress.XtraEditors.ComboBoxEdit)sender);
		}

		private void repositoryItemComboBox1_SelectedValueChanged(object sender, EventArgs e)
		{
			// Reacts only while an editor is active, so value changes made with no active editor
			// do not invoke the command.
			if (this.EditItem.Manager.ActiveEditor != null)
			{
				var comboBoxEdit = (DevExpress.XtraEditors.ComboBoxEdit)sender;
				this.ChangeSelectedItem(comboBoxEdit);
			}
		}

		#endregion

	}
}
