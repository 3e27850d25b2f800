using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.Repository.Obsolete;
using Devart.Shell;
using Devart.Shell.UI.XtraBars;
using Devart.Windows.Forms.XtraBars;
using static Devart.SytaTor.QueryBuilderRes;

namespace QueryBuilderSupport
{
    internal class SelectionEditor : GridEditor
    {
        #region Variables

        private readonly DataColumn colColumn;
        private readonly DataColumn colAlias;
        private readonly DataColumn colTable;

        private readonly DataColumn colFilterOperand;
        private readonly DataColumn colFilterText;
        private readonly DataColumn colFunction;
        private readonly DataColumn colSort;
        private readonly DataColumn colExpression;
        private readonly DataColumn colTableObject;

        private pAp riColumn;
        readonly RepositoryItemComboBox riTable = new RepositoryItemComboBox() { Name = "riTable", ShowDropDown = ShowDropDown.Never, TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor, CycleOnDblClick = false };
        readonly RepositoryItemComboBox riFunction = new RepositoryItemComboBox() { Name = "riFunction", ShowDropDown = ShowDropDown.Never, CycleOnDblClick = false, TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor};

        readonly DBarButtonItem biDistinct;
        readonly DBarButtonItem biMoveUp;
        readonly DBarButtonItem biMoveDown;
        readonly DBarButtonItem biRemove;

        #endregion Variables

        #region Ctor

        public SelectionEditor(QueryBuilderControl c)
            : this(c, EditorType.Selection)
        {
        }

