/*
 * Presents the items of a SELECT list as grid rows with column, alias, table, aggregate, order and
 * filter cells, and turns each cell edit into a query-builder action. ReloadInternal rebuilds
 * every row from SelectStatement. OnEditorShowing fills the drop-down for the focused cell, or
 * cancels the edit, and OnEditorValidating sends the new value to a Change method that builds an
 * Action and passes it to DoAction. Hidden columns keep the SelectListItem, FromListItem and
 * filter operation behind each row so that later edits can reach the statement objects. Move
 * buttons and Ctrl+Up/Down swap adjacent items, and the buttons' enabled state is recomputed from
 * the focused row.
 */
namespace chgM {
	using System;
	using System.Data;
	using System.Windows.Forms;
	using System.Collections;
	using System.Globalization;
	using System.ComponentModel;
	using System.Collections.Generic;

	using DevExpress.Utils;
	using DevExpress.XtraBars.Docking;
	using DevExpress.XtraGrid;
	using DevExpress.XtraTab;
	using Devart.Shell;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraEditors.Controls;

	using Devart.SytaTor;
	using Devart.SytaTor.LanguageService;
	using Devart.SytaTor.LanguageService.StatementExpressions;
	using Devart.SytaTor.Utils;
	using Devart.SytaTor.QueryBuilder;
	using Devart.SytaTor.QueryBuilder.Views;
	using Devart.SytaTor.Repository.Common;
	using Devart.SytaTor.Repository.Metadata;
	using Devart.SytaTor.Repository.Obsolete;

	/// <summary>
	/// Row handles are expected to equal indices in SelectStatement.SelectList, because
	/// ReloadInternal adds one row per item in list order; AdjustButtonsEnabled and MoveColumn both
	/// depend on that.
	/// </summary>
	internal class SelectionEditor : GridEditor {
		private System.Data.DataColumn column;
		private System.Data.DataColumn aliases;
		private System.Data.DataColumn tables;
		private System.Data.DataColumn funciton;
		private System.Data.DataColumn sorts;
		/// <summary>
		/// Hidden cell holding the SelectListItem a row was built from; the Change methods reach
		/// the statement object through it.
		/// </summary>
		private System.Data.DataColumn select_SelectList;
		/// <summary>
		/// Hidden cell holding the FromListItem that the row's expression resolved to, or nothing
		/// when none was found.
		/// </summary>
		private System.Data.DataColumn fromList;
		private System.Data.DataColumn filterText;
		/// <summary>
		/// Hidden cell holding the filter operation object; the constructor renames it to
		/// FilterMultiOperationColumnName.
		/// </summary>
		private System.Data.DataColumn filter;
		private DevExpress.XtraGrid.Columns.GridColumn gcColumn;
		private DevExpress.XtraGrid.Columns.GridColumn gcAlias;
		private DevExpress.XtraGrid.Columns.GridColumn gcTable;
		private DevExpress.XtraGrid.Columns.GridColumn gcFunction;
		private DevExpress.XtraGrid.Columns.GridColumn gcSort;
		private DevExpress.XtraGrid.Columns.GridColumn gcFilter;
		/// <summary>
		/// Created on first use by FillRepositoryDataSource and reused afterwards, so its
		/// ButtonClick handler is attached only once.
		/// </summary>
		private ColumnRepository riColumn;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riTable;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riFunction;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riSort;
		private System.ComponentModel.IContainer components;
		protected DevExpress.XtraEditors.CheckEdit chkDistinct;
		private Devart.Shell.Controls.TransparentButton btMoveUp;
		private Devart.Shell.Controls.TransparentButton btMoveDown;
		private Devart.Shell.Controls.TransparentButton btRemove;
		/// <summary>
		/// Columns for the focused row's source, recomputed by LoadColumns each time a column cell
		/// starts editing.
		/// </summary>
		private IList<ColumnSourceInfo> availableColumns;

		/// <summary>
		/// Defaults the editor type to Selection.
		/// </summary>
		public SelectionEditor(QueryBuilderControl c)
			: this(c, EditorType.Selection) {
		}

