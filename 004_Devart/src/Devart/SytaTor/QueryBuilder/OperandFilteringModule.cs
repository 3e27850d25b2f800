/*
 * Provides the query builder's operand-editing UI and several small helpers used around it.
 * OperandEditorRepositoryItem builds the popup container and creates OperandEditor instances. Each
 * editor opens an OperandEditorForm, which draws its close button through
 * OperandEditorFormViewInfo. Inside the editor, text placeholders written as $...$ are found by
 * OperandEditorHelper and then inserted, replaced or selected as whole units. CompletionComboList
 * draws GroupedCompletionItem entries as coloured parts placed side by side. FilteredComponent
 * passes binding-list changes on as filter events, ImageExportService saves the diagram to an
 * image file, and FilterEditingControlAction wraps the last select-list item.
 */
namespace Devart.SytaTor.QueryBuilder
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;

	using DevExpress.LegacyFiltering;
	using DevExpress.Utils;
	using DevExpress.Utils.Paint;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Popup;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraEditors.ViewInfo;
	using DevExpress.XtraGrid.Columns;
	using Wintellect.PowerCollections;

	using Devart.SytaTor.LanguageService;
	using Devart.SytaTor.LanguageService.StatementExpressions;
	using Devart.Shell;
	using Devart.Shell.Common.Utils;

	/// <summary>
	/// Adapts an IBindingList to IFilteredComponent. It subscribes to the list's ListChanged event
	/// lazily, only while at least one RowFilterChanged or PropertiesChanged handler is attached.
	/// </summary>
	internal class FilteredComponent : IFilteredComponent
	{
		private IBindingList _bindingList;
		private EventHandler EventRowFilterChanged;
		private EventHandler EventPropertiesChanged;

		public FilteredComponent(IBindingList bindingList)
		{
			_bindingList = bindingList;
		}

		IBindingList IFilteredComponent.BindingList
		{
			get { return _bindingList; }
		}

		event EventHandler IFilteredComponent.RowFilterChanged
		{
			add
			{
				// Register runs before the handler is added, so it sees both delegates still null
				// only for the first subscriber, and hooks ListChanged exactly once.
				RegisterServiceEvents();
				EventRowFilterChanged += value;
			}
			remove
			{
				// Removal comes before Unregister, so the list event is unhooked only once the
				// last handler of either kind is gone.
				EventRowFilterChanged -= value;
				UnregisterServiceEvents();
			}
		}

		event EventHandler IFilteredComponent.PropertiesChanged
		{
			add
			{
				RegisterServiceEvents();
				EventPropertiesChanged += value;
			}
			remove
			{
				EventPropertiesChanged -= value;
				UnregisterServiceEvents();
			}
		}

		FilterColumnCollection IFilteredComponent.CreateFilterColumnCollection()
		{
			// Builds the filter columns from the same binding list that this component exposes.
			return new DataColumnInfoFilterColumnCollection(((IFilteredComponent)this).BindingList);
		}

		private void BindingList_ListChanged(object sender, ListChangedEventArgs e)
		{
			// Adding, changing or deleting a property descriptor means the column set changed. A
			// Reset is reported as a row-filter change, and every other change type is ignored.
			switch (e.ListChangedType)
			{
				case ListChangedType.PropertyDescriptorAdded:
				case ListChangedType.PropertyDescriptorChanged:
				case ListChangedType.PropertyDescriptorDeleted:
					OnPropertiesChanged();
					break;
				case ListChangedType.Reset:
					OnRowFilterChanged();
					break;
			}
		}

		private void OnRowFilterChanged()
		{
			if (EventRowFilterChanged != null)
				EventRowFilterChanged(this, EventArgs.Empty);
		}

		private void OnPropertiesChanged()
		{
			if (EventPropertiesChanged != null)
				EventPropertiesChanged(this, EventArgs.Empty);
		}

		private void RegisterServiceEvents()
		{
			// With no binding list there is nothing to hook, so handlers are only stored and never
			// fire.
			if (((IFilteredComponent)this).BindingList == null)
				return;

			if (EventRowFilterChanged == null && EventPropertiesChanged == null)
				((IFilteredComponent)this).BindingList.ListChanged += new ListChangedEventHandler(BindingList_ListChanged);
		}

		private void UnregisterServiceEvents()
		{
			if (((IFilteredComponent)this).BindingList == null)
				return;

			if (EventRowFilterChanged == null && EventPropertiesChanged == null)
				((IFilteredComponent)this).BindingList.ListChanged -= new ListChangedEventHandler(BindingList_ListChanged);
		}
	}

	internal class ImageExportService : Devart.Diagram.Action
	{
		public ImageExportService(Devart.Diagram.ControllerService controller) : base(controller)
		{
		}

		public override string Name
		{
			get { return SytaTor.DiagrammingSR.ExportToImageCmdToolTip; }
		}

		public override bool Enabled
		{
			// Exporting is offered only when the diagram work area holds something.
			get { return !this.controllerService.RootController.WorkArea.IsEmpty; } 
		}

		/// <summary>
		/// Asks for a target file, refuses to overwrite a read-only file, then streams the export
		/// into a newly created file. The method returns false on every path, including a
		/// successful export.
		/// </summary>
		protected override bool InternalExecute()
		{
			string imagePath = null;
			int filterIndex = 0;
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				// The dialog's filter list comes from the export service, and the chosen
				// FilterIndex is passed back to Export so that it picks the matching format.
				dlg.Filter = string.Join("|", this.controllerService.ImageExportService.GetFileExportFilters());
				IDocument document = this.controllerService.GetService<IDocument>();
				// The suggested file name is the document name without its extension, when a
				// document service is available.
				if (document != null)
					dlg.FileName = System.IO.Path.GetFileNameWithoutExtension(document.Name);
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					imagePath = dlg.FileName;
					filterIndex = dlg.FilterIndex;
				}
				else
					return false;
			}
			// File.Create would fail on a read-only file, so the user is warned here and the
			// method stops before the file is touched.
			if (File.Exists(imagePath) && (File.GetAttributes(imagePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				ServiceManager.Messages.ShowWarning(null, SytaTor.DiagrammingSR.CannotExportToReadOnlyFile, imagePath);
				return false;
			}
			using (FileStream stream = File.Create(imagePath))
			{
				// Any exception from Export is swallowed here and not rethrown.
				try
				{
					this.controllerService.ImageExportService.Export(filterIndex, stream);
				}
				catch
				{
					// The stream is closed before File.Delete so the partly written file can be
					// removed. The finally block still shows the failure message even if the
					// delete throws.
					try
					{
						stream.Close();
						File.Delete(imagePath);
					}
					finally
					{
						ServiceManager.Messages.ShowMessage(null, SytaTor.DiagrammingSR.ExDiagramCannotBeExported, null, MessageIcon.Warning, GlossaryRes.OkButton);
					}
				}
			}

			return false;
		}
	}

	internal class FilterEditingControlAction : Action<string>
	{
		private string _arg;

		public FilterEditingControlAction(string arg, string caption, Devart.SytaTor.QueryBuilder.QueryBuilderControl queryBuilder)
			: base(ActionType.SetPropertyValue, null, caption, string.Empty, queryBuilder)
		{
			_arg = arg;
		}

		/// <summary>
		/// Runs the base SetPropertyValue action first and stops if that fails. When an argument
		/// was given, it then wraps the last item of the current select list with it through a
		/// WrapExpression action on the statement.
		/// </summary>
		protected override bool InternalExecute()
		{
			if (!base.InternalExecute())
				return false;
			if (!string.IsNullOrEmpty(_arg))
			{
				// The last select item is taken as the target, so this relies on the base action
				// having left the item to wrap at the end of the list.
				SelectListItem selectItem = base.QueryBuilder.CurrentSelectStatement.SelectList[base.QueryBuilder.CurrentSelectStatement.SelectList.Count - 1];
				Action<string> action = new Action<string>(ActionType.WrapExpression, selectItem, _arg, string.Empty, base.QueryBuilder);
				this.Statement.DoAction<string>(action);
			}
			return true;
		}
	}

	internal class ListItemSelectedEventArgs : EventArgs
	{
		public readonly object Item;
		public readonly int Index;

		public ListItemSelectedEventArgs(object item, int index)
		{
			this.Item = item;
			this.Index = index;
		}
	}

	/// <summary>
	/// A completion entry made of text parts. ToString joins them, and CompletionComboList draws
	/// each part in its own colour.
	/// </summary>
	internal class GroupedCompletionItem : IFormattable
	{
		private List<string> _groups;
		private string _delimiter;
		private object _itemObject;

		public GroupedCompletionItem(List<string> groups, string delimiter)
		{
			_groups = groups;
			_delimiter = delimiter;
		}

		public List<string> Groups
		{
			get { return _groups; }
		}

		public object ItemObject
		{
			get { return _itemObject; }
			set { _itemObject = value; }
		}

		public override string ToString()
		{
			return this.ToString(null, System.Globalization.CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Joins the groups with the delimiter; the format "html" puts the first group in bold. For
		/// groups ["dbo","Orders"] and delimiter ".", this gives "dbo.Orders", or
		/// "&lt;b&gt;dbo&lt;/b&gt;.Orders" with "html".
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for (int i = 0; i < _groups.Count; i++)
			{
				var group = _groups[i];
				// The delimiter is added only after some text already exists, so empty leading
				// groups produce no leading delimiter.
				if (result.Length > 0)
					result.Append(_delimiter);
				if (i == 0 && format == "html")
					result.AppendFormat(provider, "<b>{0}</b>", group);
				else
					result.Append(group);
			}
			return result.ToString();
		}
	}

	internal class CompletionComboList: ListBoxControl
	{
		/// <summary>
		/// When true, a focused item keeps its per-part colours instead of switching to the
		/// highlight text colour.
		/// </summary>
		private bool _completionContext = false;

		public CompletionComboList()
		{
			this.DrawItem += new ListBoxDrawItemEventHandler(CompletionComboList_DrawItem);
		}

		public bool CompletionContext
		{
			get { return _completionContext; }
			set 
			{ 
				_completionContext = value;
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			// IndexFromPoint returns a negative value when the click misses every item, so
			// double-clicking empty space raises nothing.
			int itemIndex = this.IndexFromPoint(e.Location);
			if(itemIndex >= 0)
				OnItemDoubleClick(new ListItemSelectedEventArgs(this.GetItem(itemIndex), itemIndex));
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled)
				return;
			// Enter raises the same ItemDoubleClick event as a mouse double-click, passing the
			// current selection exactly as it stands.
			if (e.KeyChar == '\r')
				OnItemDoubleClick(new ListItemSelectedEventArgs(this.SelectedItem, this.SelectedIndex));
		}

		protected void OnItemDoubleClick(ListItemSelectedEventArgs e)
		{
			if (ItemDoubleClick != null)
				ItemDoubleClick(this, e);
		}

		public new event EventHandler<ListItemSelectedEventArgs> ItemDoubleClick;

		/// <summary>
		/// Custom-draws only GroupedCompletionItem entries and leaves all other items to the
		/// default drawing. Each part is drawn at a measured x offset in its own colour, and
		/// e.Handled stops the base drawing.
		/// </summary>
		private void CompletionComboList_DrawItem(object sender, ListBoxDrawItemEventArgs e)
		{
			GroupedCompletionItem item = e.Item as GroupedCompletionItem;
			if (item == null)
				return;

			List<string> parts = item.Groups;
			List<float> positions = CalculateDrawingPositions(parts, e);
			List<Color> colors = CalculateColorsForParts(parts);

			Graphics g = e.Graphics;

			// Draw item background
			bool focused = (e.State & DrawItemState.Focus) != 0;
			if (focused)
			{
				e.Cache.FillRectangle(e.Cache.GetSolidBrush(SystemColors.Highlight), e.Bounds);
				XPaint.Graphics.DrawFocusRectangle(g, e.Bounds, SystemColors.HighlightText, SystemColors.Highlight);
			}

			// Draw item
			for (int i = 0; i < positions.Count; ++i)
			{
				// Math.Min reuses the last colour for parts beyond the colour list. For a
				// three-part item only one colour exists, so all three parts use index 0.
				Color brushColor = focused && !_completionContext ? SystemColors.HighlightText : colors[Math.Min(i, colors.Count - 1)];
				g.DrawString(parts[i], e.Appearance.Font, e.Cache.GetSolidBrush(brushColor), positions[i], e.Bounds.Y, StringFormat.GenericDefault);
			}
			e.Handled = true;
		}

		private List<Color> CalculateColorsForParts(List<string> parts)
		{
			List<Color> colors = new List<Color>();
			var color = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.WindowText);
			colors.Add(color);
			// Only two-part items get a second, grey color. The drawing loop uses the last color
			// for any part beyond this list.
			if (parts.Count == 2)
			{
				Color color2 = Color.FromArgb(128, 129, 131);
				colors.Add(color2);
			}
			return colors;
		}

		/// <summary>
		/// Each part starts where the measured width of the previous part ends. For example, parts
		/// measuring 30 and 50 pixels from bounds X = 4 start at 4 and 34.
		/// </summary>
		private List<float> CalculateDrawingPositions(List<string> parts, ListBoxDrawItemEventArgs e)
		{
			List<float> result = new List<float>();
			float x = e.Bounds.X;
			foreach (string part in parts)
			{
				result.Add(x);
				x += (e.Graphics.MeasureString(part, e.Appearance.Font)).Width;
			}
			return result;
		}
	}

	/// <summary>
	/// Represents a container popup control that enables users to insert table columns and
	/// function expressions into an associated operand editor.
	/// </summary>
	internal class OperandEditorRepositoryItem : RepositoryItemPopupContainerEdit
	{
		private OperandEditorContainerControl _operandContainer;
		private bool _allowTyping = false;
		private EditorButton _addSubquery;

		/// <summary>
		/// This constructor leaves _operandContainer null, so the Update methods do nothing on such
		/// an instance.
		/// </summary>
		public OperandEditorRepositoryItem()
		{
			this.Cloned = true;
		}

		public OperandEditorRepositoryItem(StatementBase statement, LanguageServiceBase languageService, bool allowTyping, bool allowSubqueries)
		{
			string database;
			// Select statements and statements without a Target clause use the script's current
			// database. Other DML statements use the owner of their target table.
			if (statement is SelectStatement || statement[SelectClauseType.Target] == null)
				database = statement.Analyzer.ScriptState.Database;
			else
				database = ((DmlStatement)statement).TargetTable.DbObject.Owner;
			_allowTyping = allowTyping;
			_operandContainer = new OperandEditorContainerControl(statement.Functions, statement.Operators, languageService, database, allowSubqueries);
			this.PopupControl = _operandContainer;
			// The popup's minimum size is the container size plus 10 pixels of width and 30 of
			// height, then scaled.
			this.PopupFormMinSize = new Size((_operandContainer.Size.Width + 10).Scale(), (_operandContainer.Size.Height + 30).Scale());
			this.CloseOnOuterMouseClick = false;
			this.ShowPopupShadow = false;
			this.HideSelection = false;

			// The subquery button is added only when the feature is available; otherwise
			// PlusButton returns null.
			if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
			{
				_addSubquery = new EditorButton(ButtonPredefines.Glyph);
				_addSubquery.Image = ServiceManager.Images.GetImage(1912);
				_addSubquery.ToolTip = SytaTor.QueryBuilderSR.CreateSubqueryCmdToolTip;
				this.Buttons.Add(_addSubquery);
			}

			this.TextEditStyle = TextEditStyles.Standard;
			this.FocusPopupControl = false;
		}

		public EditorButton PlusButton
		{
			get { return _addSubquery; }
		}

		public override DevExpress.XtraEditors.BaseEdit CreateEditor()
		{
			return new OperandEditor(_allowTyping);
		}

    	public void UpdateColumns(Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> columnStore, string database)
    	{
			if (_operandContainer != null)
				_operandContainer.UpdateColumns(columnStore, database);
		}

		public void UpdateFunctions(SelectClauseType clause)
		{
			if (_operandContainer != null)
				_operandContainer.UpdateFunctions(clause);
		}

		public void UpdateAggregates(SelectItemCollection selectList, SqlGenerator generator)
    	{
			if (_operandContainer != null)
				_operandContainer.UpdateAggregates(selectList, generator);
    	}
	}

	/// <summary>
	/// Represents a popup container that enables users to insert table columns and function
	/// expressions into the associated operand editor.
	/// </summary>
	internal class OperandEditor : DevExpress.XtraEditors.PopupContainerEdit
	{
		#region Fields

		/// <summary>
		/// True until the popup is first shown after construction or Reset; that first show selects
		/// the whole text.
		/// </summary>
		private bool _selectOnOpen = true;
		private bool _allowTyping;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the OperandEditor class.
		/// </summary>
		/// <param name="allowTyping">
		/// <b>True</b> allows manual typing; <b>false</b> denies it.
		/// </param>
		public OperandEditor(bool allowTyping)
		{
			this.Properties.CloseOnLostFocus = true;
			_selectOnOpen = true;
			_allowTyping = allowTyping;
			this.QueryDisplayText += new QueryDisplayTextEventHandler(OperandEditor_QueryDisplayText);
		}

		#endregion

		#region Properties

		protected override DevExpress.XtraEditors.Registrator.EditorClassInfo EditorClassInfo
		{
			get
			{
				// Registers the editor under the name "OperandEdit", tying together the editor,
				// repository item, view info and painter types.
				return new DevExpress.XtraEditors.Registrator.EditorClassInfo
					(
					"OperandEdit",
					typeof(OperandEditor),
					typeof(OperandEditorRepositoryItem),
					typeof(DevExpress.XtraEditors.ViewInfo.PopupContainerEditViewInfo),
					new DevExpress.XtraEditors.Drawing.ButtonEditPainter(),
					false	
					);
			}
		}

		#endregion

		#region Methods
		public override void Reset()
		{
			_selectOnOpen = true;
			base.Reset();
		}

		public override void ShowPopup()
		{
			base.ShowPopup();
			if (_selectOnOpen)
			{
				this.MaskBox.MaskBoxSelect(0, this.Text.Length);
				_selectOnOpen = false;
			}
		}

		/// <summary>
		/// With only a caret (no selection) in non-empty text, the inserted expression is padded
		/// with spaces. At the start it gets a trailing space, in the middle spaces on both sides,
		/// and at the end a leading space; for "a+b" with the caret at 3 this inserts " expr".
		/// </summary>
		public void InsertExpression(string expression, bool selectExpression)
		{
			string returnText;
			if (this.SelectionLength == 0 && !string.IsNullOrEmpty(this.Text))
			{
				if (this.SelectionStart == 0)
					returnText = expression + ' ';
				else if (this.SelectionStart < this.Text.Length)
					returnText = ' ' + expression + ' ';
				else
					returnText = ' ' + expression;
			}
			else
				returnText = expression;

			this.ReplaceSelectedText(returnText, selectExpression);
		}

		#endregion

		#region Event Consuming

		/// <summary>
		/// Without typing, the editor width is fixed to the popup minimum width.
		/// </summary>
		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			if (_allowTyping)
				return;
			this.Width = this.Properties.PopupFormMinSize.Width;
			// Only the minimum width is pinned; the minimum height is kept.
			this.MinimumSize = new Size(this.Width, this.MinimumSize.Height);
		}

		/// <summary>
		/// Overridden with an empty body, so the base handling for this mouse-down is not run.
		/// </summary>
		protected override void OnMouseDownClosePopup()
		{
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
		{
			// 0x0100 is WM_KEYDOWN. On Enter, modified text is validated and the popup is closed
			// if open. Unmodified text closes the popup and moves focus to the parent. The key is
			// then still passed to the base.
			if (msg.Msg == 0x0100) {
				if (msg.WParam.ToInt32() == (int)Keys.Return) {
					if (this.IsModified)
					{
						this.DoValidate(PopupCloseMode.Normal);
						if (IsPopupOpen)
							ClosePopup();
					}
					else
					{
						ClosePopup();
						Parent.Focus();
					}
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnMaskBoxWndProc(ref Message msg)
		{
			// The base call runs first, so the caret has already moved when the arrow key is
			// checked against placeholder boundaries.
			base.OnMaskBoxWndProc(ref msg);
			if (msg.Msg == 0x100)	//WM_KEYDOWN
			{
				if (msg.WParam == (System.IntPtr)Keys.Left)
					SelectExpression(SelectionMode.Backward);
				else if (msg.WParam == (System.IntPtr)Keys.Right)
					SelectExpression(SelectionMode.Forward);
			}
		}

		protected override void OnEditorKeyDown(KeyEventArgs e)
		{
			base.OnEditorKeyDown(e);
			// Tab moves focus into the popup when one exists, and the assignment marks the key
			// handled only in that case.
			if (e.Handled = (e.KeyCode == Keys.Tab && this.PopupForm != null))
				this.PopupForm.Focus();
		}

		protected override bool IsAcceptCloseMode(PopupCloseMode mode)
		{
			// Every close mode is accepted, so closing the popup by any means keeps the edited
			// value.
			return true;
		}

		protected override void OnMaskBox_MouseDown(object sender, MouseEventArgs e)
		{
			base.OnMaskBox_MouseDown(sender, e);
			if (e.Button == MouseButtons.Left)
				SelectExpression(SelectionMode.Click);
		}

		protected override void OnGotFocus(System.EventArgs e)
		{
			// The selection is saved before the base focus handling and put back afterwards, so
			// focusing keeps the caret and selection the user had.
			int selectionStart = this.SelectionStart;
			int selectionLenght = this.SelectionLength;
			base.OnGotFocus(e);
			if (this.IsMaskBoxAvailable)
				this.MaskBox.MaskBoxSelect(selectionStart, selectionLenght);
		}

		protected override DevExpress.XtraEditors.Popup.PopupBaseForm CreatePopupForm()
		{
			return new OperandEditorForm(this);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			EditHitInfo hitInfo = this.ViewInfo.CalcHitInfo(new Point(e.X, e.Y));
			// A left click on the editor while the popup is closed opens it when the click count
			// matches ShowDropDown (single or double). In that case the base handler is skipped
			// for this click.
			if (e.Button == MouseButtons.Left && hitInfo.HitTest != EditHitTest.None && !IsPopupOpen)
			{
				if ((this.Properties.ShowDropDown == DevExpress.XtraEditors.Controls.ShowDropDown.DoubleClick && e.Clicks == 2)
					|| (this.Properties.ShowDropDown == DevExpress.XtraEditors.Controls.ShowDropDown.SingleClick && e.Clicks == 1))
				{
					this.ShowPopup();
					return;
				}
			}
			base.OnMouseDown(e);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Replaces the selection with text. When selectNewExpression is set, the first $...$
		/// placeholder is searched from index 0 of the whole new text and selected, or, if text had
		/// been selected before, the placeholder is replaced by that text, which is then selected.
		/// </summary>
		private void ReplaceSelectedText(string text, bool selectNewExpression)
		{
			string selectedText = null;
			System.Text.StringBuilder returnText = new System.Text.StringBuilder(this.Text);
			if (selectNewExpression)
				selectedText = returnText.ToString(this.SelectionStart, this.SelectionLength);
			returnText.Remove(this.SelectionStart, this.SelectionLength);
			returnText.Insert(this.SelectionStart, text);

			Pair<int, int> searchResult = selectNewExpression ? OperandEditorHelper.FindExpression(returnText.ToString(), 0, false) : new Pair<int, int>();
			// Any real match is at least two characters long ("$$"), so the default pair (0,0) can
			// only mean "not found".
			if (searchResult == new Pair<int, int>()) // expression is not there
			{
				int selectionStart = this.SelectionStart;
				this.Text = returnText.ToString();
				this.SelectionStart = selectionStart + text.Length;
				this.SelectionLength = 0;
				return;
			}
			// With "x" selected and "SUM($expr$)" inserted, the text becomes "SUM($expr$)". The
			// placeholder at 4 with length 6 is then replaced by "x", giving "SUM(x)" with "x"
			// selected at 4, length 1.
			if (!string.IsNullOrEmpty(selectedText))
			{
				returnText.Remove(searchResult.First, searchResult.Second);
				returnText.Insert(searchResult.First, selectedText);
			}
			this.Text = returnText.ToString();
			this.SelectionStart = searchResult.First;
			this.SelectionLength = string.IsNullOrEmpty(selectedText) ? searchResult.Second : selectedText.Length;
		}

		/// <summary>
		/// Selects a whole $...$ placeholder as one unit and returns whether it did. Click selects
		/// the placeholder that contains the caret, Forward one that starts at the caret, and
		/// Backward one that ends at the caret.
		/// </summary>
		private bool SelectExpression(SelectionMode selectMode)
		{
			bool result = false;
			Pair<int,int> expressionIndices = new Pair<int,int>();
			if (selectMode == SelectionMode.Click)
			{
				List<Pair<int, int>> expressions = OperandEditorHelper.FindAllExpressions(this.Text);
				if (expressions != null)
				{
					// Both ends count as inside, so a caret just before the first $ or just after
					// the last $ still selects it. When nothing matches, Find returns the default
					// pair (0,0).
					expressionIndices = expressions.Find(
											delegate(Pair<int, int> match)
											{
												return match.First <= this.SelectionStart && this.SelectionStart <= match.First + match.Second;
											});
					result = expressionIndices != new Pair<int, int>();
				}
			}
			else
			{
				// Backward uses a right-to-left search, which finds the nearest match ending at or
				// before the caret. In "a $x$ b" with the caret at 5, it matches index 2 with
				// length 3; 2 + 3 = 5, so "$x$" is selected.
				expressionIndices = OperandEditorHelper.FindExpression(this.Text, this.SelectionStart, selectMode == SelectionMode.Backward);
				result = expressionIndices != new Pair<int, int>()
						&& (this.SelectionStart == expressionIndices.First && selectMode == SelectionMode.Forward
						|| this.SelectionStart == expressionIndices.First + expressionIndices.Second && selectMode == SelectionMode.Backward);
			}

			if (result)
			{
				this.MaskBox.MaskBoxSelect(expressionIndices.First, expressionIndices.Second);
			}

			return result;
		}

		#endregion Helpers

		#region Event Handlers

		/// <summary>
		/// Only the displayed text changes; EditValue keeps its quotes. For example, "'O''Brien'"
		/// is shown as O'Brien, while a lone "'" is too short and is shown unchanged.
		/// </summary>
		private void OperandEditor_QueryDisplayText(object sender, QueryDisplayTextEventArgs e)
		{
			string displayText = e.EditValue as string;
			if (displayText != null && displayText.Length > 1
				&& displayText[0] == '\'' && displayText[displayText.Length - 1] == '\'')
			{
				e.DisplayText = displayText.Substring(1, displayText.Length - 2).Replace("''", "'");
			}
		}

		#endregion Event Handlers

		#region Subordinate Types
		private enum SelectionMode
		{
			Backward,
			Forward,
			Click
		}
		#endregion Subordinate Types
	}

	/// <summary>
	/// Represents a popup form of the operand editor.
	/// </summary>
	internal class OperandEditorForm : DevExpress.XtraEditors.Popup.PopupContainerForm
	{
		/// <summary>
		/// Initializes a new instance of the OperandEditorForm class.
		/// </summary>
		/// <param name="ownerEdit">The owner editor.</param>
		public OperandEditorForm(DevExpress.XtraEditors.PopupContainerEdit ownerEdit)
			: base(ownerEdit)
		{
			// The popup's close button shows the shared Close caption text.
			this.CloseButton.Text = GlossaryRes.CloseButton;
		}

		/// <summary>
		/// Sets up the form buttons.
		/// </summary>
		protected override void SetupButtons()
		{
			base.SetupButtons();
			this.fCloseButtonStyle = DevExpress.XtraEditors.Popup.BlobCloseButtonStyle.Caption;
		}

		/// <summary>
		/// Returns a form viewInfo object.
		/// </summary>
		/// <returns>A form viewInfo object.</returns>
		protected override DevExpress.XtraEditors.Popup.PopupBaseFormViewInfo CreateViewInfo()
		{
			return new OperandEditorFormViewInfo(this);
		}
	}

	/// <summary>
	/// Represents a viewInfo object for the OperandEditorForm class.
	/// </summary>
	internal class OperandEditorFormViewInfo : DevExpress.XtraEditors.Popup.CustomBlobPopupFormViewInfo
	{
		/// <summary>
		/// Initializes a new instance of the OperandEditorFormViewInfo class.
		/// </summary>
		/// <param name="form">The form.</param>
		public OperandEditorFormViewInfo(DevExpress.XtraEditors.Popup.PopupBaseForm form)
			: base(form)
		{
		}

		/// <summary>
		/// Gets a Boolean value indicating whether a size bar is displayed at the top.
		/// </summary>
		public override bool IsTopSizeBar
		{
			// The getter always reports no top size bar, whatever value was passed to the setter.
			get { return false; }
			set { base.IsTopSizeBar = value; }
		}

		/// <summary>
		/// Calculates the content rectangle.
		/// </summary>
		/// <param name="bounds">The bounding rectangle.</param>
		protected override void CalcContentRect(System.Drawing.Rectangle bounds)
		{
			base.CalcContentRect(bounds);
			// Centres the close button vertically in the size bar. With a bar height of 20 and a
			// button height of 16, the button top is bar Y + 2.
			int buttonTop = this.SizeBarRect.Y + (this.SizeBarRect.Height - CloseButtonSize.Height) / 2;
			int buttonLeft;
			// With a left size grip that is shown, the button goes to the right end of the size
			// bar, 2 pixels from its edge. In every other case it sits 2 pixels from the bar's
			// left edge.
			if (this.IsLeftSizeGrip)
			{
				if (!this.SizeGripRect.IsEmpty)
					buttonLeft = this.SizeBarRect.Right - 2 - CloseButtonSize.Width; 
				else
					buttonLeft = this.SizeBarRect.X + 2;
			}
			else
			{
				buttonLeft = this.SizeBarRect.X + 2;
			}
			fCloseButtonRect = new System.Drawing.Rectangle(buttonLeft, buttonTop, CloseButtonSize.Width, CloseButtonSize.Height);
		}
	}

	/// <summary>
	/// Carries a grid cell's value together with its column and row handle.
	/// </summary>
	internal class GridCellEventArgs : EventArgs
	{
		public object Value;
		public GridColumn Column;
		public int RowHandle;

		public GridCellEventArgs(object value, GridColumn column, int rowHandle)
		{
			this.Value = value;
			this.Column = column;
			this.RowHandle = rowHandle;
		}
	}
}