        public SelectionEditor(QueryBuilderControl c, EditorType e)
            : base(c, e)
        {
            Name = nameof(SelectionEditor);

            colColumn = new DataColumn { ColumnName = SelectionEditor_colColumn_ColumnName };
            // The base class finds the operand and expression columns by these names, so they must
            // be set after the columns are created.
            operandEditColumnName = colColumn.ColumnName;

            colAlias = new DataColumn { ColumnName = SelectionEditor_colAlias_ColumnName };

            colTable = new DataColumn { ColumnName = SelectionEditor_colTable_ColumnName, DataType = typeof(ITableSourceInfo) };

            colFunction = new DataColumn { ColumnName = SelectionEditor_colFunction_ColumnName };
            colSort = new DataColumn { ColumnName = SelectionEditor_colSort_ColumnName, DataType = typeof(string) };
            colExpression = new DataColumn { DataType = typeof(object) };
            colTableObject = new DataColumn { DataType = typeof(object) };
            colFilterText = new DataColumn { ColumnName = SelectionEditor_colFilterText_ColumnName, DataType = typeof(string) };
            colFilterOperand = new DataColumn { ColumnName = FilterMultiOperationColumnName, DataType = typeof(object) };

            dataTable.Columns.AddRange(new[] {
                colColumn,
                colAlias,
                colTable,
                colFunction,
                colSort,
                colExpression,
                colTableObject,
                colFilterText,
                colFilterOperand
            });
            expressionColumnName = colExpression.ColumnName;

            RepositoryItemComboBox riSort = new RepositoryItemComboBox() { Name = "riSort", ShowDropDown = ShowDropDown.Never, CycleOnDblClick = false, TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor, Items = { "", GlossaryRes.Ascending, GlossaryRes.Descending } };

            riTable.Closed += RepositoryItemPopupClose;

            riFunction.Closed += RepositoryItemPopupClose;

            riSort.Closed += RepositoryItemPopupClose;

            dataGrid.RepositoryItems.AddRange(new RepositoryItem[] {
                riTable,
                riFunction,
                riSort
            });

            // The grid gets its own BindingContext so its binding does not depend on the form's.
            dataGrid.BindingContext = new BindingContext();

            dataGridView.Columns.AddVisible(colColumn.ColumnName).Width = 250;
            dataGridView.Columns.AddVisible(colAlias.ColumnName).Width = 75;
            dataGridView.Columns.AddVisible(colTable.ColumnName).Width = 120;
            dataGridView.Columns[colTable.ColumnName].ColumnEdit = riTable;
            dataGridView.Columns.AddVisible(colFunction.ColumnName).Width = 75;
            dataGridView.Columns[colFunction.ColumnName].ColumnEdit = riFunction;
            dataGridView.Columns.AddVisible(colSort.ColumnName).Width = 75;
            dataGridView.Columns[colSort.ColumnName].ColumnEdit = riSort;
            dataGridView.Columns.AddVisible(colFilterText.ColumnName).Width = 120;
            // Column moving is disabled because OnEditorShowing picks each cell's editor by
            // AbsoluteIndex; a reordered header would open the wrong editor.
            dataGridView.OptionsCustomization.AllowColumnMoving = false;

            dataGridView.FocusedRowChanged += OnDataGridViewFocusedRowChanged;

            BitmapBarManager bm = new BitmapBarManager { Form = this };
            bm.ShortcutItemClick += bm_ShortcutItemClick;
            DBar bar = new DBar(bm) { AccessibleName = "bar", DockCol = 0, DockRow = 0, DockStyle = BarDockStyle.Top, OptionsBar = { AllowQuickCustomization = false, DrawBorder = false, DrawDragBorder = false, UseWholeRow = true } };

            biDistinct = new DBarButtonItem(bm, SelectionEditor_biDistinct_Caption) { Name = "biDistinct", ButtonStyle = BarButtonStyle.Check, Hint = SelectionEditor_biDistinct_Hint };
            biMoveUp = new DBarButtonItem(bm, SelectionEditor_biMoveUp_Caption, ServiceManager.Images.GetImageIndex(55), new BarShortcut(Keys.Control | Keys.Up)) { Name = "biMoveUp", PaintStyle = BarItemPaintStyle.CaptionGlyph, Hint = SelectionEditor_biMoveUp_Hint };
            biMoveDown = new DBarButtonItem(bm, SelectionEditor_biMoveDown_Caption, ServiceManager.Images.GetImageIndex(54), new BarShortcut(Keys.Control | Keys.Down)) { Name = "biMoveDown", PaintStyle = BarItemPaintStyle.CaptionGlyph, Hint = SelectionEditor_biMoveDown_Hint };
            biRemove = new DBarButtonItem(bm, SelectionEditor_biRemove_Caption, ServiceManager.Images.GetImageIndex(8), new BarShortcut(Keys.Delete)) { Name = "biRemove", Hint = SelectionEditor_biRemove_Hint };

            biDistinct.DownChanged += biDistinct_DownChanged;
            biMoveUp.ItemClick += MoveUpItemClick;
            biMoveDown.ItemClick += MoveDownItemClick;
            bar.AddItem(biDistinct);
            bar.AddItem(biMoveUp).BeginGroup = true;
            bar.AddItem(biMoveDown);
            biRemove.ItemClick += RemoveItemClick;
            bar.AddItem(biRemove).BeginGroup = true;
        }
        #endregion Ctor

        /// <summary>
        /// Writes a value into an extra column. When needCorrect is set, the text is first run
        /// through the provider's code formatter, parsed as a select item.
        /// </summary>
        private void UpdateExtraColumnValue(DataRow currentRow, DataColumn col, string value, bool needCorrect)
        {
            if (needCorrect)
            {
                LanguageServiceBase languageService = (LanguageServiceBase)queryBuilder.GetLanguageService();
                ICodeFormatter codeFormatter = ServiceManager.GetContainer(languageService.ProviderId).Resolve<ICodeFormatter>();
                CodeFormatterSettings settings = new CodeFormatterSettings(languageService.CreateScriptState(), StartParseRule.FromSelectItem, true)
                {
                    ServerInformation = queryBuilder.ConnectionSupport?.ServerInformation
                };

                // The formatter gets the server information when a connection exists, so output
                // can follow the server.
                currentRow[col] = codeFormatter.FormatText(value, null, settings);
            }
            else
            {
                currentRow[col] = value;
            }
        }