		/// <summary>
		/// InitializeComponent creates the data columns, and UpdateLanguage then gives them
		/// localized names. The grid FieldNames are copied only after that, because grid columns
		/// bind by name; copying them earlier would bind to the designer names.
		/// </summary>
		public SelectionEditor(QueryBuilderControl c, EditorType e)
			: base(c, e) {
			this.InitializeComponent();
			this.UpdateLanguage();
			this.filter.ColumnName = FilterMultiOperationColumnName;
			this.gcColumn.FieldName = this.column.ColumnName;
			this.gcAlias.FieldName = this.aliases.ColumnName;
			this.gcFunction.FieldName = this.funciton.ColumnName;
			this.gcSort.FieldName = this.sorts.ColumnName;
			this.gcTable.FieldName = this.tables.ColumnName;
			this.gcFilter.FieldName = this.filterText.ColumnName;
			this.btMoveDown.ImageLocation = this.btMoveUp.ImageLocation = btRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			this.btMoveDown.ImageList = btMoveUp.ImageList = btRemove.ImageList = ServiceManager.Images.ImageList;
			this.btMoveUp.ImageIndex = ServiceManager.Images.GetImageIndex(55);
			this.btMoveDown.ImageIndex = ServiceManager.Images.GetImageIndex(54);
			this.btRemove.ImageIndex = ServiceManager.Images.GetImageIndex(8);
			// The empty entry means no ordering: ChangeSortOrder maps any text other than the two
			// localized words to OrderType.None.
			this.riSort.Items.AddRange(new object[] { string.Empty, GlossaryRes.Ascending, GlossaryRes.Descending });
			this.operandEditColumnName = this.column.ColumnName;
			this.expressionColumnName = this.select_SelectList.ColumnName;
			this.dataGrid.BindingContext = new BindingContext();
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (this.components != null) {
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Stores text in a cell, optionally reformatting it through the provider's code formatter
		/// as a select column before storing it.
		/// </summary>
		private void AddRow(DataRow row, DataColumn field, string text, bool formatExpressionText) {
			if (formatExpressionText) {
				LanguageServiceBase ls = (LanguageServiceBase)queryBuilder.LanguageService;
				ICodeFormatter gmtFormatter = ServiceManager.GetContainer(ls.ProviderId).Resolve<ICodeFormatter>();
				row[field] = gmtFormatter.FormatText(text, null, new CodeFormatterSettings(ls.CreateScriptState(), StartParseRule.SelectColumn, true));
			} else {
				row[field] = text;
			}
		}

		/// <summary>
		/// When ExtractExpression finds a wrapped expression, the item is taken to be a compound
		/// function call; its function name goes into the aggregate cell and its argument is
		/// returned. Otherwise a member-function call only sets the table cell from the FROM item
		/// with that alias, and null is returned.
		/// </summary>
		private Expression AddOrderByColumn(SelectListItem selectListItem, DataRow row) {
			Expression expr = StatementManipulations.ExtractExpression(selectListItem, true, false);
			if (expr != null) {
				row[funciton] = ((FunctionOperation)((CompoundExpression)selectListItem).Expression).Function;
				return expr;
			}
			ObjectNameInfo functionNameInfo = selectListItem.GetMemberFunctionNameInfo();
			if (functionNameInfo != null) {
				row[tables] = SelectStatement.FromList.GetByAlias(functionNameInfo.ObjectName).TableInfo;
			}
			return expr;
		}
		/// <summary>
		/// Fills the column cell for Operation items and returns the expression used for table
		/// lookup. For an aggregated item the cell shows the argument rather than the whole call:
		/// an Operation or Constant argument is generated as text, and any other argument shows its
		/// full identifier. A non-aggregated operation shows its inner expression, and the item
		/// itself is returned.
		/// </summary>
		private Expression AddFilterColumn(SelectListItem selectListItem, DataRow row) {
			Expression expr = this.AddOrderByColumn(selectListItem, row);
			bool textChanged = false;
			if (expr != null) {
				if (expr.ExpressionType == ExpressionType.Operation || expr.ExpressionType == ExpressionType.Constant) {
					this.AddRow(row, this.column, this.Generate(expr), expr.IsPrimitiveConstant());
					textChanged = true;
				}
			} else {
				if (selectListItem.ExpressionType == ExpressionType.Operation) {
					this.AddRow(row, this.column, this.Generate(((CompoundExpression)selectListItem).Expression), IsFormattableConstant(selectListItem));
					textChanged = true;
				}
				expr = selectListItem;
			}
			if (!textChanged) {
				row[column] = expr.GetIdentifier(IdentifierOptions.ReturnFullName);
			}
			return expr;
		}

		/// <summary>
		/// True only when the item is not itself a Constant but wraps a primitive constant; only
		/// such text goes through the formatter.
		/// </summary>
		private static bool IsFormattableConstant(SelectListItem selectListItem) {
			return selectListItem.ExpressionType != ExpressionType.Constant && ((CompoundExpression)selectListItem).Expression.IsPrimitiveConstant();
		}

		/// <summary>
		/// Called through the base class to refill the grid. It first syncs the distinct check box;
		/// chkUnique_CheckedChanged ignores that change while IsReloading is set.
		/// </summary>
		protected override void ReloadInternal() {
			this.chkDistinct.Checked = this.SelectStatement.UniqueOption;

			foreach (SelectListItem item in this.SelectStatement.SelectList) {
				Expression expr = null;
				DataRow row = this.dataTable.NewRow();
				FromListItem fromListItem = null;
				row[this.select_SelectList] = item;
				row[this.aliases] = item.Alias;
				// Operation items get their column text from AddFilterColumn; every other item
				// shows its full identifier, formatted unless it is a constant.
				if (item.ExpressionType != ExpressionType.Operation) {
					this.AddRow(row, this.column, item.GetIdentifier(IdentifierOptions.ReturnFullName), item.ExpressionType != ExpressionType.Constant);
				}
				if (item.ExpressionType == ExpressionType.Identifier || item.ExpressionType == ExpressionType.SubQuery) {
					expr = item;
				} else if (item.ExpressionType == ExpressionType.MultiIdentifier) {
					fromListItem = SelectStatement.FindFromListItem(item);
					if (fromListItem != null) {
						expr = item;
					}
				} else if (item.ExpressionType == ExpressionType.Operation) {
					expr = AddFilterColumn(item, row);
				} else {
					// Any expression type not handled above stops the reload.
					throw new NotSupportedException();
				}

				if (expr != null) {
					if (fromListItem == null) {
						fromListItem = SelectStatement.FindFromListItem(expr);
					}
					if (fromListItem != null) {
						row[tables] = fromListItem.TableInfo;
						row[fromList] = fromListItem;
					}
					// Sorting is looked up only for items that IsSortRequired accepts; the order
					// cell stays empty when no ORDER BY entry matches.
					if (IsSortRequired(item, true)) {
						var sortItem = SelectStatement.FindGroupListItem(item, SelectClauseType.OrderBy, false);
						if (sortItem != null) {
							row[sorts] = (sortItem.Order == OrderType.Descending ? GlossaryRes.Descending : GlossaryRes.Ascending);
						}
					}
				}
				FilterInfo filterInfo = this.SelectStatement.ExtractFilter(item);
				if (filterInfo != null) {
					row[filter] = filterInfo.Operation;
					// Shows the operator and constant separated by a space. For example, "=" with
					// a constant generated as 5 gives "= 5"; without a constant the text ends in a
					// trailing space.
					row[filterText] = string.Format(CultureInfo.InvariantCulture, "{0} {1}", filterInfo.OperatorText, (filterInfo.Constant != null) ? Generate(filterInfo.Constant) : "");
				} else {
					row[filter] = null;
					row[filterText] = string.Empty;
				}

				// Runs before the row is added, so subclasses can fill further cells of the same
				// row.
				SetExtraColumns(item, row);

				this.dataTable.Rows.Add(row);
			}
			AdjustButtonsEnabled();
		}

		/// <summary>
		/// Hook for subclasses; the base version adds nothing.
		/// </summary>
		protected virtual void SetExtraColumns(SelectListItem selectListItem, DataRow row) {
		}
		/// <summary>
		/// With three items, focus on row 0 enables only Move Down, and focus on row 2 enables only
		/// Move Up. Remove is disabled when the only item is a global multi-identifier, which
		/// matches CanDelete. On a non-data row, Remove is enabled only for the invalid row handle.
		/// </summary>
		private void AdjustButtonsEnabled() {
			int focusedRowHandle = this.dataGridView.FocusedRowHandle;
			this.btMoveUp.Enabled = focusedRowHandle > 0 && focusedRowHandle < this.SelectStatement.SelectList.Count;
			this.btMoveDown.Enabled = focusedRowHandle >= 0 && focusedRowHandle < this.SelectStatement.SelectList.Count - 1;
			if (IsRowValid(focusedRowHandle)) {
				SelectListItem selectListItem = this.GetCurrentDataRow()[this.select_SelectList] as SelectListItem;
				if (selectListItem != null) {
					if (this.SelectStatement.SelectList.Count == 1 && StatementManipulations.IsGlobalMultiIdentifier(selectListItem)) {
						this.btRemove.Enabled = false;
						return;
					}
				}
				this.btRemove.Enabled = true;
			} else {
				this.btRemove.Enabled = (focusedRowHandle == GridControl.InvalidRowHandle);
			}
		}

		private static string GetExpressionText(DataRow row, DataColumn column) {
			return GetString(row[column]);
		}
		/// <summary>
		/// Collects the columns for the focused row's FROM item. When no global asterisk is
		/// selected and the row has no FROM item, a "*" entry of type Asterisk is put first.
		/// </summary>
		private void LoadColumns() {
			DataRow row = this.dataGridView.GetDataRow(this.dataGridView.FocusedRowHandle);
			FromListItem fromListItem = null;
			if (row != null) {
				fromListItem = row[this.fromList] as FromListItem;
			}
			this.availableColumns = this.SelectStatement.GetAvailableColumns(fromListItem, true, true);
			if (!this.SelectStatement.GlobalAsteriskSelected && fromListItem == null) {
				this.availableColumns.Insert(0, new ColumnSourceInfo(SelectStatement.NameConverter, string.Empty, string.Empty, string.Empty, "*", string.Empty, string.Empty, ColumnSourceType.Asterisk, false));
			}
			// EndUpdate runs in finally, so the grid leaves update mode even if filling the
			// repository throws.
			this.dataGrid.BeginUpdate();
			try {
				string tableName = null;
				if (row != null) {
					var tableSourceInfo = row[tables] as ITableSourceInfo;
					if (tableSourceInfo != null) {
						tableName = tableSourceInfo.Identifier;
					}
				}
				FillRepositoryDataSource(tableName);
			} finally {
				this.dataGrid.EndUpdate();
			}
		}

		/// <summary>
		/// Reloads the column list from all tables on every call and passes the focused row's table
		/// identifier along, which may be null.
		/// </summary>
		private void FillRepositoryDataSource(string tableName) {
			if (riColumn == null) {
				riColumn = new ColumnRepository(SelectStatement, true, true);
				riColumn.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(riColumn_ButtonClick);
				gcColumn.ColumnEdit = riColumn;
			}
			riColumn.InitColumns(SelectStatement.GetAvailableColumnsByTables(true), tableName);
			riColumn.AllowAsteriskColumn(SelectClauseType.SelectList);
		}

		/// <summary>
		/// Lists FROM sources that have a column whose name matches the row's column text, ignoring
		/// case. When that text is empty, or the row is a multi-identifier, any source with at
		/// least one column is listed. The break adds each source at most once, and a source with
		/// no columns is never listed.
		/// </summary>
		private void LoadTables() {
			this.riTable.Items.Clear();
			List<ITableSourceInfo> sources = new List<ITableSourceInfo>();
			string columnName = string.Empty;
			DataRow row = this.GetRow(this.dataGridView.FocusedRowHandle);
			if (row != null) {
				SelectListItem item = row[this.select_SelectList] as SelectListItem;
				if (item == null || item.ExpressionType != ExpressionType.MultiIdentifier) {
					columnName = GetExpressionText(row, this.column);
				}
			}
			foreach (FromListItem fromItem in this.SelectStatement.FromList) {
				foreach (object sourceInfo in fromItem.Columns) {
					if (string.IsNullOrEmpty(columnName) || string.Compare(this.SelectStatement.GetName(sourceInfo, false), columnName, StringComparison.OrdinalIgnoreCase) == 0) {
						sources.Add(fromItem.TableInfo);
						break;
					}
				}
			}
			// Sorting happens before the ALL entry is inserted, so that entry stays first.
			sources.Sort(delegate(ITableSourceInfo info1, ITableSourceInfo info2) {
				return string.Compare(info1.DisplayText, info2.DisplayText);
			});
			// The ALL entry is offered only for a top-level statement, that is, one with no
			// ParentExpression.
			if (this.SelectStatement.ParentExpression == null) {
				sources.Insert(0, new AllTableSourceInfo());//Add ALL
			}
			this.riTable.Items.AddRange(sources);
		}

		/// <summary>
		/// Returns whether the aggregate cell may be edited; the empty first entry removes an
		/// aggregate. A multi-identifier is allowed only when its text is empty, and then Count is
		/// the only choice. Otherwise every non-complex Aggregate function is offered once,
		/// deduplicated by full name.
		/// </summary>
		private bool LoadFunctions() {
			((CollectionBase)this.riFunction.Items).Clear();
			this.riFunction.Items.Add("");
			SelectListItem item = this.GetCurrentSelectListItem();
			if (item == null) {
				return false;
			}
			var expr = StatementManipulations.ExtractExpression(item, false, true);
			if (expr.ExpressionType == ExpressionType.MultiIdentifier) {
				if (string.IsNullOrEmpty(expr.Text)) {
					this.riFunction.Items.Add("Count");
					return true;
				}
				return false;
			}
			this.riFunction.Items.BeginUpdate();
			foreach (FunctionDeclaration gmtDecl in this.queryBuilder.CurrentSelectStatement.Functions.GetFunctions("Aggregate")) {
				if (!this.riFunction.Items.Contains(gmtDecl.FullName) && !gmtDecl.Complex) {
					this.riFunction.Items.Add(gmtDecl.FullName);
				}
			}
			this.riFunction.Items.EndUpdate();
			return true;
		}

		/// <summary>
		/// Returns null for any handle that IsRowValid rejects, such as the new-item row.
		/// </summary>
		private DataRow GetRow(int rowHandle) {
			if (IsRowValid(rowHandle)) {
				return this.dataGridView.GetDataRow(rowHandle);
			}
			return null;
		}

		/// <summary>
		/// The buttons pass focusNewRow so focus follows the moved item; the keyboard path passes
		/// false. If the action is cancelled with OperationCanceledException, Reload rebuilds the
		/// grid from the statement.
		/// </summary>
		private void MoveColumn(bool r, bool focusNewRow) {
			try {
				this.BeginEdit();
				if (MoveColumn(r, this.dataGridView.FocusedRowHandle) && focusNewRow) {
					if (r) {
						this.dataGridView.MoveNext();
					} else {
						this.dataGridView.MovePrev();
					}
				}
			} catch (System.OperationCanceledException) {
				this.Reload();
			}
		}

		/// <summary>
		/// Moving up is done as a swap of the previous row with this one: moving handle 2 up swaps
		/// rows 1 and 2. Moving row 0 up reaches GetRow(-1), which is null, and moving the last row
		/// down finds no next row; both return false.
		/// </summary>
		private bool MoveColumn(bool right, int rowHandle) {
			DataRow row = this.GetRow(rowHandle);
			if (row == null) {
				return false;
			}
			if (right) {
				DataRow nextRow = this.GetRow(rowHandle + 1);
				if (nextRow == null) {
					return false;
				}
				DoAction(new Devart.SytaTor.QueryBuilder.Action<Expression>(ActionType.SwitchItems, (SelectListItem)row[this.select_SelectList], (SelectListItem)nextRow[this.select_SelectList], this.queryBuilder));
				return true;
			} else {
				return this.MoveColumn(true, rowHandle - 1);
			}
		}

		/// <summary>
		/// On the new-item row there is no item, so the text is added; clearing the text on an
		/// existing item deletes it; any other text changes the expression.
		/// </summary>
		private void ChangeColumnIdentifier(string identifier) {
			SelectListItem item = GetCurrentSelectListItem();
			if (item == null) {
				AddValue(identifier);
				return;
			}
			if (string.IsNullOrEmpty(identifier)) {
				this.OnDelete();
				return;
			}

			Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeExpression, item, identifier, this.queryBuilder);
			this.DoAction(action);
		}

		/// <summary>
		/// Empty text adds nothing.
		/// </summary>
		protected override void AddValue(string value) {
			if (!string.IsNullOrEmpty(value)) {
				Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.Add, null, value, this.queryBuilder);
				this.DoAction(action);
			}
		}

