/*
 * Edits the output column list of a SELECT statement in a grid. ReloadInternal writes one row per
 * select list item, and two columns the grid does not show keep the SelectListItem and
 * FromListItem objects that the edit methods read back later. OnEditorShowing fills or refuses the
 * drop-down for the focused cell. OnEditorValidating sends the new cell value to a Change method,
 * which wraps it in an Action and passes it to DoAction. The buttons and the Delete and Ctrl+arrow
 * keys move or remove rows, and UpdateExtraColumns keeps the buttons' enabled state matched to the
 * focused row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.SytaTor.CodeDom;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace Devart.SytaTor.QueryBuilder
{
	using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
	using Declaration = Devart.SytaTor.Repository.Obsolete.Declaration;
	using FunctionDeclaration = Devart.SytaTor.Repository.Obsolete.FunctionDeclaration;
	
	////////////////////////////////////////////////////////////////////////
	internal partial class SelectionEditor : GridEditor
	{
		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SelectionEditor(QueryBuilderControl queryBuilder)
			: this(queryBuilder, EditorType.Selection)
		{
		}

		/// <summary>
		/// The order of the steps here matters. InitializeComponent creates the data columns,
		/// LocalizeComponent gives them their display names, and only after that are the grid
		/// FieldNames copied from those names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SelectionEditor(QueryBuilderControl queryBuilder, EditorType editorType) : base(queryBuilder, editorType)
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			LocalizeComponent();

			colFilter.ColumnName = FilterMultiOperationColumnName;
			// Each grid column binds to its DataColumn by name. Because LocalizeComponent has just
			// renamed the columns, these assignments must come after it, or the grid would look
			// for the designer names.
			gcColumn.FieldName = colColumn.ColumnName;
			gcAlias.FieldName = colAlias.ColumnName;
			gcFunction.FieldName = colFunction.ColumnName;
			gcSort.FieldName = colSort.ColumnName;
			gcTable.FieldName = colTable.ColumnName;
			gcFilter.FieldName = colFilterText.ColumnName;

			Devart.Shell.Controls.TransparentButton removeButton = this.btRemove;
			ImageLocation imageLocation;
			// The chained assignment gives all three buttons MiddleCenter, not just the two move
			// buttons.
			this.btMoveDown.ImageLocation = imageLocation = btMoveUp.ImageLocation = ImageLocation.MiddleCenter;
			removeButton.ImageLocation = imageLocation;

			Devart.Shell.Controls.TransparentButton tb = btMoveUp;
			object images;
			// All three buttons share the shell image list, and each picks its own image by index
			// below.
			btMoveDown.ImageList = images = btRemove.ImageList = ServiceManager.Images.ImageList;
			tb.ImageList = images;
			btMoveUp.ImageIndex = ServiceManager.Images.GetImageIndex(55);
			btMoveDown.ImageIndex = ServiceManager.Images.GetImageIndex(54);
			btRemove.ImageIndex = ServiceManager.Images.GetImageIndex(8);

			RepositoryItemComboBox item = this.riSort;
			ComboBoxItemCollection cbic = item.Items;
			// The empty first entry lets the user clear the sort. ChangeSort turns any text other
			// than the two glossary strings into OrderType.None.
			object[] range = new[] { "", GlossaryRes.Ascending, GlossaryRes.Descending };
			cbic.AddRange(range);

			// Records which table column holds the editable operand text and which holds the
			// SelectListItem for each row.
			operandEditColumnName = colColumn.ColumnName;
			expressionColumnName = colSelectStmtItem.ColumnName;

			((Control)dataGrid).BindingContext = new BindingContext();
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on explicit disposal. The base class always
			// gets the call.
			if (disposing) 
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Writes text into a cell, either raw or after passing it through the provider's code
		/// formatter. The formatter parses the text as a single expression with a fresh script
		/// state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetColumnValue(DataRow row, DataColumn column, string value, bool format)
		{
			if (format)
			{
				// The formatter is resolved on each call from the service container that belongs
				// to the language's ProviderId.
				LanguageServiceBase language = (LanguageServiceBase)queryBuilder.LanguageService;
				ICodeFormatter fomatter =
					ServiceManager.GetContainer(language.ProviderId).Resolve<ICodeFormatter>();
				row[column] = fomatter.FormatText(value, null, 
					new CodeFormatterSettings(language.CreateScriptState(), StartParseRule.Expression, true));
			}
			else
			{
				row[column] = value;
			}
		}
		
		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Expression ExtractFunction(SelectListItem selectItem, DataRow row)
		{
			// The flags (true, false) make ExtractExpression return the argument when the item is
			// a function call. In that case the function itself is written into the Aggregate
			// cell. The cast assumes that a non-null result means the item is a CompoundExpression
			// that wraps a FunctionOperation.
			Expression expr = StatementManipulations.ExtractExpression(selectItem, true, false);
			if (expr != null)
			{
				row[colFunction] = ((FunctionOperation)((CompoundExpression)selectItem).Expression).Function;
				return expr;
			}

			// When there is no function wrapper, a member-function item names its table by alias.
			// The FROM entry with that alias supplies the Table cell, and null is still returned.
			ObjectNameInfo ni = selectItem.GetMemberFunctionNameInfo();
			if (ni != null)
				row[colTable] = SelectStatement.FromList.GetByAlias(ni.ObjectName).TableInfo;

			return expr;
		}
		
		/// <summary>
		/// Fills the Column cell for GeneralComplex and Literal items and returns the expression
		/// the caller uses to find the owning FROM item. When there is a function, that is its
		/// argument; otherwise it is the item itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Expression FillExpression(SelectListItem selectItem, DataRow row)
		{
			Expression expr = ExtractFunction(selectItem, row);
			bool exprWasFormated = false;
			if (expr != null)
			{
				if (expr.ExpressionType == ExpressionType.Expression || expr.ExpressionType == ExpressionType.Parenthesized)
				{
					// Only a compound or parenthesized argument is regenerated and perhaps
					// formatted. A plain reference falls through to the quoted-identifier path
					// below.
					SetColumnValue(row, colColumn, Generate(expr), QueryBuilderUI.NeedFormatExpressionText(expr));
					exprWasFormated = true;
				}
			}
			else
			{
				if (selectItem.ExpressionType == ExpressionType.GeneralComplex)
				{
					// A complex item with no function has its inner expression written out as
					// text. The choice to format it comes from NeedFormatExprectionText, so a
					// parenthesized item keeps its text as written.
					SetColumnValue(row, colColumn, Generate((selectItem as CompoundExpression).Expression), NeedFormatExprectionText(selectItem));
					exprWasFormated = true;
				}
				
				// From here on the whole item stands in as the expression, both for the identifier
				// fallback and for the caller's FROM lookup.
				expr = selectItem;
			}
			if (!exprWasFormated)
			{
				row[colColumn] = expr.GetIdentifier(IdentifierOptions.QuotedIdentifier);
			}

			return expr;
		}

		/// <summary>
		/// Parenthesized items are never reformatted. For any other item, QueryBuilderUI decides,
		/// based on the inner expression of the item cast to CompoundExpression.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool NeedFormatExprectionText(SelectListItem selectItem)
		{
			return
				selectItem.ExpressionType != ExpressionType.Parenthesized &&
					QueryBuilderUI.NeedFormatExpressionText(((CompoundExpression)selectItem).Expression);
		}

		/// <summary>
		/// Rows are appended in SelectList order. UpdateExtraColumns and SwapRows depend on this
		/// when they compare row handles with SelectList.Count.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ReloadInternal()
		{
			// chkDistinct_CheckedChanged records a SetDistinctOption action only when IsReloading
			// is false.
			chkDistinct.Checked = SelectStatement.UniqueOption;
			
			foreach (SelectListItem selectItem in SelectStatement.SelectList)
			{
				Expression expr = null;
				DataRow row = dataTable.NewRow();
				FromListItem fromItem = null;

				row[colSelectStmtItem] = selectItem;
				row[colAlias] = selectItem.Alias;

				// Here simple items get their Column text from their quoted identifier, formatted
				// unless parenthesized. GeneralComplex items get theirs later in FillExpression.
				if (selectItem.ExpressionType != ExpressionType.GeneralComplex)
				{
					SetColumnValue(row, colColumn, 
						selectItem.GetIdentifier(IdentifierOptions.QuotedIdentifier), selectItem.ExpressionType != ExpressionType.Parenthesized);
				}

				// TableAll forms are used directly. Column references and member functions count
				// only when a FROM item owns them, so an unowned one gets no Table or sort value.
				// Any expression type not listed ends the reload with NotSupportedException.
				if (selectItem.ExpressionType == ExpressionType.TableAll || selectItem.ExpressionType == ExpressionType.DatabaseTableAll)
				{
					expr = selectItem;
				}
				else if (selectItem.ExpressionType == ExpressionType.MemberFunction || selectItem.ExpressionType == ExpressionType.ColumnReference)
				{
					fromItem = SelectStatement.FindFromListItem(selectItem);
					if (fromItem != null)
						expr = selectItem;
				}
				else if (selectItem.ExpressionType == ExpressionType.GeneralComplex || selectItem.ExpressionType == ExpressionType.Literal)
				{
					expr = FillExpression(selectItem, row);
				}
				else
					throw new NotSupportedException();

				if (expr != null)
				{
					// When the item itself had no owner, the lookup is repeated with the extracted
					// expression, such as a function argument.
					if (fromItem == null)
						fromItem = SelectStatement.FindFromListItem(expr);

					if (fromItem != null)
					{
						row[colTable] = fromItem.TableInfo;
						row[colFromStmtItem] = fromItem;
					}

					// Passing checkAlias true makes an aliased item count as sortable. If it has
					// an ORDER BY entry, any order other than Desc shows as Ascending.
					if (IsSort(selectItem, true))
					{
						GroupListItem queryItem = SelectStatement.FindGroupListItem(selectItem, SelectClauseType.Order, false);
						if (queryItem != null)
						{
							if (queryItem.Order != OrderType.Desc)
								row[colSort] = GlossaryRes.Ascending;
							else
								row[colSort] = GlossaryRes.Descending;
						}
					}
				}

				// The Where cell joins the operator and the generated constant with a space. For
				// example, operator ">" with constant 10 gives "> 10", and with no constant only
				// the operator and a trailing space remain.
				FilterInfo filter = SelectStatement.ExtractFilter(selectItem);
				if (filter != null)
				{
					row[colFilter] = filter.Operation;
					row[colFilterText] = String.Format(CultureInfo.InvariantCulture, "{0} {1}", 
						filter.OperatorText, filter.Constant != null ? Generate(filter.Constant) : "");
				}
				else
				{
					row[colFilter] = null;
					row[colFilterText] = String.Empty;
				}
				
				// Lets a derived editor add its own cells before the row is added to the table.
				SetExtraColumns(selectItem, row);

				dataTable.Rows.Add(row);
			}

			// The buttons are refreshed only once every row exists, because their state depends on
			// row handles and the list count.
			UpdateExtraColumns();
		}

		/// <summary>
		/// An empty hook, called once per row during ReloadInternal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void SetExtraColumns(SelectListItem selectListItem, DataRow row)
		{
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateExtraColumns()
		{
			// Sets the enabled state of the buttons from the focused handle. For example, with 3
			// items, handle 0 enables only Move Down, and handle 2 enables only Move Up. Negative
			// handles disable both.
			int currentRow = dataGridView.FocusedRowHandle;
			
			btMoveUp.Enabled = (currentRow > 0 && currentRow < SelectStatement.SelectList.Count);
			btMoveDown.Enabled = (currentRow >= 0 && currentRow < SelectStatement.SelectList.Count - 1);
			if (IsRowValid(currentRow))
			{
				SelectListItem sli = GetCurrentDataRow()[colSelectStmtItem] as SelectListItem;
				// The last remaining item cannot be removed if it is a global multi identifier.
				// CanDelete keeps the same rule.
				if (sli != null && SelectStatement.SelectList.Count == 1 && StatementManipulations.IsGlobalMultiIdentifier(sli))
				{
					btRemove.Enabled = false;
				}
				else
				{
					btRemove.Enabled = true;
				}
			}
			else
				btRemove.Enabled = (currentRow == GridControl.NewItemRowHandle);
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetCellText(DataRow row, DataColumn column)
		{
			// A wrapper over GetString for a single cell.
			return GetString(row[column]);
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PrepareColumnEditor()
		{
			// Restricts the offered columns to the table of the row's FROM item when there is one.
			// Otherwise all tables are offered.
			DataRow row = dataGridView.GetDataRow(dataGridView.FocusedRowHandle);
			FromListItem fi = null;
			if (row != null)
				fi = row[colFromStmtItem] as FromListItem;

			availableColumns = SelectStatement.GetAvailableColumnsByTables(true).Where(pair => fi == null || pair.Key == fi.TableInfo).SelectMany(pair => pair.Value).ToList();

			// substitute to *
			if (!SelectStatement.GlobalAsteriskSelected && fi == null)
				availableColumns.Insert(0, new ColumnSourceInfo(SelectStatement.NameConverter, String.Empty, String.Empty, String.Empty, "*", 
																String.Empty, String.Empty, ColumnSourceType.Unknown, false));
			// BeginUpdate and EndUpdate group the editor refresh, and the finally block ends the
			// update even if the refresh throws.
			dataGrid.BeginUpdate();
			try
			{
				string tableName = null;
				if (row != null)
				{
					ITableSourceInfo ti = row[colTable] as ITableSourceInfo;
					if (ti != null)
						tableName = ti.Identifier;
				}
				UpdateColumnEditor(tableName);
			}
			finally
			{
				dataGrid.EndUpdate();
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateColumnEditor(string tableName)
		{
			// The operand editor is created the first time it is needed, its ButtonClick is
			// hooked, and it is attached to the Column grid column. Later calls only refresh it.
			if (riColumn == null)
			{
				riColumn = new RepositoryItemOperandEdit(SelectStatement, 
					queryBuilder.LanguageService as LanguageServiceBase, true, true);
				riColumn.ButtonClick += riColumn_ButtonClick;
				gcColumn.ColumnEdit = riColumn;
			}
			// A null tableName, for a row with no table, is passed on unchanged. The function list
			// is reloaded for the Columns clause every time.
			riColumn.UpdateColumns(SelectStatement.GetAvailableColumnsByTables(true), tableName);

			riColumn.UpdateFunctions(SelectClauseType.Columns);
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PrepareTableEditor()
		{
			// Rebuilds the Table drop-down with every FROM item that has a column matching the
			// row's column name, ignoring case. When that name is empty, as for a new row or a
			// member function, every FROM item is listed.
			riTable.Items.Clear();
			List<ITableSourceInfo> tableInfos = new List<ITableSourceInfo>();
			
			string columnName = String.Empty;
			DataRow row = GetValidDataRow(dataGridView.FocusedRowHandle);
			if (row != null)
			{
				SelectListItem selectItem = row[colSelectStmtItem] as SelectListItem;
				if (selectItem == null || selectItem.ExpressionType != ExpressionType.MemberFunction)
					columnName = GetCellText(row, colColumn);
			}
			foreach (FromListItem fromItem in SelectStatement.FromList)
			{
				foreach (object statementItem in fromItem.Columns)
				{
					if (String.IsNullOrEmpty(columnName) || 
						String.Compare(SelectStatement.GetName(statementItem, false), columnName, 
						StringComparison.OrdinalIgnoreCase) == 0)
					{
						// The break adds each FROM item at most once. For example, with column
						// "ID" and tables Orders(ID, Date), Customers(ID, Name) and Items(Code),
						// the list becomes Customers, Orders after sorting.
						tableInfos.Add(fromItem.TableInfo);
						break;
					}
				}
			}
			
			tableInfos.Sort(delegate(ITableSourceInfo info1, ITableSourceInfo info2)
			{
				return String.Compare(info1.DisplayText, info2.DisplayText);
			});
			
			// Only a top-level statement, one with no ParentExpression, gets the blank entry, and
			// it goes first.
			if (SelectStatement.ParentExpression == null)
				tableInfos.Insert(0, new NullTableSourceInfo());

			riTable.Items.AddRange(tableInfos);
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool PrepareFunctionEditor()
		{
			// The return value decides whether the editor opens. The empty first entry lets the
			// user remove a function.
			riFunction.Items.Clear();
			riFunction.Items.Add(String.Empty);
			
			SelectListItem selectItem = GetCurrentSelectItem();
			if (selectItem == null)
			{
				return false;
			}

			Expression expression = StatementManipulations.ExtractExpression(selectItem, false, true);
			// A member-function item is offered only "Count", and only when its text is empty.
			// Otherwise the editor is refused.
			if (expression.ExpressionType == ExpressionType.MemberFunction)
			{
				if (String.IsNullOrEmpty(expression.Text))
				{
					riFunction.Items.Add("Count");
					return true;
				}
				return false;
			}

			riFunction.Items.BeginUpdate();
			// Aggregate functions are listed by FullName, skipping duplicates and functions marked
			// Complex.
			foreach (FunctionDeclaration fdecl in queryBuilder.CurrentSelectStatement.Functions.GetFunctions("Aggregate"))
			{
				if (!riFunction.Items.Contains(fdecl.FullName) && !fdecl.Complex)
					riFunction.Items.Add(fdecl.FullName);
			}
			riFunction.Items.EndUpdate();

			return true;
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private DataRow GetValidDataRow(int rowIndex)
		{
			// Returns null for any handle that IsRowValid rejects, such as the new-item row.
			if (IsRowValid(rowIndex))
				return dataGridView.GetDataRow(rowIndex);

			return null;
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ChangeIndex(bool down, bool moveFocus)
		{
			// Buttons pass moveFocus true so that focus follows the moved row, and Ctrl+arrow
			// passes false. A cancelled edit reloads the grid so that it matches the statement
			// again.
			try
			{
				BeginEdit();
				if (SwapRows(down, dataGridView.FocusedRowHandle) && moveFocus)
				{
					if (down)
						dataGridView.MoveNext();
					else
						dataGridView.MovePrev();
				}
			}
			catch (OperationCanceledException)
			{
				Reload();
			}
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool SwapRows(bool down, int rowIndex)
		{
			// Only a downward swap is performed directly. Moving row 3 up becomes SwapRows(true,
			// 2), which swaps rows 2 and 3. False is returned when either row is not valid, and
			// then the caller leaves focus where it is.
			DataRow row = GetValidDataRow(rowIndex);
			if (row == null)
				return false;

			if (down)
			{
				DataRow nextRow = GetValidDataRow(rowIndex + 1);
				if (nextRow == null)
					return false;

				DoAction<Expression>(new Action<Expression>(ActionType.SwapColumns, (SelectListItem)row[colSelectStmtItem],
					(SelectListItem)nextRow[colSelectStmtItem], String.Empty, queryBuilder));
				return true;
			}

			return SwapRows(true, rowIndex - 1);
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ChangeColumn(string value)
		{
			// A row with no select item is a new row, so the text is added as a column. Clearing
			// the text of an existing row deletes that row.
			SelectListItem selectItem = GetCurrentSelectItem();
			if (selectItem == null)
			{
				AddValue(value);
				return;
			}

			if (String.IsNullOrEmpty(value))
			{
				OnDelete();
				return;
			}

			Action<string> action = new Action<string>(ActionType.ChangeColumn, selectItem, value, String.Empty, queryBuilder);
			DoAction<string>(action);
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AddValue(string value)
		{
			// Empty text adds nothing.
			if (!String.IsNullOrEmpty(value))
			{
				Action<string> action = new Action<string>(ActionType.AddColumn, (Expression)null, value, String.Empty, queryBuilder);
				DoAction<string>(action);
			}
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CanDelete(Expression valueItem)
		{
			// Uses the same rule that disables btRemove in UpdateExtraColumns.
			if (SelectStatement.SelectList.Count == 1 && StatementManipulations.IsGlobalMultiIdentifier(valueItem))
				return false;

			return base.CanDelete(valueItem);
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
		{
			// Sends the value to a Change method by focused column. The Table editor yields an
			// ITableSourceInfo, and its Identifier is used, which is empty for the blank entry.
			if (dataGridView.FocusedColumn == gcColumn)
			{
				ChangeColumn(GetString(e.Value));
			}
			else if (dataGridView.FocusedColumn == gcSort)
			{
				ChangeSort(GetString(e.Value));
			}
			else if (dataGridView.FocusedColumn == gcFunction)
			{
				ChangeFunction(GetString(e.Value));
			}
			else if (dataGridView.FocusedColumn == gcTable)
			{
				ITableSourceInfo tableInfo = e.Value as ITableSourceInfo;
				ChangeTable(tableInfo.Identifier);
			}
			else if (dataGridView.FocusedColumn == gcAlias)
			{
				ChangeAlias(GetString(e.Value));
			}
			else if (dataGridView.FocusedColumn == gcFilter)
			{
				ChangeFilter(GetString(e.Value));
			}
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEditorShowing(CancelEventArgs e)
		{
			// Editing is allowed on valid rows. The new-item row is allowed only while the grid
			// has at most one row more than the select list, so with 3 items and a RowCount of 5
			// the editor is cancelled.
			if (!IsRowValid(dataGridView.FocusedRowHandle))
			{
				if (dataGridView.FocusedRowHandle != GridControl.NewItemRowHandle)
				{
					e.Cancel = true;
					return;
				}
				if (dataGridView.RowCount > SelectStatement.SelectList.Count + 1)
				{
					e.Cancel = true;
					return;
				}
			}

			// AbsoluteIndex follows the order in which the designer adds the columns: Column,
			// Alias, Table, Function, Sort, Filter. Changing that order changes which branch runs
			// for which column.
			switch (dataGridView.FocusedColumn.AbsoluteIndex)
			{
				case 0:
					PrepareColumnEditor();
					break;
				case 1:
					e.Cancel = !CanEditAlias();
					break;
				case 2:
					PrepareTableEditor();
					break;
				case 3:
					e.Cancel = !PrepareFunctionEditor();
					break;
				case 4:
					e.Cancel = !IsSort(GetCurrentSelectItem(), false);
					break;
				case 5:
					e.Cancel = !CanFilter(GetCurrentSelectItem());
					break;
			}
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ChangeAlias(string alias)
		{
			// The alias is trimmed before it is stored, and an empty result is passed through as
			// it is.
			SelectListItem selectItem = GetCurrentSelectItem();
			if (selectItem != null)
			{
				Action<string> action = new Action<string>(ActionType.SetAlias, selectItem, alias.Trim(), String.Empty, queryBuilder);
				DoAction<string>(action);
			}
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ChangeSort(string sort)
		{
			// For example, the Descending glossary text gives OrderType.Desc, and the empty entry
			// gives OrderType.None.
			SelectListItem selectItem = GetCurrentSelectItem();
			if (selectItem != null)
			{
				OrderType order = OrderType.None;
				if (sort == GlossaryRes.Ascending)
					order = OrderType.Asc;
				else if (sort == GlossaryRes.Descending)
					order = OrderType.Desc;

				Action<OrderType> action = new Action<OrderType>(ActionType.SetOrder, selectItem, order, String.Empty, queryBuilder);
				DoAction<OrderType>(action);
			}
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ChangeFunction(string function)
		{
			// Strips a trailing "()" so that " Sum() " becomes "Sum".
			function = function.Trim();
			if (function.EndsWith("()", StringComparison.OrdinalIgnoreCase))
			{
				function = function.Substring(0, function.Length - 2);
				function = function.Trim();
			}

			SelectListItem selectItem = GetCurrentSelectItem();
			if (selectItem == null)
				return;

			string text;
			// An item already wrapped in a function is rebuilt around its argument. Function Max
			// on Sum(Price) gives Max(Price), and an empty function gives Price.
			Expression expression = StatementManipulations.ExtractExpression(selectItem, true, false);
			if (expression != null)
			{
				if (!String.IsNullOrEmpty(function))
					text = String.Format(CultureInfo.InvariantCulture, "{0}({1})", function, Generate(expression));
				else
					text = Generate(expression);
			}
			else
			{
				// An item with no wrapper and an empty function has nothing to change. Otherwise
				// the whole item is wrapped, so Count on ID gives Count(ID).
				if (String.IsNullOrEmpty(function))
					return;

				text = String.Format(CultureInfo.InvariantCulture, "{0}({1})", function, Generate(selectItem));
			}

			Action<string> action = new Action<string>(ActionType.SetFunction, selectItem, text, String.Empty, queryBuilder);
			DoAction<string>(action);
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ChangeTable(string tableName)
		{
			// The blank table entry passes an empty identifier.
			SelectListItem selectItem = GetCurrentSelectItem();
			if (selectItem != null)
				DoAction<string>(new Action<string>(ActionType.SetTable, selectItem, tableName, String.Empty, queryBuilder));
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SelectListItem GetCurrentSelectItem()
		{
			return GetCurrentValueItem<SelectListItem>();
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CanEditAlias()
		{
			// Member-function items cannot take an alias.
			SelectListItem selectItem = GetCurrentSelectItem();
			return selectItem != null && selectItem.ExpressionType != ExpressionType.MemberFunction;
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsSort(SelectListItem selectItem, bool checkAlias)
		{
			// Items other than MemberFunction and DatabaseTableAll are always sortable. For those
			// two types, an alias (when checkAlias is true) or a function wrapper makes them
			// sortable. Reload passes true, and the Sort editor passes false.
			if (selectItem == null)
				return false;

			if ((checkAlias && !String.IsNullOrEmpty(selectItem.Alias)) ||
				(selectItem.ExpressionType != ExpressionType.MemberFunction && selectItem.ExpressionType != ExpressionType.DatabaseTableAll))
				return true;

			return StatementManipulations.ExtractExpression(selectItem, true, false) != null;
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool CanFilter(SelectListItem selectItem)
		{
			// Only TableAll items, or items whose extracted expression is TableAll, may be
			// filtered.
			if (selectItem == null)
				return false;

			if (selectItem.ExpressionType == ExpressionType.TableAll)
				return true;

			Expression expression = StatementManipulations.ExtractExpression(selectItem, false, true);
			return expression != null && expression.ExpressionType == ExpressionType.TableAll;
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void ri_Closed(object sender, ClosedEventArgs e)
		{
			// Closing a drop-down other than by cancelling commits the editor, so a choice is
			// validated at once.
			if (e.CloseMode != PopupCloseMode.Cancel)
				dataGridView.CloseEditor();
		}

        ////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void btMoveUp_Click(object sender, EventArgs e)
        {
			// Passes down false to move the row up, and true so that focus follows it.
			ChangeIndex(false, true);
        }

        ////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void btMoveDown_Click(object sender, EventArgs e)
        {
			ChangeIndex(true, true);
        }

        ////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void btRemove_Click(object sender, EventArgs e)
        {
			// Delete also runs for the Delete key in dataGridView_KeyDown.
			Delete();
        }

        ////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void dataGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
			// On focus changes the button states are only refreshed for Select, Insert and
			// StoredProcedure statements.
			if (queryBuilder.CurrentStatementType == DesignStatementType.Select ||
				queryBuilder.CurrentStatementType == DesignStatementType.Insert ||
				queryBuilder.CurrentStatementType == DesignStatementType.StoredProcedure)
			{
				UpdateExtraColumns();
			}
        }

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void dataGridView_KeyDown(object sender, KeyEventArgs e)
		{
			// This handler is also attached to riTable's KeyDown, so Delete inside the Table
			// editor deletes the row too.
			if (e.KeyCode == Keys.Delete)
			{
				e.Handled = true;
				Delete();
				return;
			}

			// Ctrl+Up and Ctrl+Down work only from the grid view itself, and only when the
			// matching button is enabled, so they keep the same limits as the buttons.
			if (sender == dataGridView && e.Control)
			{
				if (e.KeyCode == Keys.Up)
				{
					if (btMoveUp.Enabled)
					{
						ChangeIndex(false, false);
					}
				}
				else if (e.KeyCode == Keys.Down)
				{
					if (btMoveDown.Enabled)
					{
						ChangeIndex(true, false);
					}
				}
			}
		}

		////////////////////////////////////////////////////////////////////////
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void chkDistinct_CheckedChanged(object sender, EventArgs e)
		{
			// The IsReloading check stops the reload's own update of the checkbox from recording a
			// change.
			if (!IsReloading)
				DoAction<bool>(new Action<bool>(ActionType.SetDistinctOption, (Expression)null, chkDistinct.Checked, String.Empty, queryBuilder));
		}

		////////////////////////////////////////////////////////////////////////
		private class NullTableSourceInfo : ITableSourceInfo
		{
			/// <summary>
			/// The blank entry at the top of the Table drop-down. Its strings are empty and its
			/// collections null, so choosing it sends an empty identifier to ChangeTable.
			/// </summary>
			public string Hint
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return String.Empty; }
			}

			public TableSourceType Type
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return TableSourceType.Unknown; }
			}

			public bool IsSynonym
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return false; }
			}

			public string ObjectName
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return String.Empty; }
			}

			public string Schema
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return String.Empty; }
			}

			public string AliasName
			{
				get { return String.Empty; }
			}

			public string Identifier
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return String.Empty; }
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetSourceText(SqlGenerator generator)
			{
				return String.Empty;
			}

			public string DisplayText
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return String.Empty; }
			}

			public ICollection Columns
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return null; }
			}

			public IDbObjectCollection Constraints
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return null; }
			}

			public object Source
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return null; }
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string ToString()
			{
				// ToString returns DisplayText, which is empty, so the combo box shows a blank
				// line.
				return DisplayText;
			}
		}
	}
}