        private Expression UpdateExpressionColumns(SelectListItem selectListItem, DataRow currentRow)
        {
            // A non-null result means the item is wrapped in an aggregate call. The function name
            // is taken from that wrapper, so the cast assumes the item is a compound expression
            // around a FunctionOperation.
            Expression expression = StatementManipulations.ExtractExpression(selectListItem, true, false);
            if (expression != null)
            {
                currentRow[colFunction] = ((FunctionOperation)((CompoundExpression)selectListItem).Expression).Function;
            }
            else
            {
                // Without an aggregate, a member-function qualifier is matched to a FROM alias to
                // fill the table cell. GetByAlias is expected to find that alias.
                ObjectNameInfo tableInfo = selectListItem.GetMemberFunctionNameInfo();
                if (tableInfo != null)
                {
                    currentRow[colTable] = SelectStatement.FromList.GetByAlias(tableInfo.ObjectName).TableInfo;
                }
            }
            return expression;

        }

        private Expression AddColumnTableAndFunction(SelectListItem selectListItem, DataRow currentRow)
        {
            Expression expression = UpdateExpressionColumns(selectListItem, currentRow);
            bool found = false;
            if (expression != null)
            {
                // For a wrapped argument that is itself an expression or subselect, the Column
                // cell shows generated text, formatted when needed. Simpler arguments fall through
                // to the identifier below.
                if (expression.ExpressionType == ExpressionType.Expression || expression.ExpressionType == ExpressionType.Subselect)
                {
                    UpdateExtraColumnValue(currentRow, colColumn, Generate(expression), QueryBuilderUtils.CheckNeedCorrection(expression));
                    found = true;
                }
            }
            else
            {
                if (selectListItem.ExpressionType == ExpressionType.Expression)
                {
                    UpdateExtraColumnValue(currentRow, colColumn, Generate(((CompoundExpression)selectListItem).Expression),
                                          UpdateColumnExpressionForUpdate(selectListItem));
                    found = true;
                }
                // Without a wrapper the item itself becomes the expression used for table and sort
                // lookup.
                expression = selectListItem;
            }
            if (!found)
            {
                currentRow[colColumn] = expression.GetIdentifier(IdentifierOptions.IncludeSchemaName);
            }
            return expression;
        }

        private static bool UpdateColumnExpressionForUpdate(SelectListItem selectListItem)
        {
            // Subselects are never reformatted. Other expressions are reformatted only when
            // CheckNeedCorrection asks for it.
            return selectListItem.ExpressionType != ExpressionType.Subselect && QueryBuilderUtils.CheckNeedCorrection(((CompoundExpression)selectListItem).Expression);
        }

