/*
 * Hosts a DevExpress combo box as a command bar control. The list is filled from a list command
 * only when the user opens the drop-down. InitializeItem builds the repository item and the bar
 * item, and it hooks the editor, popup and customization events. OnQueryPopUp runs an ItemsLoader,
 * synchronously or on a background task, and then refills the list. While a loader is active,
 * IsLoading blocks both selection updates and command invocation. The drop-down width is cached
 * and is reset whenever the items change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Studio;
using Devart.Shell.UI;
using Devart.Shell.UI.XtraBars;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars;
using Devart.Shell.Studio.Services.CommandBars;

namespace C8g0
{
	/// <summary>
	/// Width and caption visibility are kept in fields until q7xt is set; after that they are read
	/// from and written to EditItem.
	/// </summary>
	internal class ComboBoxCommandBarControl:F7xf
	{
		private int width;

		private int savedWidth;

		private bool savedCaptionVisible;

		private Font boldFont;

		private ComboBoxCommandBarControl.ItemsLoader activeLoader;

		public ComboBoxCommandBarControl(ICommandBar commandBar, CommandBarControlType type, ICommand command, int index) : base(commandBar, type, command, index)
		{
		}

		/// <summary>
		/// Static, so it is shared by every instance. It is true between the Popup and CloseUp
		/// events of whichever combo opened last.
		/// </summary>
		public static bool IsDropDownOpen { get; private set; }

		protected RepositoryItemComboBox ComboRepositoryItem { get; private set; }

		/// <summary>
		/// Zero means the width must be recalculated. OnMeasureItem recomputes it from the current
		/// items.
		/// </summary>
		protected int DropDownWidth { get; set; }

		protected bool IsLoading
		{
			get
			{
				return this.activeLoader != null;
			}
		}

		protected BarEditItem EditItem
		{
			get
			{
				return (BarEditItem)base.q7jo();
			}
		}

		protected override void M7j4()
		{
			this.ComboRepositoryItem = this.CreateRepositoryItem(base.Type);
			this.InitializeItem(base.Type);
		}

		protected virtual RepositoryItemComboBox CreateRepositoryItem(CommandBarControlType type)
		{
			return new RepositoryItemComboBox
			{
				AutoComplete = true
			};
		}

		protected virtual void InitializeItem(CommandBarControlType type)
		{
			// An Edit control invokes the command when the typed text is validated. Every other
			// type is a non-editable picker that invokes the command when the selection changes.
			if (type == CommandBarControlType.Edit)
			{
				this.ComboRepositoryItem.Validating += new CancelEventHandler(this.OnValidating);
			}
			else
			{
				this.ComboRepositoryItem.AllowFocused = false;
				this.ComboRepositoryItem.TextEditStyle = TextEditStyles.HideTextEditor;
				this.ComboRepositoryItem.SelectedValueChanged += new EventHandler(this.OnSelectedValueChanged);
				this.ComboRepositoryItem.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
			}
			this.ComboRepositoryItem.Popup += new EventHandler(this.OnPopup);
			this.ComboRepositoryItem.CloseUp += new CloseUpEventHandler(this.OnCloseUp);
			this.ComboRepositoryItem.QueryPopUp += new CancelEventHandler(this.OnQueryPopUp);
			this.ComboRepositoryItem.DrawItem += new ListBoxDrawItemEventHandler(this.OnDrawItem);
			this.ComboRepositoryItem.MeasureItem += new MeasureItemEventHandler(this.OnMeasureItem);
			this.ComboRepositoryItem.Items.CollectionChanged += new CollectionChangeEventHandler(this.OnItemsChanged);
			this.ComboRepositoryItem.DropDownRows = 25;
			// The repository item is registered with the bar manager before the bar item that uses
			// it is created.
			this.G7jU().BarManager.RepositoryItems.Add(this.ComboRepositoryItem);
			this.G7jU().BarManager.StartCustomization += new EventHandler(this.OnStartCustomization);
			this.G7jU().BarManager.EndCustomization += new EventHandler(this.OnEndCustomization);
			DBarEditItem dBarEditItem = new DBarEditItem(this.G7jU().BarManager, this.ComboRepositoryItem)
			{
				Id = this.G7jU().BarManager.GetNewItemId(),
				Name = base.Command.Group + "." + base.Command.Name,
				Tag = this
			};
			// Reapplies the stored width and caption flag through their setters, which also push
			// them to EditItem once q7xt is available.
			this.Width = this.width;
			this.CaptionVisible = this.m7xc;
			base.F7x3(dBarEditItem);
			Devart.Shell.Common.Utils.WinUtils.FixFPU();
			// A bold copy of the drop-down font, used by GetItemFont for the selected entry.
			this.boldFont = new Font(this.ComboRepositoryItem.Appearance.Font.FontFamily, this.ComboRepositoryItem.Appearance.Font.Size, FontStyle.Bold);
		}

		protected virtual object CreateListItem(object item)
		{
			return item.ToString();
		}

		protected virtual void OnMeasureItem(object sender, MeasureItemEventArgs e)
		{
			ComboBoxEdit comboBoxEdit = sender as ComboBoxEdit;
			if (comboBoxEdit != null)
			{
				// The width is measured once per set of items. OnItemsChanged resets it to zero so
				// that the next measure pass recalculates it.
				bool flag = this.DropDownWidth == 0;
				if (flag)
				{
					this.CalculateDropDownWidth(comboBoxEdit);
				}
				e.ItemWidth = this.DropDownWidth;
			}
		}

		protected virtual int MeasureItemWidth(object item, Graphics graphics, int minWidth)
		{
			return Math.Max(Convert.ToInt32(graphics.MeasureString(item.ToString(), this.GetItemFont(item)).Width), minWidth);
		}

		private Font GetItemFont(object item)
		{
			// The entry is bold when its text matches the text of the command's SelectedItem. A
			// null SelectedItem never matches.
			w8Jg listCommand = base.Command as w8Jg;
			bool flag = listCommand != null;
			if (flag)
			{
				bool flag2 = item.ToString().Equals(listCommand.SelectedItem?.ToString());
				if (flag2)
				{
					return this.boldFont;
				}
			}
			return this.ComboRepositoryItem.AppearanceDropDown.Font;
		}

		protected virtual void UpdateSelection()
		{
			// Skipped during a load so that the edit value doesn't overwrite the editor while it
			// shows loading text.
			bool flag = this.IsLoading;
			if (!flag)
			{
				IListCommand listCommand = base.Command as IListCommand;
				this.EditItem.EditValue = listCommand.SelectedItem;
			}
		}

		protected virtual object GetItemValue(object item)
		{
			return item?.ToString() ?? string.Empty;
		}

		private void CalculateDropDownWidth(ComboBoxEdit editor)
		{
			// The result starts at the editor's own width and grows to the widest item. With an
			// editor of 120 and items measuring 80 and 150, the result is 150.
			Graphics graphics = editor.CreateGraphics();
			int num = editor.Width;
			int count = this.ComboRepositoryItem.Items.Count;
			for (int i = 0; i < count; i++)
			{
				num = this.MeasureItemWidth(this.ComboRepositoryItem.Items[i], graphics, num);
			}
			graphics.Dispose();
			this.DropDownWidth = num;
		}

		public override void L7jX(bool a)
		{
			base.L7jX(a);
			bool flag = a;
			// True blanks the edit value; false restores the command's current selection.
			if (flag)
			{
				this.EditItem.EditValue = string.Empty;
			}
			else
			{
				this.UpdateSelection();
			}
		}

		public override bool CaptionVisible
		{
			get
			{
				bool flag = this.q7xt == null;
				bool result;
				if (flag)
				{
					result = this.m7xc;
				}
				else
				{
					result = this.EditItem.PaintStyle != BarItemPaintStyle.Standard;
				}
				return result;
			}
			set
			{
				this.m7xc = value;
				bool flag = this.q7xt != null;
				if (flag)
				{
					bool flag2 = value;
					if (flag2)
					{
						this.EditItem.PaintStyle = BarItemPaintStyle.Caption;
					}
					else
					{
						this.EditItem.PaintStyle = BarItemPaintStyle.Standard;
					}
				}
			}
		}

		public override bool Visible
		{
			get
			{
				// When E7jt() is a Bar, visibility is mapped onto Enabled. Setting false disables
				// the control, and setting true changes nothing.
				return (this.G7jU().E7jt() is Bar) ? this.Enabled : base.Visible;
			}
			set
			{
				bool flag = this.G7jU().E7jt() is Bar;
				if (flag)
				{
					bool flag2 = !value;
					if (flag2)
					{
						this.Enabled = false;
					}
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
				return (string)this.ComboRepositoryItem.Items[index];
			}
			set
			{
				this.ComboRepositoryItem.Items[index] = value;
			}
		}

		public int Count
		{
			get
			{
				return this.ComboRepositoryItem.Items.Count;
			}
		}

		public virtual int Index { get; set; }

		public int Width
		{
			get
			{
				int result;
				if (this.q7xt == null)
				{
					result = this.width;
				}
				else
				{
					result = this.EditItem.Width;
				}
				return result;
			}
			set
			{
				this.width = value;
				if (this.q7xt != null)
				{
					this.EditItem.Width = value;
				}
			}
		}

		protected virtual void AddItem(object item)
		{
			this.ComboRepositoryItem.Items.Add(item);
		}

		protected void ClearItems()
		{
			this.ComboRepositoryItem.Items.Clear();
		}

		protected void RemoveItemAt(int index)
		{
			this.ComboRepositoryItem.Items.RemoveAt(index);
		}

		private void InvokeCommand(ComboBoxEdit editor)
		{
			// Suppressed during a load so that items filled in by FillItems don't trigger the
			// command.
			bool flag = !this.IsLoading;
			if (flag)
			{
				base.G7jU().InvokeCommand(this, this.GetItemValue(editor.SelectedItem));
			}
		}

		private void OnValidating(object sender, CancelEventArgs e)
		{
			this.InvokeCommand((ComboBoxEdit)sender);
		}

		private void OnSelectedValueChanged(object sender, EventArgs e)
		{
			// Changes raised while the bar manager has no active editor don't invoke the command.
			bool flag = this.EditItem.Manager.ActiveEditor != null;
			if (flag)
			{
				this.InvokeCommand((ComboBoxEdit)sender);
			}
		}

		private void OnStartCustomization(object sender, EventArgs e)
		{
			// During toolbar customization the control is forced to a 90-pixel, captioned, enabled
			// state. The previous width and caption flag are saved and restored in
			// OnEndCustomization, which also takes the enabled state from the command again.
			this.savedWidth = this.EditItem.Width;
			this.savedCaptionVisible = this.CaptionVisible;
			this.CaptionVisible = true;
			this.EditItem.Enabled = true;
			this.EditItem.Width = 90;
		}

		private void OnEndCustomization(object sender, EventArgs e)
		{
			this.EditItem.Width = this.savedWidth;
			this.CaptionVisible = this.savedCaptionVisible;
			this.EditItem.Enabled = base.Command.Enabled;
		}

		private void OnItemsChanged(object sender, CollectionChangeEventArgs e)
		{
			this.DropDownWidth = 0;
		}

		private void FillItems(ComboBoxEdit editor, w8Jg listCommand)
		{
			// BeginUpdate is paired with EndUpdate in finally, so the list is updated as one batch
			// even if filling throws. The wrapped entry whose source equals the command's
			// SelectedItem becomes the editor's selection.
			editor.Properties.BeginUpdate();
			try
			{
				editor.Properties.Items.Clear();
				foreach (object obj in listCommand.Items)
				{
					object obj2 = this.CreateListItem(obj);
					editor.Properties.Items.Add(obj2);
					bool flag = obj.Equals(listCommand.SelectedItem);
					if (flag)
					{
						editor.SelectedItem = obj2;
					}
				}
			}
			finally
			{
				editor.Properties.EndUpdate();
			}
		}

		private void OnPopup(object sender, EventArgs e)
		{
			ComboBoxCommandBarControl.IsDropDownOpen = true;
		}

		private void OnCloseUp(object sender, CloseUpEventArgs e)
		{
			ComboBoxCommandBarControl.IsDropDownOpen = false;
		}

		private async void OnQueryPopUp(object sender, CancelEventArgs e)
		{
			w8Jg listCommand = (w8Jg)base.Command;
			// A non-zero result from UpdateCommand, or a load already in progress, leaves the
			// popup to open with its current items.
			if (this.IsLoading || (int)this.G7jU().UpdateCommand(this) != 0)
			{
				return;
			}
			ComboBoxEdit comboBoxEdit = (ComboBoxEdit)sender;
			comboBoxEdit.SelectAll();
			try
			{
				// Assigning activeLoader makes IsLoading true for the whole load. The finally
				// block clears it even if loading throws.
				using (this.activeLoader = new ComboBoxCommandBarControl.ItemsLoader(listCommand, comboBoxEdit))
				{
					ComboBoxCommandBarControl.LoadResult result = await this.activeLoader.LoadAsync();
					// NoLoadAction and Loaded still refill the list from the command's items; only
					// a cancelled load leaves the editor as the loader restored it.
					if (result != ComboBoxCommandBarControl.LoadResult.Cancelled)
					{
						this.FillItems(comboBoxEdit, listCommand);
						if (result == ComboBoxCommandBarControl.LoadResult.LoadedAsync)
						{
							// After an asynchronous load, the popup request has already been
							// handled while awaiting, so the popup is opened again to show the new
							// items.
							comboBoxEdit.ShowPopup();
						}
					}
				}
			}
			finally
			{
				this.activeLoader = null;
			}
		}

		private void OnDrawItem(object sender, ListBoxDrawItemEventArgs e)
		{
			e.Appearance.Font = this.GetItemFont(e.Item);
		}

		private enum LoadResult
		{
			NoLoadAction,
			Loaded,
			LoadedAsync,
			Cancelled
		}

		/// <summary>
		/// Tracks one drop-down load. It remembers the editor's selection at the start so that the
		/// selection can be restored if focus is lost during an asynchronous load.
		/// </summary>
		private class ItemsLoader:IDisposable
		{
			private readonly ComboBoxEdit editor;

			private readonly w8Jg command;

			private readonly object originalItem;

			private CancellationTokenSource cancellation;

			private System.Timers.Timer progressTimer;

			public ItemsLoader(w8Jg command, ComboBoxEdit editor)
			{
				this.command = command;
				this.editor = editor;
				this.originalItem = editor.SelectedItem;
				editor.LostFocus += new EventHandler(this.OnEditorLostFocus);
			}

			/// <summary>
			/// Unsubscribes the LostFocus handler that the constructor attached, so a finished
			/// loader no longer reacts to the editor.
			/// </summary>
			public void Dispose()
			{
				this.editor.LostFocus -= new EventHandler(this.OnEditorLostFocus);
			}

			public async Task<ComboBoxCommandBarControl.LoadResult> LoadAsync()
			{
				// A synchronous load runs on the calling thread with no cancellation, timer or
				// LostFocus restore.
				if (this.command.LoadAction == null)
				{
					return ComboBoxCommandBarControl.LoadResult.NoLoadAction;
				}
				if (!this.command.LoadAsync)
				{
					this.command.LoadItems(CancellationToken.None);
					return ComboBoxCommandBarControl.LoadResult.Loaded;
				}
				this.BeginLoad();
				try
				{
					await Task.Factory.StartNew(new Action(this.LoadItems));
					// Cancellation is requested only by OnEditorLostFocus. When that happens, the
					// items are not filled even though LoadItems finished.
					return this.cancellation.IsCancellationRequested ? ComboBoxCommandBarControl.LoadResult.Cancelled : ComboBoxCommandBarControl.LoadResult.LoadedAsync;
				}
				finally
				{
					this.EndLoad();
				}
			}

			private void BeginLoad()
			{
				this.cancellation = new CancellationTokenSource();
				this.StartProgressTimer();
			}

			private void EndLoad()
			{
				this.cancellation.Dispose();
				this.cancellation = null;
				this.progressTimer.Dispose();
				this.progressTimer = null;
			}

			private void StartProgressTimer()
			{
				int dotCount = 0;
				this.progressTimer = new System.Timers.Timer
				{
					Interval = 500d,
					SynchronizingObject = this.editor
				};
				this.progressTimer.Elapsed += (sender, e) =>
				{
					dotCount++;
					this.editor.Text = ControlsSR.Loading + new string('.', dotCount % 4);
				};
				this.progressTimer.Start();
			}

			private void OnEditorLostFocus(object sender, EventArgs e)
			{
				this.progressTimer?.Stop();

				// cancellation is non-null only during an asynchronous load, between BeginLoad and
				// EndLoad.
				bool flag = this.cancellation != null;
				if (flag)
				{
					this.cancellation.Cancel();
					// The items are cleared and the original item is added back before it is
					// selected.
					this.editor.Properties.Items.Clear();
					if (this.originalItem != null)
					{
						this.editor.Properties.Items.Add(this.originalItem);
					}
					this.editor.SelectedItem = this.originalItem;
				}
			}

			private void LoadItems()
			{
				this.command.LoadItems(this.cancellation.Token);
			}
		}
	}
}
