/*
 * Grid editor for the value pairs of an INSERT or UPDATE statement. ReloadInternal turns each pair
 * into a row with a column name, a value text and a default flag, plus a fourth table column that
 * has no grid column and holds the pair object itself. Grid edits reach OnEditorValidating, which,
 * depending on the focused column, becomes an InsertValue, ChangeName or ChangeValue action passed
 * to DoAction rather than a direct change to the statement. OnEditorShowing prepares the
 * column-name items or the value editor just before a cell opens. availableValues must keep the
 * same order as the combo items, because their indices are matched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using DevExpress.XtraGrid.Columns;
using BuilderEditors;

namespace QueryBuilderEditors
{
    internal class InsertValuesEditor : GridEditor  
    {
        #region Constructor

        /// <summary>
        /// Defaults the editor type to Insert.
        /// </summary>
        public InsertValuesEditor(QueryBuilderControl linker) : this(linker, EditorType.Insert)
        {
        }


        public InsertValuesEditor(QueryBuilderControl linker, EditorType metadataType) : base(linker, metadataType)
        { 
            InitializeComponent();
            InitializeResources();

            // Grid columns bind by data column name, so this must follow InitializeResources,
            // which replaces the names set in InitializeComponent.
            this.gcColumnName.FieldName = this.colColumnName.ColumnName;
            this.gcColumnValue.FieldName = this.colColumnValue.ColumnName;
            this.gcColumnDefault.FieldName = this.colColumnDefault.ColumnName;
            // Passes the base class the names of the value and expression columns.
            this.operandEditColumnName = this.colColumnValue.ColumnName;
            this.expressionColumnName = this.colExpression.ColumnName;

            // For a Russian shell locale, matched case-insensitively on "ru", the Default column
            // grows from 75 to 100.
            if (string.Compare(Devart.Shell.ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
                this.gcColumnDefault.Width += 25;
        }

        #endregion

        #region Methods

        protected override void ReloadInternal()
        {
            // Update statements supply UpdateStatement.ValuesList; any other statement type is
            // cast to InsertStatement, and the cast throws if it isn't one.
            ValuesPairCollection values = (this.Statement.StatementType == DesignStatementType.Update ? ((UpdateStatement)this.Statement).ValuesList : ((InsertStatement)this.Statement).ValuesList);

            foreach (ValuesPairExpression value in values)
            {
                bool isDefault = false;
                DataRow row = dataTable.NewRow();
                // Keeps the row tied to the ValuesPairExpression it shows.
                row[colExpression] = value;
                row[colColumnName] = value.Column.GetIdentifier(IdentifierOptions.Quoted);
                var exprType = value.Expression.ExpressionType;
                
                if (exprType == ExpressionType.String || exprType == ExpressionType.Numeric)
                {
                    string parseString = value.Expression.GetIdentifier(IdentifierOptions.Quoted);
                    // A string expression whose quoted text equals "default" in any case only sets
                    // the flag and leaves Value blank; for example, DEFAULT shows a checked box.
                    // Numeric expressions are never tested for this.
                    if (exprType == ExpressionType.String && String.Compare(parseString, "default", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        isDefault = true;
                    }
                    else row[colColumnValue] = value.Expression.GetIdentifier(IdentifierOptions.Quoted);
                }
                else if (exprType == ExpressionType.Parenthesized || exprType == ExpressionType.Subquery)
                {
                    // Parenthesized and subquery values are regenerated as text, and formatted
                    // with the expression parse rule when the helper requires it.
                    string valString = Generate(value.Expression);

                    if (ExpressionHelpers.ExpressionFormatHelper.RequiresFormatting(value.Expression))
                        valString = queryBuilder.Linker.Formatter.FormatText(valString, null, new Devart.SytaTor.CodeFormatterSettings(Devart.SytaTor.StartParseRule.Expression));

                    row[colColumnValue] = valString;
                }
                else
                    throw new NotImplementedException();

                row[colColumnDefault] = isDefault;
                SetExtraColumns(value, row);
                dataTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// Hook for subclasses, called after the standard cells are filled and before the row is
        /// added.
        /// </summary>
        protected virtual void SetExtraColumns(ValuesPairExpression expr, DataRow row)
        {
        }

        protected override void AddValue(string value)
        {
            // Null or empty text adds nothing.
            if (!string.IsNullOrEmpty(value))
            {
                // Null stands where ChangeValue and SetColumnName pass the existing pair.
                Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.InsertValue, null, value, string.Empty, queryBuilder);
                this.DoAction(action);
            }
        }

        private void ChangeValue(string newValue)
        {
            // With no current pair there is nothing to change, so no action is raised.
            var oldValue = GetCurrentValueItem<ValuesPairExpression>();

            if (oldValue != null)
            {
                Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeValue, oldValue, newValue.Trim(), string.Empty, queryBuilder);
                this.DoAction(action);
            }
        }

        private void InitializeColumnName()
        {
            // Rebuilt each time the name editor opens, from the columns available to the
            // statement's target table.
            riColumnName.Items.Clear();

            var available = this.Statement.GetAvailableColumnsByTables(true);
            if (available != null)
            {
                // Kept in the same order as the combo items so that OnEditorValidating can map a
                // selected index back to its ColumnSourceInfo. If no columns are available, the
                // previous list stays while the items are empty.
                availableValues = available[Statement.TargetTable];
                for (int i = 0; i < availableValues.Count; i++)
                {
                    ColumnSourceInfo col = availableValues[i];
                    riColumnName.Items.Add(col.ColumnName);
                }
            }
        }

        private void InitializeColumnValue()
        {
            // Created and subscribed only once; later calls just reset it and set its view mode.
            if (riColumnValue == null)
            {
                riColumnValue = new RepositoryItemBuilderEditor(Statement, (queryBuilder.Linker as LanguageServiceBase), true, false);
                riColumnValue.ButtonClick += this.riColumn_ButtonClick;
                gcColumnValue.ColumnEdit = riColumnValue;
            }

            riColumnValue.Reset(null, null);
            riColumnValue.ViewMode = SelectClauseType.ByTables;
        }

        /// <summary>
        /// No current pair adds one with this name; an empty name on an existing pair deletes it;
        /// otherwise the pair is renamed.
        /// </summary>
        private void SetColumnName(string columnName)
        {
            var val = this.GetCurrentValueItem<ValuesPairExpression>();
            
            if (val == null)
            {
                AddValue(columnName);
                return;
            }

            if (string.IsNullOrEmpty(columnName))
            {
                OnDelete();
                return;
            }

            Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeName, val, columnName, string.Empty, queryBuilder);
            this.DoAction(action);
        }

        protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
        {
            if (dataGridView.FocusedColumn == gcColumnName)
            {
                string columnName = GetString(e.Value);

                ComboBoxEdit comboBox = this.dataGridView.ActiveEditor as ComboBoxEdit;
                // A selected item (index not -1) replaces the typed text with that column's
                // FullValidatedName.
                if (comboBox != null && comboBox.SelectedIndex != -1)
                {
                    columnName = availableValues[comboBox.SelectedIndex].FullValidatedName;
                }

                SetColumnName(columnName);
            }
            else if (dataGridView.FocusedColumn == gcColumnValue)
            {
                ChangeValue(GetString(e.Value));
            }
            else if (dataGridView.FocusedColumn == gcColumnDefault)
            {
                SetDefaultValue(e.Value);
            }
        }

        private void SetDefaultValue(object val)
        {
            // Only checking the box applies a value; unchecking leaves the pair unchanged.
            if ((bool)val)
                ChangeValue("default");
        }

        protected override void OnEditorShowing(CancelEventArgs e)
        {
            // AbsoluteIndex follows the order of the grid's Columns collection: 0 is the name
            // column and 1 is the value column.
            switch (dataGridView.FocusedColumn.AbsoluteIndex)
            {
                case 0:
                    // Names can't be picked while the statement is empty.
                    if (this.Statement.IsEmpty)
                    {
                        e.Cancel = true;
                        return;
                    }

                    this.InitializeColumnName();
                    break;
                case 1:
                    if (this.GetCurrentValueItem<Expression>() != null)
                    {
                        this.InitializeColumnValueEditor();
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                    break;
                default:
                    // Any other column opens only on a row that already holds an expression.
                    e.Cancel = (this.GetCurrentValueItem<Expression>() == null);
                    break;
            }
        }

        private void InitializeColumnValueEditor()
        {
            // EndUpdate sits in finally so the grid resumes updating even if initialization
            // throws.
            this.dataGrid.BeginUpdate();
            try
            {
                this.InitializeColumnValue();
            }
            finally
            {
                this.dataGrid.EndUpdate();
            }
        }

        #endregion

        #region Resource methods

        /// <summary>
        /// The name combo never drops its list and blocks typing; it is the only repository item
        /// registered with the grid here, while the value editor is created later.
        /// </summary>
        private void InitializeComponent()
        {
            this.colColumnName = new System.Data.DataColumn();
            this.colColumnValue = new System.Data.DataColumn();
            this.colColumnDefault = new System.Data.DataColumn();
            this.colExpression = new System.Data.DataColumn();
            this.gcColumnName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcColumnValue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcColumnDefault = new DevExpress.XtraGrid.Columns.GridColumn();
            this.riColumnName = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.riCheckDefault = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.riColumnName)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGrid
            // 
            this.dataGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riColumnName});
            this.dataGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcColumnName,
            this.gcColumnValue,
            this.gcColumnDefault});
            this.dataGridView.KeyDown += dataGridView_KeyDown;
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.colColumnName,
            this.colColumnValue,
            this.colColumnDefault,
            this.colExpression});

            this.colExpression.DataType = typeof(System.Object);
            this.colColumnDefault.ColumnName = "Default";
            this.colColumnDefault.DataType = typeof(System.Boolean);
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
            this.gcColumnDefault.ColumnEdit = this.riCheckDefault;
            // 
            // riColumnName
            // 
            this.riColumnName.Name = "riColumnName";
            this.riColumnName.ShowDropDown = ShowDropDown.Never;
            this.riColumnName.TextEditStyle = TextEditStyles.DisableTextEditor;
            this.riColumnName.CycleOnDblClick = false;
            this.riColumnName.Buttons.AddRange(new EditorButton[]{new EditorButton(ButtonPredefines.Combo)});
            this.riColumnName.SelectedValueChanged += new EventHandler(riColumnName_SelectedIndexChanged);
            this.riColumnName.KeyDown += dataGridView_KeyDown;
            this.riCheckDefault.CheckedChanged += new EventHandler(this.DefaultCheckedChanged);

			this.colColumnName.ColumnName = "Name";
			this.colColumnValue.ColumnName = "Value";

            this.Name = "InsertEditor";
            this.Size = new System.Drawing.Size(464, 272);
            ((System.ComponentModel.ISupportInitialize)(this.riColumnName)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Data.DataColumn colColumnName;
        private System.Data.DataColumn colColumnValue;
        private System.Data.DataColumn colColumnDefault;
        private System.Data.DataColumn colExpression;
        private GridColumn gcColumnName;
        private GridColumn gcColumnValue;
        private GridColumn gcColumnDefault;
        private RepositoryItemComboBox riColumnName;
        private RepositoryItemBuilderEditor riColumnValue;
        private RepositoryItemCheckEdit riCheckDefault;
        /// <summary>
        /// Indices match riColumnName.Items one-to-one.
        /// </summary>
        private IList<ColumnSourceInfo> availableValues;

        #region InitializeResources

        /// <summary>
        /// Runs after InitializeComponent and overwrites the column names with localized resource
        /// strings.
        /// </summary>
        private void InitializeResources()
        {
            this.colColumnName.ColumnName = Devart.SytaTor.QueryBuilderRes.InsertEditor_colColumnName_ColumnName;
            this.colColumnValue.ColumnName = Devart.SytaTor.QueryBuilderRes.InsertEditor_colColumnValue_ColumnName;
            this.colColumnDefault.ColumnName = Devart.SytaTor.QueryBuilderRes.InsertEditor_colColumnDefault_ColumnName;
        }

        /// <summary>
        /// Commits the chosen name at once instead of waiting for the cell to lose focus.
        /// </summary>
        private void riColumnName_SelectedIndexChanged(object sender, EventArgs e)
        {
            dataGridView.PostEditor();
        }

        protected void DefaultCheckedChanged(object sender, EventArgs e)
        {

            // Applies the default flag as soon as the box changes, not only on validation.
            SetDefaultValue(((CheckEdit)sender).Checked);
        }

        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Handles Delete from both the grid and the name combo, marking it handled so the key
            // triggers nothing else.
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                this.Delete();
            }
        }
        #endregion

        #endregion
    }
}