        protected override void ReloadInternal()
        {
            biDistinct.Down = SelectStatement.UniqueOption;
            foreach(SelectListItem selectListItem in SelectStatement.SelectList)
            {
                Expression expression = null;
                DataRow currentRow = dataTable.NewRow();
                FromListItem fromListItem = null;

                currentRow[colExpression] = selectListItem;
                currentRow[colAlias] = selectListItem.Alias;
                // Expression items get their Column text from AddColumnTableAndFunction below; all
                // other kinds take it from the identifier here. Subselect text is stored as is,
                // and other identifiers go through the formatter.
                if (selectListItem.ExpressionType != ExpressionType.Expression)
                {
                    UpdateExtraColumnValue(currentRow, colColumn, selectListItem.GetIdentifier(IdentifierOptions.IncludeSchemaName),
                                          selectListItem.ExpressionType != ExpressionType.Subselect);
                }
                if (selectListItem.ExpressionType == ExpressionType.ColumnReference || selectListItem.ExpressionType == ExpressionType.Function)
                {
                    expression = selectListItem;
                }
                else if (selectListItem.ExpressionType == ExpressionType.MultiIdentifier)
                {
                    // A multi-identifier counts as linked only when it resolves to a FROM item;
                    // when it does not, expression stays null and the table and sort cells stay
                    // empty.
                    fromListItem = SelectStatement.FindFromListItem(selectListItem);
                    if (fromListItem != null)
                    {
                        expression = selectListItem;
                    }
                }
                else if (selectListItem.ExpressionType == ExpressionType.Expression)
                {
                    expression = AddColumnTableAndFunction(selectListItem, currentRow);
                }
                else
                {
                    // Only column references, functions, multi-identifiers and expressions are
                    // expected in the select list; any other kind stops the reload.
                    throw new NotImplementedException();
                }

                if (expression != null)
                {
                    // The FROM item found for a multi-identifier is reused; otherwise it is looked
                    // up from the resolved expression.
                    if (fromListItem == null)
                    {
                        fromListItem = SelectStatement.FindFromListItem(expression);
                    }

                    if (fromListItem != null)
                    {
                        currentRow[colTable] = fromListItem.TableInfo;
                        currentRow[colTableObject] = fromListItem;
                    }

                    // The sort cell is filled only when sorting is allowed for this item. An alias
                    // alone is enough here; the editor path passes false and skips that shortcut.
                    if (GetValueControl(selectListItem, true))
                    {
                        GroupListItem groupByListItem = SelectStatement.FindGroupListItem(selectListItem, SelectClauseType.Order, false);
                        if (groupByListItem != null)
                        {
                            currentRow[colSort] = groupByListItem.Order == OrderType.Desc ? GlossaryRes.Descending : GlossaryRes.Ascending;
                        }
                    }
                }

                FilterInfo filterInfo = SelectStatement.ExtractFilter(selectListItem);
                if (filterInfo != null)
                {
                    currentRow[colFilterOperand] = filterInfo.Operation;
                    // Filter text is "operator constant", for example "= 5". With no constant it
                    // becomes the operator followed by a trailing space.
                    currentRow[colFilterText] = string.Format(CultureInfo.InvariantCulture, "{0} {1}", filterInfo.OperatorText, filterInfo.Constant != null ? Generate(filterInfo.Constant) : "");
                }
                else
                {
                    // Rows without a filter get empty values so that no cell is left DBNull.
                    currentRow[colFilterOperand] = null;
                    currentRow[colFilterText] = string.Empty;
                }
                // Derived editors can fill their own columns before the row is added.
                SetExtraColumns(selectListItem, currentRow);
                dataTable.Rows.Add(currentRow);
            }

            UpdateView();
        }

        protected virtual void SetExtraColumns(SelectListItem selectListItem, DataRow currentRow)
        {
        }


        private void UpdateView()
        {
            int focusedRowHandle = dataGridView.FocusedRowHandle;
            // Row handles match select-list positions here. With 3 items, up is enabled for
            // handles 1 and 2 and down for handles 0 and 1; the new-item row, whose handle is
            // negative, enables neither.
            biMoveUp.Enabled = focusedRowHandle > 0 && focusedRowHandle < SelectStatement.SelectList.Count;
            biMoveDown.Enabled = focusedRowHandle >= 0 && focusedRowHandle < SelectStatement.SelectList.Count - 1;

            if (IsRowValid(focusedRowHandle))
            {
                object identifierInfo = GetCurrentDataRow()[colExpression];
                // The last remaining item cannot be removed when it is a global multi-identifier;
                // CanDelete applies the same rule so the toolbar and the delete action agree.
                if (identifierInfo is SelectListItem expression && SelectStatement.SelectList.Count == 1 && StatementManipulations.IsGlobalMultiIdentifier(expression))
                {
                    biRemove.Enabled = false;
                }
                else
                {
                    biRemove.Enabled = true;
                }
            }
            else
            {
                // With no valid data row focused, Remove is offered only on the new-item row,
                // where it discards the row being typed.
                biRemove.Enabled = focusedRowHandle == GridControl.NewItemRowHandle;
            }
        }

        private static string GetString(DataRow dataRow, DataColumn column)
        {
            return GetString(dataRow[column]);
        }

