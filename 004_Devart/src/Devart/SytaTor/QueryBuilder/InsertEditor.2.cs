/*
 * Grid editor that shows the column/value pairs of an INSERT or UPDATE statement, one row per
 * pair, with a checkbox for the DEFAULT keyword. ReloadInternal builds the rows from the
 * statement's ValuesList and keeps each pair object in a column that no grid column shows. Cell
 * edits arrive through OnEditorValidating, which routes them by focused column to AddOrModifyName,
 * ModifyValue or OnChangedDefaultValue. Each of these builds an Action and hands it to DoAction
 * instead of changing the statement itself. OnEditorShowing decides whether a cell may be edited
 * and prepares the name combo box or the operand editor first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Devart.SytaTor.CodeDom;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace Devart.SytaTor.QueryBuilder
{
    using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
    internal class InsertEditor : GridEditor
    {
        #region Designer generated code

        private DataColumn colColumnName;
        private DataColumn colColumnValue;
        private DataColumn colColumnDefault;
        /// <summary>
        /// Holds the ValuesPairExpression object itself; it is typed as object and bound to no grid
        /// column.
        /// </summary>
        private DataColumn colExpression;
        private GridColumn gcColumnName;
        private GridColumn gcColumnValue;
        private GridColumn gcColumnDefault;
        private RepositoryItemComboBox riColumnName;
        /// <summary>
        /// Not created in InitializeComponent; CreateOperandEditControl builds it the first time a
        /// Value cell is edited.
        /// </summary>
        private RepositoryItemOperandEdit riColumnValue;
        private RepositoryItemCheckEdit chkSelectOption;

        /// <summary>
        /// Both the grid view and the name combo send KeyDown to dataGridView_KeyDown, so Delete
        /// works whether or not a cell editor is open.
        /// </summary>
        private void InitializeComponent()
        {
            this.colColumnName = new DataColumn();
            this.colColumnValue = new DataColumn();
            this.colColumnDefault = new DataColumn();
            this.colExpression = new DataColumn();
            this.gcColumnName = new GridColumn();
            this.gcColumnValue = new GridColumn();
            this.gcColumnDefault = new GridColumn();
            this.riColumnName = new RepositoryItemComboBox();
            this.chkSelectOption = new RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.riColumnName)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGrid.RepositoryItems
            // 
            this.dataGrid.RepositoryItems.AddRange(new RepositoryItem[] {
                    this.riColumnName});
            // 
            // dataGridView.Columns
            // 
            this.dataGridView.Columns.AddRange(new GridColumn[] {
                this.gcColumnName,
                this.gcColumnValue,
                this.gcColumnDefault});
            // 
            // dataGridView
            // 
            this.dataGridView.KeyDown += new KeyEventHandler(this.dataGridView_KeyDown);
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new DataColumn[] {
                this.colColumnName,
                this.colColumnValue,
                this.colColumnDefault,
                this.colExpression});
            this.colExpression.DataType = typeof(object);
            // 
            // colColumnName
            // 
            this.colColumnName.ColumnName = "Name";
            // 
            // colColumnValue
            // 
            this.colColumnValue.ColumnName = "Value";
            // 
            // colColumnDefault
            // 
            this.colColumnDefault.ColumnName = "Default";
            this.colColumnDefault.DataType = typeof(bool);
            // 
            // gcColumnName
            // 
            this.gcColumnName.ColumnEdit = this.riColumnName;
            this.gcColumnName.Name = "gcColumnName";
            this.gcColumnName.Visible = true;
            this.gcColumnName.VisibleIndex = 0;
            this.gcColumnName.Width = 250;
            this.gcColumnName.OptionsColumn.AllowMove = false;
            // 
            // gcColumnValue
            // 
            this.gcColumnValue.Name = "gcColumnValue";
            this.gcColumnValue.Visible = true;
            this.gcColumnValue.VisibleIndex = 1;
            this.gcColumnValue.Width = 200;
            this.gcColumnValue.OptionsColumn.AllowMove = false;
            // 
            // gcColumnDefault
            // 
            this.gcColumnDefault.Name = "gcColumnDefault";
            this.gcColumnDefault.Visible = true;
            this.gcColumnDefault.VisibleIndex = 2;
            this.gcColumnDefault.Width = 75;
            this.gcColumnDefault.OptionsColumn.AllowMove = false;
            this.gcColumnDefault.ColumnEdit = this.chkSelectOption;
            // 
            // riColumnName
            // 
            this.riColumnName.Name = "riColumnName";
            this.riColumnName.ShowDropDown = ShowDropDown.Never;
            this.riColumnName.TextEditStyle = TextEditStyles.HideTextEditor;
            this.riColumnName.CycleOnDblClick = false;
            this.riColumnName.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Redo) });
            this.riColumnName.SelectedValueChanged += new EventHandler(this.riColumnName_SelectedValueChanged);
            this.riColumnName.KeyDown += new KeyEventHandler(this.dataGridView_KeyDown);
            // 
            // chkSelectOption
            // 
            this.chkSelectOption.CheckedChanged += new EventHandler(this.chkSelectOption_CheckedChanged);
            // 
            // InsertEditor
            // 
            this.Name = "InsertEditor";
            this.Size = new System.Drawing.Size(464, 272);
            ((System.ComponentModel.ISupportInitialize)(this.riColumnName)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Target-table columns in the same order as riColumnName.Items, so a combo SelectedIndex
        /// can index this list; null until FillAvailableColumns first finds columns.
        /// </summary>
        private IList<ColumnSourceInfo> columns = null;

        public InsertEditor(QueryBuilderControl queryBuilder)
            : this(queryBuilder, EditorType.Insert)
        {
        }

        /// <summary>
        /// The editor type goes to the base class.
        /// </summary>
        public InsertEditor(QueryBuilderControl queryBuilder, EditorType editorType)
            : base(queryBuilder, editorType)
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the DataColumns being renamed, and
            // precede the FieldName lines below, which copy the names; in the other order the grid
            // columns would bind to the old names.
            LocalizeColumns();

            gcColumnName.FieldName = colColumnName.ColumnName;
            gcColumnValue.FieldName = colColumnValue.ColumnName;
            gcColumnDefault.FieldName = colColumnDefault.ColumnName;

            // Gives the base class the data-column names that hold the value text and the pair
            // object.
            operandEditColumnName = colColumnValue.ColumnName;
            expressionColumnName = colExpression.ColumnName;

            // Under a Russian UI locale the Default column grows from 75 to 100.
            if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                gcColumnDefault.Width += 25;
            }
        }

        private void LocalizeColumns()
        {
            colColumnName.ColumnName = QueryBuilderRes.InsertEditor_colColumnName_ColumnName;
            colColumnValue.ColumnName = QueryBuilderRes.InsertEditor_colColumnValue_ColumnName;
            colColumnDefault.ColumnName = QueryBuilderRes.InsertEditor_colColumnDefault_ColumnName;
        }

        /// <summary>
        /// Treats Statement as an UpdateStatement when its type is Update and as an InsertStatement
        /// otherwise. Rows are appended; the table is not cleared here.
        /// </summary>
        protected override void ReloadInternal()
        {
            IEnumerable<ValuesPairExpression> expressions = Statement.StatementType == DesignStatementType.Update
                                                                ? ((UpdateStatement)Statement).ValuesList
                                                                : ((InsertStatement)Statement).ValuesList;
            foreach (ValuesPairExpression expression in expressions)
            {
                bool isDefault = false;
                DataRow row = dataTable.NewRow();
                // Stores the pair in the row so the row stays linked to the statement element it
                // shows.
                row[colExpression] = expression; //save expression to row collection

                row[colColumnName] = expression.Column.GetIdentifier(IdentifierOptions.KeepAliasCase);
                // an expression can be a literal string, or a Default keyword
                ExpressionType valueType = expression.Expression.ExpressionType;
                if (valueType == ExpressionType.String || valueType == ExpressionType.Default)
                {
                    string strExpressionValue = expression.Expression.GetIdentifier(IdentifierOptions.KeepAliasCase);
                    // Only a Default-typed expression whose text is "default" in any case, such as
                    // "DEFAULT", ticks the checkbox and leaves Value empty; a String expression
                    // like 'abc' shows its text in Value.
                    if (valueType == ExpressionType.Default && string.Compare(strExpressionValue, "default", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        isDefault = true;
                    }
                    else
                    {
                        row[colColumnValue] = expression.Expression.GetIdentifier(IdentifierOptions.KeepAliasCase);	
                    }
                }
                else if (valueType == ExpressionType.Sql || valueType == ExpressionType.Parameter)
                {
                    // otherwise we generate DDL of the expression
                    string strExpressionValue = Generate(expression.Expression);
                    // The generated text is run through the provider's ICodeFormatter, parsed from
                    // the Expression start rule.
                    if (QueryBuilderUI.NeedFormatExpressionText(expression.Expression))
                    {
                        LanguageServiceBase ls = (LanguageServiceBase) queryBuilder.LanguageService;
                        var sqlFormatterService = ls.ProviderId.GetContainer().Resolve<ICodeFormatter>();
                        strExpressionValue = sqlFormatterService.FormatText(
                            strExpressionValue, null, new CodeFormatterSettings(ls.CreateScriptState(), StartParseRule.Expression, true));
                    }

                    row[colColumnValue] = strExpressionValue;
                }
                else
                {
                    throw new NotImplementedException();
                }

                // Every row gets a bool here, false unless the DEFAULT keyword was found.
                row[colColumnDefault] = isDefault;
                // Runs before the row joins the table, so subclass values are in place when it is
                // added.
                SetExtraColumns(expression, row);

                dataTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// Empty hook that subclasses override to fill their own columns from the pair.
        /// </summary>
        protected virtual void SetExtraColumns(ValuesPairExpression selectedColumn, DataRow row)
        {
        }

        protected override void AddValue(string value)
        {
            // Null or empty text adds nothing.
            if (!string.IsNullOrEmpty(value))
            {
                // No target expression is passed because the pair does not exist yet.
                var action = new Action<string>(ActionType.InsertClause_AddValue, null, value,
                                                string.Empty, queryBuilder);
                DoAction(action);
            }
        }

        /// <summary>
        /// Does nothing when the focused row has no pair; otherwise sends the trimmed text, so "  5
        /// " becomes "5".
        /// </summary>
        private void ModifyValue(string value)
        {
            ValuesPairExpression expression = GetCurrentValueItem<ValuesPairExpression>();
            if (expression != null)
            {
                var action = new Action<string>(ActionType.InsertClause_UpdateValue, expression, value.Trim(),
                                                string.Empty, queryBuilder);
                DoAction(action);
            }
        }

        private void riColumnName_SelectedValueChanged(object sender, EventArgs e)
        {
            // Commits the combo choice at once, so picking a name runs validation without leaving
            // the cell.
            dataGridView.PostEditor();
        }

        protected void chkSelectOption_CheckedChanged(object sender, EventArgs e)
        {
            OnChangedDefaultValue(((CheckEdit) sender).Checked);
        }

        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Marking the key handled keeps the grid from acting on Delete itself before Delete()
            // runs.
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                Delete();
            }
        }

        protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
        {
            // Routes the edit by the focused grid column to the matching action.
            if (dataGridView.FocusedColumn == gcColumnName)
            {
                string fullName = GetString(e.Value);
                var ce = dataGridView.ActiveEditor as ComboBoxEdit;
                // A picked list item uses the column's FullValidatedName instead of the displayed
                // name; typed text (SelectedIndex -1) is passed unchanged.
                if (ce != null && ce.SelectedIndex != -1)
                {
                    fullName = columns[ce.SelectedIndex].FullValidatedName;
                }
                AddOrModifyName(fullName);
            }
            else if (dataGridView.FocusedColumn == gcColumnValue)
            {
                ModifyValue(GetString(e.Value));
            }
            else if (dataGridView.FocusedColumn == gcColumnDefault)
            {
                OnChangedDefaultValue(e.Value);
            }
        }

        /// <summary>
        /// Only ticking the box acts, by setting the value to "default"; unticking changes nothing.
        /// The value must be a bool.
        /// </summary>
        private void OnChangedDefaultValue(object value)
        {
            if ((bool)value)
            {
                ModifyValue("default");
            }
        }

        protected override void OnEditorShowing(CancelEventArgs e)
        {
            // Indexes follow the order the grid columns were added: 0 Name, 1 Value, anything else
            // Default.
            switch (dataGridView.FocusedColumn.AbsoluteIndex)
            {
                case 0:
                    // Names cannot be edited on an empty statement; otherwise the combo is
                    // refilled each time the editor opens.
                    if (Statement.IsEmpty)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        FillAvailableColumns();
                    }
                    break;
                case 1:
                    // Values can be edited only on rows that already hold an expression.
                    if (GetCurrentValueItem<Expression>() != null)
                    {
                        UpdateOperandControls();
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                    break;
                default:
                    // The Default checkbox is editable only on rows that hold an expression.
                    bool refExpression = GetCurrentValueItem<Expression>() != null;
                    e.Cancel = refExpression == false;
                    break;
            }            
        }

        private void UpdateOperandControls()
        {
            // The finally block ends the grid update even if building the editor throws.
            dataGrid.BeginUpdate();
            try
            {
                CreateOperandEditControl();
            }
            finally
            {
                dataGrid.EndUpdate();
            }
        }

        private void CreateOperandEditControl()
        {
            // Built once and reused; its column and function lists are refreshed on every call.
            if (riColumnValue == null)
            {
                riColumnValue = new RepositoryItemOperandEdit(Statement, queryBuilder.LanguageService as LanguageServiceBase, true, false);
                riColumnValue.ButtonClick += riColumn_ButtonClick;
                gcColumnValue.ColumnEdit = riColumnValue;
            }
            riColumnValue.UpdateColumns(null, null);
            riColumnValue.UpdateFunctions(SelectClauseType.Select);
        }

        private void FillAvailableColumns()
        {
            // Clearing first stops repeated openings from duplicating items.
            riColumnName.Items.Clear();
            Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> result = ((DmlStatement) Statement).GetAvailableColumnsByTables(true);
            // When no result comes back, columns keeps its earlier value. The target table must be
            // a key of the result.
            if (result != null)
            {
                columns = result[((DmlStatement)Statement).TargetTable];
                for (int i = 0; i < columns.Count; i++)
                {
                    ColumnSourceInfo column = columns[i];
                    riColumnName.Items.Add(column.ColumnName);
                }
            }
        }

        /// <summary>
        /// With no pair on the focused row the name adds a new pair; on an existing row an empty
        /// name deletes the pair and any other name replaces its column.
        /// </summary>
        private void AddOrModifyName(string value)
        {
            ValuesPairExpression expression = GetCurrentValueItem<ValuesPairExpression>();

            // new column
            if (expression == null)
            {
                AddValue(value);
            }
            // existing column
            else
            {
                if (string.IsNullOrEmpty(value))
                {
                    OnDelete();
                }
                else
                {
                    var action = new Action<string>(ActionType.InsertClause_UpdateColumn, expression, value, string.Empty,
                                                queryBuilder);
                    DoAction(action);
                }
            }
        }
    }
}