		/// <summary>
		/// The only remaining global multi-identifier cannot be deleted.
		/// </summary>
		protected override bool CanDelete(Expression expression) {
			if (this.SelectStatement.SelectList.Count == 1 && StatementManipulations.IsGlobalMultiIdentifier(expression)) {
				return false;
			}
			return base.CanDelete(expression);
		}

		/// <summary>
		/// Routes the value by focused grid column. Table cell values are ITableSourceInfo objects;
		/// the ALL entry passes an empty identifier.
		/// </summary>
		protected override void OnEditorValidating(DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e) {
			if (this.dataGridView.FocusedColumn == (DevExpress.XtraGrid.Columns.GridColumn)this.gcColumn) {
				this.ChangeColumnIdentifier(GetString(e.Value));
			} else {
				if (this.dataGridView.FocusedColumn == (DevExpress.XtraGrid.Columns.GridColumn)this.gcSort) {
					this.ChangeSortOrder(GetString(e.Value));
				} else {
					if (this.dataGridView.FocusedColumn == (DevExpress.XtraGrid.Columns.GridColumn)this.gcFunction) {
						this.ChangeFunction(GetString(e.Value));
					} else {
						if (this.dataGridView.FocusedColumn == (DevExpress.XtraGrid.Columns.GridColumn)this.gcTable) {//change table
							var info = e.Value as ITableSourceInfo;
							this.ChangeTable(info.Identifier);
						} else {
							if (this.dataGridView.FocusedColumn == (DevExpress.XtraGrid.Columns.GridColumn)this.gcAlias) {
								this.ChangeAlias(GetString(e.Value));
							} else {
								if (this.dataGridView.FocusedColumn == (DevExpress.XtraGrid.Columns.GridColumn)this.gcFilter) {
									this.ChangeFilter(GetString(e.Value));
								}
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// A non-data row is editable only when it is the invalid-handle row and the grid holds at
		/// most one row more than the select list.
		/// </summary>
		protected override void OnEditorShowing(System.ComponentModel.CancelEventArgs e) {
			if (!IsRowValid(this.dataGridView.FocusedRowHandle)) {
				if (this.dataGridView.FocusedRowHandle != GridControl.InvalidRowHandle) {
					e.Cancel = true;
					return;
				}
				if (this.dataGridView.RowCount > this.SelectStatement.SelectList.Count + 1) {
					e.Cancel = true;
					return;
				}
			}
			// AbsoluteIndex follows the order of the Columns.AddRange call in InitializeComponent,
			// so changing that order shifts these cases.
			switch (this.dataGridView.FocusedColumn.AbsoluteIndex) {
				case 0://column
					LoadColumns();
					break;
				case 1://alias
					e.Cancel = !CanAliasColumn();
					break;
				case 2://table
					LoadTables();
					break;
				case 3://function
					e.Cancel = !LoadFunctions();
					break;
				case 4://order
					e.Cancel = !IsSortRequired(GetCurrentSelectListItem(), false);
					break;
				case 5://Filter
					e.Cancel = !IsFilterRequired(GetCurrentSelectListItem());
					break;
			}
		}

		/// <summary>
		/// The alias is trimmed; an empty alias is still passed on.
		/// </summary>
		private void ChangeAlias(string value) {
			SelectListItem item = GetCurrentSelectListItem();
			if (item != null) {
				Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeAlias, item, value.Trim(), this.queryBuilder);
				this.DoAction(action);
			}
		}

		/// <summary>
		/// Compares against the localized strings that the constructor put in riSort.
		/// </summary>
		private void ChangeSortOrder(string value) {
			SelectListItem item = GetCurrentSelectListItem();
			if (item != null) {
				OrderType order = OrderType.None;
				if (value == GlossaryRes.Ascending) {
					order = OrderType.Ascending;
				} else if (value == GlossaryRes.Descending) {
					order = OrderType.Descending;
				}
				Devart.SytaTor.QueryBuilder.Action<OrderType> action = new Devart.SytaTor.QueryBuilder.Action<OrderType>(ActionType.ChangeOrder, item, order, this.queryBuilder);
				this.DoAction(action);
			}
		}
		/// <summary>
		/// Strips a trailing "()", so "Sum ()" becomes "Sum". An aggregated item gets its argument
		/// rewrapped: "Max" with argument text "t.a" gives "Max(t.a)", and an empty value leaves
		/// only "t.a". A plain item with an empty value is left unchanged; otherwise the whole item
		/// is wrapped.
		/// </summary>
		private void ChangeFunction(string value) {
			// Remove ()
			value = value.Trim();
			if (value.EndsWith("()", StringComparison.OrdinalIgnoreCase)) {
				value = value.Substring(0, value.Length - 2);
				value = value.Trim();
			}

			SelectListItem item = GetCurrentSelectListItem();
			if (item != null) {
				string text = null;
				var expr = StatementManipulations.ExtractExpression(item, true, false);
				if (expr != null) {
					if (!string.IsNullOrEmpty(value)) {
						text = string.Format(CultureInfo.InvariantCulture, "{0}({1})", value, Generate(expr));
					} else {
						text = Generate(expr);
					}
				} else {
					if (string.IsNullOrEmpty(value)) {
						return;
					}
					text = string.Format(CultureInfo.InvariantCulture, "{0}({1})", value, Generate(item));
				}
				Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeFunction, item, text, this.queryBuilder);
				this.DoAction(action);
			}
		}

		/// <summary>
		/// The identifier comes from the chosen table entry and is empty for the ALL entry.
		/// </summary>
		private void ChangeTable(string value) {
			SelectListItem item = GetCurrentSelectListItem();
			if (item != null) {
				this.DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeTable, item, value, this.queryBuilder));
			}
		}

		private SelectListItem GetCurrentSelectListItem() {
			return base.GetCurrentValueItem<SelectListItem>();
		}

		/// <summary>
		/// Multi-identifier items, and the new-item row, cannot take an alias.
		/// </summary>
		private bool CanAliasColumn() {
			var item = this.GetCurrentSelectListItem();
			return ((item != null) && (item.ExpressionType != ExpressionType.MultiIdentifier));
		}

		/// <summary>
		/// Null gives false. When the reload passes true and the item has an alias, it is always
		/// sortable. Otherwise multi-identifier and subquery items are sortable only when
		/// ExtractExpression finds a wrapped expression, and every other type is sortable.
		/// </summary>
		private static bool IsSortRequired(SelectListItem selectListItem, bool useOriginalSelectItem) {
			if (selectListItem == null) {
				return false;
			}
			if (!useOriginalSelectItem || string.IsNullOrEmpty(selectListItem.Alias)) {
				if (selectListItem.ExpressionType == ExpressionType.MultiIdentifier || selectListItem.ExpressionType == ExpressionType.SubQuery) {
					return (StatementManipulations.ExtractExpression(selectListItem, true, false) != null);
				}
			}
			return true;
		}

		/// <summary>
		/// Only plain identifiers, or items whose extracted expression is an identifier, can be
		/// filtered.
		/// </summary>
		private static bool IsFilterRequired(SelectListItem selectListItem) {
			if (selectListItem == null) {
				return false;
			}
			if (selectListItem.ExpressionType == ExpressionType.Identifier) {
				return true;
			}
			Expression expression = StatementManipulations.ExtractExpression(selectListItem, false, true);
			return expression != null && expression.ExpressionType == ExpressionType.Identifier;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.column = new System.Data.DataColumn();
			this.aliases = new System.Data.DataColumn();
			this.tables = new System.Data.DataColumn();
			this.funciton = new System.Data.DataColumn();
			this.sorts = new System.Data.DataColumn();
			this.select_SelectList = new System.Data.DataColumn();
			this.fromList = new System.Data.DataColumn();
			this.filterText = new System.Data.DataColumn();
			this.filter = new System.Data.DataColumn();
			this.chkDistinct = new DevExpress.XtraEditors.CheckEdit();
			this.btMoveUp = new Devart.Shell.Controls.TransparentButton();
			this.btMoveDown = new Devart.Shell.Controls.TransparentButton();
			this.btRemove = new Devart.Shell.Controls.TransparentButton();
			this.gcColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcAlias = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcTable = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcFunction = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcSort = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcFilter = new DevExpress.XtraGrid.Columns.GridColumn();
			this.riTable = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.riFunction = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.riSort = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			((System.ComponentModel.ISupportInitialize)(this.riTable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.riFunction)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.riSort)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid
			// 
			this.dataGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riTable,
            this.riFunction,
            this.riSort});
			this.dataGrid.Location = new System.Drawing.Point(24, 32);
			this.dataGrid.Size = new System.Drawing.Size(439, 239);
			// 
			// tables
			// 
			this.tables.DataType = typeof(ITableSourceInfo);
			// 
			// dataGridView
			// 
			this.dataGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcColumn,
            this.gcAlias,
            this.gcTable,
            this.gcFunction,
            this.gcSort,
            this.gcFilter});
			this.dataGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView_FocusedRowChanged);
			this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataGridView_KeyDown);
			// 
			// dataTable
			// 
			this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.column,
            this.aliases,
            this.tables,
            this.funciton,
            this.sorts,
            this.select_SelectList,
            this.fromList,
            this.filterText,
            this.filter});
			// 
			// sorts
			// 
			this.sorts.DataType = typeof(string);
			// 
			// select_SelectList
			// 
			this.select_SelectList.DataType = typeof(object);
			// 
			// fromList
			// 
			this.fromList.DataType = typeof(object);
			// 
			// filterText
			// 
			this.filterText.DataType = typeof(string);
			// 
			// filter
			// 
			this.filter.DataType = typeof(object);
			// 
			// gcColumn
			// 
			this.gcColumn.Name = "gcColumn";
			this.gcColumn.Visible = true;
			this.gcColumn.VisibleIndex = 0;
			this.gcColumn.Width = 250;
			this.gcColumn.OptionsColumn.AllowMove = false;
			// 
			// gcAlias
			// 
			this.gcAlias.Name = "gcAlias";
			this.gcAlias.Visible = true;
			this.gcAlias.VisibleIndex = 1;
			this.gcAlias.Width = 75;
			this.gcAlias.OptionsColumn.AllowMove = false;
			// 
			// gcTable
			// 
			this.gcTable.ColumnEdit = this.riTable;
			this.gcTable.Name = "gcTable";
			this.gcTable.Visible = true;
			this.gcTable.VisibleIndex = 2;
			this.gcTable.Width = 120;
			this.gcTable.OptionsColumn.AllowMove = false;
			// 
			// gcFunction
			// 
			this.gcFunction.ColumnEdit = this.riFunction;
			this.gcFunction.Name = "gcFunction";
			this.gcFunction.Visible = true;
			this.gcFunction.VisibleIndex = 3;
			this.gcFunction.Width = 75;
			this.gcFunction.OptionsColumn.AllowMove = false;
			// 
			// gcSort
			// 
			this.gcSort.ColumnEdit = this.riSort;
			this.gcSort.Name = "gcSort";
			this.gcSort.Visible = true;
			this.gcSort.VisibleIndex = 4;
			this.gcSort.Width = 75;
			this.gcSort.OptionsColumn.AllowMove = false;
			// 
			// gcFilter
			// 
			this.gcFilter.Name = "gcFilter";
			this.gcFilter.Visible = true;
			this.gcFilter.VisibleIndex = 5;
			this.gcFilter.Width = 120;
			this.gcFilter.OptionsColumn.AllowMove = false;
			// 
			// riTable
			// 
			this.riTable.Name = "riTable";
			this.riTable.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.SingleClick;
			this.riTable.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.riTable.CycleOnDblClick = false;
			this.riTable.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.riTable.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.repositoryItemComboBox_Closed);
			this.riTable.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataGridView_KeyDown);
			// 
			// riFunction
			// 
			this.riFunction.Name = "riFunction";
			this.riFunction.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.SingleClick;
			this.riFunction.CycleOnDblClick = false;
			this.riFunction.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.riFunction.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.riFunction.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.repositoryItemComboBox_Closed);
			// 
			// riSort
			// 
			this.riSort.Name = "riSort";
			this.riSort.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.SingleClick;
			this.riSort.CycleOnDblClick = false;
			this.riSort.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.riSort.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.riSort.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.repositoryItemComboBox_Closed);
			// 
			// chkDistinct
			// 
			this.chkDistinct.Location = new System.Drawing.Point(24, 8);
			this.chkDistinct.Name = "chkDistinct";
			this.chkDistinct.Size = new System.Drawing.Size(150, 16);
			this.chkDistinct.TabIndex = 1;
			this.chkDistinct.CheckedChanged += new System.EventHandler(this.chkUnique_CheckedChanged);
			// 
			// btMoveUp
			// 
			this.btMoveUp.Enabled = false;
			this.btMoveUp.Location = new System.Drawing.Point(0, 32);
			this.btMoveUp.Name = "btMoveUp";
			this.btMoveUp.Size = new System.Drawing.Size(24, 24);
			this.btMoveUp.TabIndex = 3;
			this.btMoveUp.ToolTip = "Move Up";
			this.btMoveUp.TabStop = false;
			this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
			// 
			// btMoveDown
			// 
			this.btMoveDown.Enabled = false;
			this.btMoveDown.Location = new System.Drawing.Point(0, 56);
			this.btMoveDown.Name = "btMoveDown";
			this.btMoveDown.Size = new System.Drawing.Size(24, 24);
			this.btMoveDown.TabIndex = 4;
			this.btMoveDown.TabStop = false;
			this.btMoveDown.ToolTip = "Move Down";
			this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
			// 
			// btRemove
			// 
			this.btRemove.Enabled = false;
			this.btRemove.Location = new System.Drawing.Point(0, 80);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new System.Drawing.Size(24, 24);
			this.btRemove.TabIndex = 6;
			this.btRemove.TabStop = false;
			this.btRemove.ToolTip = "Remove from output";
			this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
			// 
			// filterText
			// 
			this.filterText.ColumnName = "Where";
			// 
			// column
			// 
			this.column.ColumnName = "Column";
			// 
			// aliases
			// 
			this.aliases.ColumnName = "Alias";
			// 
			// tables
			// 
			this.tables.ColumnName = "Table";
			// 
			// funciton
			// 
			this.funciton.ColumnName = "Aggregate";
			// 
			// sorts
			// 
			this.sorts.ColumnName = "Order By";
			// 
			// chkDistinct
			// 
			this.chkDistinct.Text = "&Unique records";
			this.chkDistinct.ToolTip = "Include Unique Records Only";
			// 
			// SelectionEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btMoveDown);
			this.Controls.Add(this.btMoveUp);
			this.Controls.Add(this.btRemove);
			this.Controls.Add(this.chkDistinct);
			this.Name = "SelectionEditor";
			this.Size = new System.Drawing.Size(464, 272);
			((System.ComponentModel.ISupportInitialize)(this.riTable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.riFunction)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.riSort)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Replaces the designer column names with localized ones. It must run before the
		/// constructor copies names into grid FieldNames; the filter column is renamed separately
		/// there.
		/// </summary>
		private void UpdateLanguage() {
			this.filterText.ColumnName = QueryBuilderRes.SelectionEditor_colFilterText_ColumnName;
			this.column.ColumnName = QueryBuilderRes.SelectionEditor_colColumn_ColumnName;
			this.aliases.ColumnName = QueryBuilderRes.SelectionEditor_colAlias_ColumnName;
			this.tables.ColumnName = QueryBuilderRes.SelectionEditor_colTable_ColumnName;
			this.funciton.ColumnName = QueryBuilderRes.SelectionEditor_colFunction_ColumnName;
			this.sorts.ColumnName = QueryBuilderRes.SelectionEditor_colSort_ColumnName;
			this.chkDistinct.Text = QueryBuilderRes.SelectionEditor_chkDistinct_Text;
			this.btMoveDown.ToolTip = QueryBuilderRes.SelectionEditor_btMoveDown_ToolTip;
			this.btRemove.ToolTip = QueryBuilderRes.SelectionEditor_btRemove_ToolTip;
			this.chkDistinct.ToolTip = QueryBuilderRes.SelectionEditor_chkDistinct_ToolTip;
			this.btMoveUp.ToolTip = QueryBuilderRes.SelectionEditor_btMoveUp_ToolTip;
		}
		/// <summary>
		/// Accepting a popup choice closes the editor at once, so the value is committed without
		/// the user leaving the cell; a cancelled popup keeps the editor open.
		/// </summary>
		protected void repositoryItemComboBox_Closed(object sender, ClosedEventArgs e) {
			if (e.CloseMode != PopupCloseMode.Cancel) {
				this.dataGridView.CloseEditor();
			}
		}
		#region Event Handlers
		/// <summary>
		/// Moves the focused item up and moves focus with it.
		/// </summary>
		private void btMoveUp_Click(object sender, System.EventArgs e) {
			this.MoveColumn(false, true);
		}

		private void btMoveDown_Click(object sender, System.EventArgs e) {
			this.MoveColumn(true, true);
		}

		private void btRemove_Click(object sender, System.EventArgs e) {
			this.Delete();
		}

		/// <summary>
		/// Button states are recomputed only while a Select or With statement is being designed.
		/// </summary>
		private void gridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e) {
			if (queryBuilder.CurrentStatementType == DesignStatementType.Select || queryBuilder.CurrentStatementType == DesignStatementType.With) {
				this.AdjustButtonsEnabled();
			}
		}

		/// <summary>
		/// Also wired to the table combo, so Delete there removes the focused item too.
		/// Ctrl+Up/Down work only from the grid view and check the button states, so they keep the
		/// same bounds but leave focus where it is.
		/// </summary>
		protected void DataGridView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode == Keys.Delete) {
				e.Handled = true;
				this.Delete();
			} else {
				if (sender == this.dataGridView && e.Control) {
					if (e.KeyCode == System.Windows.Forms.Keys.Up) {
						if (this.btMoveUp.Enabled) {
							this.MoveColumn(false, false);
						}
					} else if (e.KeyCode == System.Windows.Forms.Keys.Down) {
						if (this.btMoveDown.Enabled) {
							this.MoveColumn(true, false);
						}
					}
				}
			}
		}
		/// <summary>
		/// Skipped during reload, because ReloadInternal sets Checked from the statement and that
		/// change would otherwise issue an action.
		/// </summary>
		private void chkUnique_CheckedChanged(object sender, System.EventArgs e) {
			if (!this.IsReloading) {
				Devart.SytaTor.QueryBuilder.Action<bool> action = new Devart.SytaTor.QueryBuilder.Action<bool>(ActionType.ModifyProperty, null, this.chkDistinct.Checked, this.queryBuilder);
				this.DoAction(action);
			}
		}
		#endregion

		#region class AllTableSourceInfo
		/// <summary>
		/// Pseudo table source of type AllSelection used as the first table choice. Every text
		/// member, including Identifier and DisplayText, returns empty, so ToString shows an empty
		/// entry and ChangeTable receives an empty identifier.
		/// </summary>
		private class AllTableSourceInfo : ITableSourceInfo {

			#region SytaTor.LanguageService.StatementExpressions.ITableSourceInfo Members

			public string Hint {
				get { return string.Empty; }
			}

			public TableSourceType Type {
				get { return TableSourceType.AllSelection; }
			}

			public bool IsSynonym {
				get { return false; }
			}

			public string ObjectName {
				get { return string.Empty; }
			}

			public string ServerName {
				get { return string.Empty; }
			}

			public string Identifier {
				get { return string.Empty; }
			}

			public string GetSourceText(SqlGenerator generator) {
				return string.Empty;
			}

			public string DisplayText {
				get { return string.Empty; }
			}

			public ICollection Columns {
				get { return null; }
			}

			public IDbObjectCollection Constraints {
				get { return null; }
			}

			public object Source {
				get { return null; }
			}

			#endregion
			public override string ToString() {
				return this.DisplayText;
			}
		}
		#endregion
	}
}