        private void GetRiColumn()
        {
            DataRow currentClauseRow = dataGridView.GetFocusedDataRow();
            dataGrid.BeginUpdate();
            try
            {
                string oldText = null;
                if (currentClauseRow != null)
                {
                    if (currentClauseRow[colTable] is ITableSourceInfo tableInfo)
                    {
                        oldText = tableInfo.Identifier;
                    }
                }
                RefreshRIColumn(oldText);
            }
            finally
            {
                dataGrid.EndUpdate();
            }
        }

        private void RefreshRIColumn(string leftObjectName)
        {
            // The column editor needs the statement, so it is created on first use, not in the
            // constructor, and then refilled each time it opens.
            if (riColumn == null)
            {
                riColumn = new pAp(SelectStatement, true, true);
                riColumn.ButtonClick += riColumn_ButtonClick;
                dataGridView.Columns[colColumn.ColumnName].ColumnEdit = riColumn;
            }
            riColumn.FillCells(SelectStatement.GetAvailableColumnsByTables(true), leftObjectName);
            riColumn.SetClauseType(SelectClauseType.SelectList);
        }

        private void GetRiTable()
        {
            riTable.Items.Clear();
            List<ITableSourceInfo> result = new List<ITableSourceInfo>();

            // Linked column selected(null if multi-identifier selected)
            string columnName = string.Empty;
            DataRow row = GetDataRow(dataGridView.FocusedRowHandle);
            if (row != null)
            {
                SelectListItem selectListItem = row[colExpression] as SelectListItem;
                // Multi-identifier rows leave columnName empty, so every FROM item that has
                // columns is listed.
                if (!(selectListItem?.ExpressionType == ExpressionType.MultiIdentifier))
                {
                    columnName = GetString(row, colColumn);
                }
            }

            // Filtering tables list if linked column selected(null if multi-identifier selected)
            foreach (FromListItem item in SelectStatement.FromList)
            {
                foreach (object column in item.Columns)
                {
                    // Case-insensitive match of the column name. When no name is given, a table is
                    // added on its first column; a table with no columns is never listed.
                    if (string.IsNullOrEmpty(columnName) || string.Compare(SelectStatement.GetName(column, false), columnName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        result.Add(item.TableInfo);
                        break;
                    }
                }
            }
            // Sorting by display text uses culture-sensitive comparison.
            result.Sort((info1, info2) => string.Compare(info1.DisplayText, info2.DisplayText));

            // The empty TableDummy entry at the top lets the user clear the table. It is offered
            // only for a top-level statement, not a nested one.
            if (SelectStatement.ParentExpression == null)
            {
                result.Insert(0, new TableDummy());
            }
            riTable.Items.AddRange(result);
        }


        private bool GetRiFunction()
        {
            riFunction.Items.Clear();
            riFunction.Items.Add(string.Empty);
            SelectListItem selectListItem = GetCurrentSelectListItem();
            if (selectListItem == null)
            {
                return false;
            }
            // Functions are offered for the argument inside any existing aggregate, not for the
            // wrapper itself.
            Expression expression = StatementManipulations.ExtractExpression(selectListItem, false, true);
            if (expression.ExpressionType == ExpressionType.MultiIdentifier)
            {
                // A bare multi-identifier (empty text, such as a star) can only take Count; a
                // qualified one gets no function editor.
                if (string.IsNullOrEmpty(expression.Text))
                {
                    riFunction.Items.Add("Count");
                    return true;
                }
                return false;
            }
            riFunction.Items.BeginUpdate();
            foreach (FunctionDeclaration item in queryBuilder.CurrentSelectStatement.Functions.GetFunctions("Aggregate"))
            {
                // Complex aggregates and duplicate names are left out.
                if (!riFunction.Items.Contains(item.FullName) && !item.Complex)
                {
                    riFunction.Items.Add(item.FullName);
                }
            }
            riFunction.Items.EndUpdate();

            return true;

        }

        private DataRow GetDataRow(int rowHandle)
        {
            if (!IsRowValid(rowHandle))
            {
                return null;
            }
            return dataGridView.GetDataRow(rowHandle);
        }

        private void DoDirectionMove(bool down, bool focusNext)
        {
            try
            {
                BeginEdit();

                // The focus follows the moved row only when a swap actually happened, so pressing
                // the button on the first or last row leaves the focus where it is.
                if (CheckSwapSelectListItems(down, dataGridView.FocusedRowHandle) && focusNext)
                {
                    if (down)
                    {
                        dataGridView.MoveNext();
                    }
                    else
                    {
                        dataGridView.MovePrev();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Reload();
            }
        }

        private bool CheckSwapSelectListItems(bool down, int rowIndex)
        {
            DataRow dataRow = GetDataRow(rowIndex);
            if (dataRow == null)
            {
                return false;
            }
            if (down)
            {
                DataRow nextDataRow = GetDataRow(rowIndex + 1);
                if (nextDataRow == null)
                {
                    return false;
                }
                DoAction(new Devart.SytaTor.QueryBuilder.Action<Devart.SytaTor.LanguageService.StatementExpressions.Expression>(ActionType.Swap, (SelectListItem)dataRow[colExpression], (SelectListItem)nextDataRow[colExpression], queryBuilder));
                return true;
            }
            // Moving up is done as moving the previous row down, so both directions go through one
            // Swap action. For row 3 going up, rows 2 and 3 are swapped; for row 0 the lookup of
            // row -1 fails and nothing happens.
            return CheckSwapSelectListItems(true, rowIndex - 1);
        }

        private void SetColumnValue(string newValue)
        {
            SelectListItem selectListItem = GetCurrentSelectListItem();

            // Text entered on a row with no select item adds a new item; emptying an existing
            // item's text deletes it, and any other text renames it.
            if (selectListItem == null)
            {
                AddValue(newValue);
                return;
            }
            if (string.IsNullOrEmpty(newValue))
            {
                OnDelete();
                return;
            }
            Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.Rename, selectListItem, newValue, queryBuilder);
            DoAction(action);
        }

        protected override void AddValue(string newValue)
        {
            // Empty input on the new row adds nothing.
            if (!string.IsNullOrEmpty(newValue))
            {
                Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.Add, null, newValue, queryBuilder);
                DoAction(action);
            }
        }

        protected override bool CanDelete(Expression expression)
        {
            // Blocks deleting the only select-list item when it is a global multi-identifier; in
            // every other case the base rule decides.
            return SelectStatement.SelectList.Count != 1 || !StatementManipulations.IsGlobalMultiIdentifier(expression) ? base.CanDelete(expression) : false;
        }

        #region Events

        protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
        {
            if (dataGridView.FocusedColumn == dataGridView.Columns[colColumn.ColumnName])
            {
                SetColumnValue(GetString(e.Value));
            }
            else if (dataGridView.FocusedColumn == dataGridView.Columns[colSort.ColumnName])
            {
                SetSortValue(GetString(e.Value));
            }
            else if (dataGridView.FocusedColumn == dataGridView.Columns[colFunction.ColumnName])
            {
                SetFunctionValue(GetString(e.Value));
            }
            else if (dataGridView.FocusedColumn == dataGridView.Columns[colTable.ColumnName])
            {
                // Assumes the table editor always returns an ITableSourceInfo, since the dummy
                // entry counts as one; a null value would fail here.
                ITableSourceInfo info = e.Value as ITableSourceInfo;
                SetTableValue(info.Identifier);
            }
            else if (dataGridView.FocusedColumn == dataGridView.Columns[colAlias.ColumnName])
            {
                SetAliasValue(GetString(e.Value));
            }
            else if (dataGridView.FocusedColumn == dataGridView.Columns[colFilterText.ColumnName])
            {
                ChangeFilter(GetString(e.Value));
            }
        }

        protected override void OnEditorShowing(CancelEventArgs e)
        {
            if (!IsRowValid(dataGridView.FocusedRowHandle))
            {
                // Outside a valid row, the only row that may be edited is the new-item row.
                if (dataGridView.FocusedRowHandle != GridControl.NewItemRowHandle)
                {
                    e.Cancel = true;
                    return;
                }
                // Only one pending new row is allowed. If the grid already has more rows than
                // select items plus one, no editor is opened.
                if (dataGridView.RowCount > SelectStatement.SelectList.Count + 1)
                {
                    e.Cancel = true;
                    return;
                }
            }
            switch (dataGridView.FocusedColumn.AbsoluteIndex)
            {
                // Editor choice goes by absolute column index, so it relies on the order the grid
                // columns were added in the constructor: 0 column, 1 alias, 2 table, 3 function, 4
                // sort, 5 filter text. Adding, removing or moving a visible column shifts these
                // cases, which is why column moving is turned off.
                case 0:
                    GetRiColumn();
                    return;
                case 1:
                    e.Cancel = !GetRiAlias();
                    return;
                case 2:
                    GetRiTable();
                    return;
                case 3:
                    e.Cancel = !GetRiFunction();
                    return;
                case 4:
                    e.Cancel = !GetValueControl(GetCurrentSelectListItem(), false);
                    return;
                case 5:
                    e.Cancel = !GetRiFilter(GetCurrentSelectListItem());
                    return;
            }
        }

        #endregion Events

        private void SetAliasValue(string value)
        {
            SelectListItem selectListItem = GetCurrentSelectListItem();
            if (selectListItem != null)
            {
                // Surrounding whitespace is trimmed from the alias, so a blank alias becomes
                // empty.
                DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SetAlias, selectListItem, value.Trim(), queryBuilder));
            }
        }

