/*
 * Wraps a DevExpress combo-box repository item as a command-bar control and keeps its items,
 * selected index, text and highlighted entry in step with an IListCommand. BuildControl creates
 * and configures the editor, wires its events and registers a BarEditItem with the host's bar
 * manager. UpdateFromCommand copies the command's items and selection into the editor, and
 * CommitValue and PushToCommand copy the editor's state back. The xu flag is raised around these
 * copies so that events fired by one direction return early instead of starting the other.
 * Drop-down width is computed lazily from item text and reset whenever the items change, and the
 * highlighted item is measured and drawn in a bold font.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

[DefaultMember("Item")]
internal partial class CommandBarComboBox2 : CommandBarControlBase, ICommandBarComboBox
{
	public CommandBarComboBox2(CommandBarHost manager, CommandBarControlType controlType, ICommand command, int width) : base(manager, controlType, command, width)
	{
	}

	[SpecialName]
	public object get_HighlightValue()
	{
		return this.xt;
	}

	[SpecialName]
	public void set_HighlightValue(object value)
	{
		this.xt = value;
	}

	[SpecialName]
	protected RepositoryItemComboBox get_Editor()
	{
		return this.xx;
	}

	[SpecialName]
	private void set_Editor(RepositoryItemComboBox value)
	{
		this.xx = value;
	}

	[SpecialName]
	protected int get_ItemWidth()
	{
		return this.xy;
	}

	[SpecialName]
	protected void set_ItemWidth(int value)
	{
		this.xy = value;
	}

	/// <summary>
	/// True for MRUComboBox, LabeledMRUComboBox and LabeledSupportItemsComboBox;
	/// ConfigureRepositoryItem turns auto-complete off for every other type.
	/// </summary>
	[SpecialName]
	protected virtual bool ShouldAutoComplete()
	{
		return this.xe == CommandBarControlType.MRUComboBox || this.xe == CommandBarControlType.LabeledMRUComboBox || this.xe == CommandBarControlType.LabeledSupportItemsComboBox;
	}

	[SpecialName]
	protected BarEditItem GetEditItem()
	{
		return (BarEditItem)this.q();
	}

	/// <summary>
	/// The editor must be assigned before ConfigureRepositoryItem runs, because configuration reads
	/// it back through get_Editor.
	/// </summary>
	protected override void BuildControl()
	{
		this.set_Editor(this.CreateRepositoryItem(this.xe));
		this.ConfigureRepositoryItem(this.xe);
	}

	protected virtual RepositoryItemComboBox CreateRepositoryItem(CommandBarControlType controlType)
	{
		// Only the plain MRUComboBox type gets an MRU editor; LabeledMRUComboBox still gets an
		// ordinary combo box.
		return controlType == CommandBarControlType.MRUComboBox ? new RepositoryItemMRUEdit() : new RepositoryItemComboBox();
	}

	protected virtual void ConfigureRepositoryItem(CommandBarControlType controlType)
	{
		this.get_Editor().AutoComplete = this.ShouldAutoComplete();
		// The two editable types commit on validation; every other type becomes a drop-down-only
		// list with the text editor hidden, committing when the selected value changes, with
		// buffered change firing.
		if (controlType == CommandBarControlType.MRUComboBox || controlType == CommandBarControlType.LabeledSupportItemsComboBox)
		{
			this.get_Editor().Validating += new CancelEventHandler(this.OnEditorValidating);
		}
		else
		{
			this.get_Editor().AllowFocused = false;
			this.get_Editor().TextEditStyle = TextEditStyles.HideTextEditor;
			this.get_Editor().SelectedValueChanged += new EventHandler(this.OnSelectedValueChanged);
			this.get_Editor().EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
		}
		this.get_Editor().SelectedIndexChanged += new EventHandler(this.OnSelectedIndexChanged);
		this.get_Editor().QueryPopUp += new CancelEventHandler(this.OnQueryPopUp);
		this.get_Editor().DrawItem += new ListBoxDrawItemEventHandler(this.OnDrawItem);
		this.get_Editor().MeasureItem += new MeasureItemEventHandler(this.OnMeasureItem);
		// Any change to the item list resets the cached drop-down width, so the next measure pass
		// recomputes it.
		this.get_Editor().Items.CollectionChanged += new CollectionChangeEventHandler(this.OnItemsChanged);
		this.get_Editor().DropDownRows = 25;
		// The repository item is added to the manager's repository before the BarEditItem that
		// uses it is created.
		this.xd.a().RepositoryItems.Add(this.get_Editor());
		this.xd.a().StartCustomization += new EventHandler(this.OnStartCustomization);
		this.xd.a().EndCustomization += new EventHandler(this.OnEndCustomization);
		BarEditItem barEditItem = new BarEditItem(this.xd.a(), this.get_Editor());
		barEditItem.Id = this.xd.a().GetNewItemId();
		barEditItem.Tag = this;
		barEditItem.Name = this.xf.Group + "." + this.xf.Name;
		this.d(this.xp);
		this.SetShowsCaption(this.xm);
		base.a(barEditItem);
		WinUtils.FixFPU();
		// Bold copy of the editor font, returned by GetItemFont for the highlighted item.
		this.xv = new System.Drawing.Font(this.get_Editor().Appearance.Font.FontFamily, this.get_Editor().Appearance.Font.Size, FontStyle.Bold);
	}

	protected virtual object GetItemValue(IListCommandItem item)
	{
		return item.Text;
	}

	protected virtual bool ItemMatches(object item, IListCommandItem lci)
	{
		return item.ToString() == lci.Text;
	}

	protected virtual void OnMeasureItem(object sender, MeasureItemEventArgs e)
	{
		ComboBoxEdit cb = sender as ComboBoxEdit;
		if (cb == null)
		{
			return;
		}
		// Zero means not yet computed, so widths are measured once per change of the item list
		// rather than once per item drawn.
		if (this.get_ItemWidth() == 0)
		{
			this.CalculateItemWidth(cb);
		}
		e.ItemWidth = this.get_ItemWidth();
	}

	/// <summary>
	/// Returns the larger of this item's text width and the running maximum. Example: maxWidth 120,
	/// text measuring 95.4 converts to 95, so 120 is returned.
	/// </summary>
	protected virtual int MeasureItemWidth(object item, Graphics gr, int maxWidth)
	{
		return Math.Max(Convert.ToInt32(gr.MeasureString(item.ToString(), this.GetItemFont(item)).Width), maxWidth);
	}

	protected Font GetItemFont(object item)
	{
		// An item counts as highlighted when its string or the value itself equals HighlightValue;
		// with a null HighlightValue every item uses the drop-down font.
		if (this.xt != null && (item.ToString() == this.xt.ToString() || object.Equals(item, this.xt)))
		{
			return this.xv;
		}
		return this.get_Editor().AppearanceDropDown.Font;
	}

	private void CalculateItemWidth(ComboBoxEdit cb)
	{
		Graphics graphics = cb.CreateGraphics();
		// Starting from the control's width keeps the drop-down from being narrower than the combo
		// box itself.
		int result = cb.Width;
		for (int i = 0; i <= this.get_Editor().Items.Count - 1; i++)
		{
			result = this.MeasureItemWidth(this.get_Editor().Items[i], graphics, result);
		}
		graphics.Dispose();
		this.set_ItemWidth(result);
	}

	private void UpdateFromCommand(bool useInitialsFromPrevCommand)
	{
		IListCommand listCommandSource = this.xf as IListCommand;
		if (listCommandSource == null)
		{
			return;
		}
		RepositoryItemComboBox repositoryItem = this.get_Editor();
		bool flag = true;
		// While this item's combo box is the manager's active editor, items go into that live
		// editor's Properties and the selection step is skipped, so text being edited is not
		// overwritten.
		ComboBoxEdit comboBoxEdit = this.GetEditItem().Manager.ActiveEditor as ComboBoxEdit;
		if (comboBoxEdit != null && this.GetEditItem().Manager.ActiveEditItemLink.Item.Name == this.q().Name)
		{
			repositoryItem = comboBoxEdit.Properties;
			flag = false;
		}
		// Raised so that PushToCommand, CommitValue and OnQueryPopUp return early while the editor
		// is being filled.
		this.xu = true;
		try
		{
			if (useInitialsFromPrevCommand)
			{
				if (this.xe == CommandBarControlType.MRUComboBox)
				{
					// Each item is inserted at index 0, so the command's last item ends up on top;
					// entries already in the list are kept.
					foreach (IListCommandItem listCommandItem in listCommandSource.Items)
					{
						repositoryItem.Items.Insert(0, listCommandItem.Text);
					}
				}
				else
				{
					// The list is rebuilt only when the count differs or an item fails ItemMatches
					// at the same position. Example: editor [A, B], command [A, C] fails at index
					// 1, so the list is cleared and A, C added.
					bool flag2 = repositoryItem.Items.Count != listCommandSource.Items.Length;
					if (!flag2)
					{
						for (int i = 0; i < listCommandSource.Items.Length; i++)
						{
							if (!this.ItemMatches(repositoryItem.Items[i], listCommandSource.Items[i]))
							{
								flag2 = true;
								break;
							}
						}
					}
					if (flag2)
					{
						repositoryItem.Items.Clear();
						foreach (IListCommandItem item in listCommandSource.Items)
						{
							repositoryItem.Items.Add(this.GetItemValue(item));
						}
					}
				}
				this.set_HighlightValue(listCommandSource.HighlightItem);
			}
			if (flag)
			{
				if (this.xe == CommandBarControlType.LabeledMRUComboBox)
				{
					this.b(listCommandSource.SelectedIndex);
				}
				else
				{
					this.b(listCommandSource.Text);
				}
			}
		}
		finally
		{
			this.xu = false;
		}
	}

	public override void PushToCommand()
	{
		if (this.xu)
		{
			return;
		}
		IListCommand command = this.xf as IListCommand;
		if (command != null)
		{
			// FillItems is false only for LabeledSupportItemsComboBox.
			command.FillItems = !(this.xe == CommandBarControlType.LabeledSupportItemsComboBox);
			command.Clear();
			command.SelectedIndex = this.b();
			command.HighlightItem = (this.get_HighlightValue() as string);
			command.Text = this.f();
		}
	}

	public override void SetVisibility(bool resetFillFlag)
	{
		base.SetVisibility(resetFillFlag);
		if (resetFillFlag)
		{
			this.b(string.Empty);
			return;
		}
		// LabeledSupportItemsComboBox passes false here, so only its selection or text is
		// refreshed and its items are left alone.
		this.UpdateFromCommand(this.xe != CommandBarControlType.LabeledSupportItemsComboBox);
	}

	[SpecialName]
	public override bool ShowsCaption()
	{
		// When xk is null the stored xm value answers; otherwise caption visibility is read back
		// from PaintStyle.
		return (this.xk == null) ? this.xm : (this.GetEditItem().PaintStyle != BarItemPaintStyle.Standard);
	}

	[SpecialName]
	public override void SetShowsCaption(bool value)
	{
		this.xm = value;
		if (this.xk != null)
		{
			if (value)
			{
				this.GetEditItem().PaintStyle = BarItemPaintStyle.Caption;
				return;
			}
			this.GetEditItem().PaintStyle = BarItemPaintStyle.Standard;
		}
	}

	[SpecialName]
	public override bool IsEnabled()
	{
		return (this.xd.d() is Bar) ? this.get_Enabled() : base.IsEnabled();
	}

	[SpecialName]
	public override void SetEnabled(bool value)
	{
		// When xd.d() is a Bar, this setter can only disable; a true value is ignored.
		if (this.xd.d() is Bar)
		{
			if (!value)
			{
				this.set_Enabled(false);
			}
			return;
		}
		base.SetEnabled(value);
	}

	string ICommandBarListBox.this[int index]
	{
		get
		{
			return (string)this.get_Editor().Items[index];
		}
		set
		{
			this.get_Editor().Items[index] = value;
		}
	}

	int ICommandBarListBox.ItemCount
	{
		get
		{
			return this.get_Editor().Items.Count;
		}
	}

	int ICommandBarListBox.SelectedIndex
	{
		get
		{
			return this.xq;
		}
		set
		{
			// An out-of-range index leaves EditValue untouched except on LabeledMRUComboBox, where
			// it is cleared; the index is stored either way, for example -1.
			if (value >= 0 && value < this.get_Editor().Items.Count)
			{
				this.GetEditItem().EditValue = this.get_Editor().Items[value];
			}
			else if (this.xe == CommandBarControlType.LabeledMRUComboBox)
			{
				this.GetEditItem().EditValue = string.Empty;
			}
			this.xq = value;
		}
	}

	string ICommandBarComboBox.Text
	{
		get
		{
			ComboBoxEdit comboBoxEdit = this.GetEditItem().Manager.ActiveEditor as ComboBoxEdit;
			// While this item is the active edit link, the live editor's value is read; otherwise
			// the bar item's EditValue.
			return (comboBoxEdit != null && this.GetEditItem().Manager.ActiveEditItemLink.Item.Name == this.q().Name) ? ((string)comboBoxEdit.EditValue) : ((string)this.GetEditItem().EditValue);
		}
		set
		{
			// The comparison is by reference, so an equal but distinct string is still assigned.
			if (this.GetEditItem().EditValue != (object)value)
			{
				this.GetEditItem().EditValue = value;
			}
		}
	}

	int ICommandBarListBox.Width
	{
		get
		{
			return (this.xk == null) ? this.xp : this.GetEditItem().Width;
		}
		set
		{
			this.xp = value;
			if (this.xk != null)
			{
				this.GetEditItem().Width = value;
			}
		}
	}

	public virtual int AddItem(string text)
	{
		// For a non-empty MRU list the text goes on top and 0 is returned; otherwise it is
		// appended and Add's index is returned, which is also 0 for an empty list.
		if (this.xe == CommandBarControlType.MRUComboBox && this.get_Editor().Items.Count > 0)
		{
			this.get_Editor().Items.Insert(0, text);
			return 0;
		}
		return this.get_Editor().Items.Add(text);
	}

	public void ClearItems()
	{
		this.get_Editor().Items.Clear();
	}

	public void RemoveItem(int index)
	{
		this.get_Editor().Items.RemoveAt(index);
	}

	event EventHandler ICommandBarComboBox.Change
	{
		add
		{
			EventHandler eventHandler = this.xw;
			EventHandler eventHandler2;
			// Lock-free update: retries until no other thread replaced xw between the read and the
			// compare-exchange.
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.xw, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler eventHandler = this.xw;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.xw, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	private void CommitValue()
	{
		// Guards against re-entry from events raised while the command is being updated.
		if (this.xu)
		{
			return;
		}
		this.xu = true;
		try
		{
			if (this.xf != null)
			{
				IListCommand listCommand = this.xf as IListCommand;
				if (listCommand != null)
				{
					listCommand.SelectedIndex = this.b();
					listCommand.HighlightItem = (this.get_HighlightValue() as string);
					// Computed before Text is overwritten so the comparison sees the command's old
					// text.
					bool flag = this.i() == 0 || listCommand.Text != this.f();
					listCommand.Text = this.f();
					if (!flag)
					{
						// Returning here runs the finally block and then leaves, so neither xd.b
						// nor the Change event fires when nothing changed.
						return;
					}
				}
				this.xd.b((ICommandBarControl)this);
			}
		}
		finally
		{
			this.xu = false;
		}
		// Change is raised after xu is cleared, so its handlers can commit again.
		if (this.xw != null)
		{
			this.xw(this, EventArgs.Empty);
		}
	}

	private void OnEditorValidating(object sender, CancelEventArgs e)
	{
		this.CommitValue();
	}

	private void OnSelectedValueChanged(object sender, EventArgs e)
	{
		// Changes made while no editor is active are not committed.
		if (this.GetEditItem().Manager.ActiveEditor != null)
		{
			this.CommitValue();
		}
	}

	private void OnStartCustomization(object sender, EventArgs e)
	{
		// Width and caption state are saved here and restored only by OnEndCustomization, so the
		// two must run in that order.
		this.xr = this.GetEditItem().Width;
		this.xs = this.ShowsCaption();
		this.SetShowsCaption(true);
		this.GetEditItem().Enabled = true;
		// Customization shows the item enabled, captioned and 90 pixels wide.
		this.GetEditItem().Width = 90;
	}

	private void OnEndCustomization(object sender, EventArgs e)
	{
		this.GetEditItem().Width = this.xr;
		this.SetShowsCaption(this.xs);
		// The enabled state is taken from the command instead of being restored from before
		// customization.
		this.GetEditItem().Enabled = this.xf.Enabled;
	}

	private void OnSelectedIndexChanged(object sender, EventArgs e)
	{
		if (this.GetEditItem().Manager.ActiveEditor != null)
		{
			this.b(((ComboBoxEdit)this.GetEditItem().Manager.ActiveEditor).SelectedIndex);
			// LabeledSupportItemsComboBox commits immediately once a real entry (index above -1)
			// is chosen.
			if (this.xe == CommandBarControlType.LabeledSupportItemsComboBox && this.b() > -1)
			{
				this.CommitValue();
			}
		}
	}

	private void OnItemsChanged(object sender, CollectionChangeEventArgs e)
	{
		this.set_ItemWidth(0);
	}

	private void OnQueryPopUp(object sender, CancelEventArgs e)
	{
		if (this.xu)
		{
			return;
		}
		ComboBoxEdit comboBoxEdit = this.GetEditItem().Manager.ActiveEditor as ComboBoxEdit;
		if (comboBoxEdit != null)
		{
			comboBoxEdit.SelectAll();
		}
		IListCommand listCommand = this.get_Command() as IListCommand;
		if (listCommand != null)
		{
			// Before the list drops down, the command is cleared and refilled with FillItems on;
			// the finally block turns it off again even if filling throws.
			listCommand.Clear();
			listCommand.FillItems = true;
			this.xu = true;
			try
			{
				this.xd.a((ICommandBarControl)this);
				this.UpdateFromCommand(true);
			}
			finally
			{
				listCommand.FillItems = false;
				this.xu = false;
			}
		}
	}

	private void OnDrawItem(object sender, ListBoxDrawItemEventArgs e)
	{
		// Highlighted item is drawn in the bold font.
		e.Appearance.Font = this.GetItemFont(e.Item);
	}
}