        private void SetSortValue(string value)
        {
            SelectListItem selectListItem = GetCurrentSelectListItem();
            if (selectListItem != null)
            {
                // Text that matches neither localized caption, including the empty first item,
                // resets sorting to the default.
                OrderType direction = OrderType.Default;
                if (value == GlossaryRes.Ascending)
                {
                    direction = OrderType.Asc;
                }
                else if (value == GlossaryRes.Descending)
                {
                    direction = OrderType.Desc;
                }
                Devart.SytaTor.QueryBuilder.Action<OrderType> action = new Devart.SytaTor.QueryBuilder.Action<OrderType>(ActionType.SetSortDirection, selectListItem, direction, queryBuilder);
                DoAction(action);
            }
        }

        private void SetFunctionValue(string value)
        {
            value = value.Trim();
            // A trailing "()" is stripped so that "SUM()" and "SUM" both produce SUM(arg).
            if (value.EndsWith("()", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(0, value.Length - 2);
                value = value.Trim();
            }
            SelectListItem selectListItem = GetCurrentSelectListItem();
            if (selectListItem != null)
            {
                string format = null;
                Expression expression = StatementManipulations.ExtractExpression(selectListItem, true, false);
                if (expression != null)
                {
                    // For an existing aggregate, a new name wraps the inner argument again, and an
                    // empty name unwraps it, so functions are replaced rather than nested.
                    if (!string.IsNullOrEmpty(value))
                    {
                        format = string.Format(CultureInfo.InvariantCulture, "{0}({1})", value, Generate(expression));
                    }
                    else
                    {
                        format = Generate(expression);
                    }
                }
                else
                {
                    // Clearing the function of an item that has none does nothing.
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }
                    format = string.Format(CultureInfo.InvariantCulture, "{0}({1})", value, Generate(selectListItem));
                }

                Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SetFunction, selectListItem, format, queryBuilder);
                DoAction(action);
            }
        }

        private void SetTableValue(string value)
        {
            SelectListItem selectListItem = GetCurrentSelectListItem();
            if (selectListItem != null)
            {
                DoAction(new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.SetTable, selectListItem, value, queryBuilder));
            }
        }

        private SelectListItem GetCurrentSelectListItem()
        {
            return GetCurrentValueItem<SelectListItem>();
        }

        private bool GetRiAlias()
        {
            SelectListItem selectListItem = GetCurrentSelectListItem();
            return (selectListItem != null) && (selectListItem.ExpressionType != ExpressionType.MultiIdentifier);
        }

        private static bool GetValueControl(SelectListItem selectListItem, bool checkAlias)
        {
            if (selectListItem != null)
            {
                if (checkAlias && !string.IsNullOrEmpty(selectListItem.Alias))
                {
                    return true;
                }
                // Multi-identifiers and functions can be sorted only when they sit inside an
                // aggregate wrapper; other kinds always can.
                if (selectListItem.ExpressionType == ExpressionType.MultiIdentifier || selectListItem.ExpressionType == ExpressionType.Function)
                {
                    return StatementManipulations.ExtractExpression(selectListItem, true, false) != null;
                }
                return true;
            }
            return false;
        }

        private static bool GetRiFilter(SelectListItem selectListItem)
        {
            if (selectListItem == null)
            {
                return false;
            }
            // Filters can be set only on a plain column reference or on an aggregate around one.
            if (selectListItem.ExpressionType == ExpressionType.ColumnReference)
            {
                return true;
            }
            Expression result = StatementManipulations.ExtractExpression(selectListItem, false, true);
            return (result != null) && (result.ExpressionType == ExpressionType.ColumnReference);
        }

        #region Toolbar buttons handlers

        protected void RepositoryItemPopupClose(object sender, ClosedEventArgs e)
        {
            // Picking a value commits the cell at once; a cancelled popup keeps the editor open.
            if (e.CloseMode != DevExpress.XtraEditors.PopupCloseMode.Cancel)
            {
                dataGridView.CloseEditor();
            }
        }

        void MoveUpItemClick(object sender, ItemClickEventArgs e)
        {
            DoDirectionMove(false, true);
        }

        void MoveDownItemClick(object sender, ItemClickEventArgs e)
        {
            DoDirectionMove(true, true);
        }

        private void RemoveItemClick(object sender, ItemClickEventArgs e)
        {
            Delete();
        }

        #endregion Toolbar buttons handlers

        #region Events

        void OnDataGridViewFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // The toolbar state is refreshed only for SELECT and UPDATE designs.
            if (queryBuilder.CurrentStatementType == DesignStatementType.SelectStatement || queryBuilder.CurrentStatementType == DesignStatementType.UpdateStatement)
            {
                UpdateView();
            }
        }

        void biDistinct_DownChanged(object sender, ItemClickEventArgs e)
        {
            // Setting Down during reload raises this event, so the check keeps the reload from
            // writing the option back to the statement.
            if (!IsReloading)
            {
                DoAction(new Devart.SytaTor.QueryBuilder.Action<bool>(ActionType.SetOption, null, biDistinct.Down, queryBuilder));
            }
        }

        void bm_ShortcutItemClick(object sender, ShortcutItemClickEventArgs e)
        {
            // The shortcuts (Ctrl+Up, Ctrl+Down, Delete) work only while the grid has focus and no
            // cell editor is open, so Delete inside a cell edits the text instead of removing the
            // row.
            e.Cancel = !dataGrid.IsFocused || dataGridView.ActiveEditor != null;
        }

        #endregion Events

        /// <summary>
        /// Blank table entry shown as the empty first item of the table list. All of its texts are
        /// empty and its collections null, so picking it sets an empty table identifier.
        /// </summary>
        private class TableDummy : ITableSourceInfo
        {
            public string Hint
            {
                get
                {
                    return string.Empty; ;
                }
            }

            public TableSourceType Type
            {
                get
                {
                    return TableSourceType.BaseTable;
                }
            }

            public bool IsSynonym
            {
                get
                {
                    return false;
                }
            }

            public string ObjectName
            {
                get
                {
                    return string.Empty;
                }
            }

            public string Description
            {
                get { return string.Empty; }
            }

            public string Identifier
            {
                get { return string.Empty; }
            }

            public string GetSourceText(SqlGenerator sqlGenerator)
            {
                return string.Empty;
            }

            public string DisplayText
            {
                get { return string.Empty; }
            }

            public ICollection Columns
            {
                get { return null; }
            }

            public IDbObjectCollection Constraints
            {
                get { return null; }
            }

            public object Source
            {
                get { return null; }
            }

            public override string ToString()
            {
                return DisplayText;
            }
        }
    }
}
