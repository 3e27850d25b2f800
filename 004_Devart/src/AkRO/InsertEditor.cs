/*
 * Builds the grid editor for the column/value pairs of an INSERT or UPDATE statement, with one row
 * per pair showing the column, its value text and a Default check box. ReloadInternal fills the
 * rows from the statement's values list and keeps each expression in a hidden column. Grid edits
 * pass through OnEditorShowing, which decides whether a cell may be edited and fills its editor,
 * and then OnEditorValidating, which turns the new cell value into a query builder action run by
 * DoAction. The constructor must call InitializeStrings before binding FieldName, because
 * FieldName has to match the localized DataTable column names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.UI;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.UI;

namespace AkRO
{
    internal class InsertEditor : GridEditor
    {
        /// <summary>
        /// Columns of the backing DataTable; colExpression holds the ValuesPairExpression that a
        /// row was built from and has no grid column bound to it.
        /// </summary>
        private DataColumn colColumnName;
        private DataColumn colColumnValue;
        private DataColumn colColumnDefault;
        private DataColumn colExpression;
        private GridColumn gcColumnName;
        private GridColumn gcColumnValue;
        private GridColumn gcColumnDefault;
        private RepositoryItemComboBox riColumnName;
        private kkBV riColumnValue;
        private RepositoryItemCheckEdit riColumnDefault;

        /// <summary>
        /// Target table columns in the same order as riColumnName.Items, so a combo box
        /// SelectedIndex can be used to index this list.
        /// </summary>
        private IList<ColumnSourceInfo> columnInfos;

        public InsertEditor(QueryBuilderControl queryBuilder)
            : this(queryBuilder, EditorType.Insert)
        {
        }

        public InsertEditor(QueryBuilderControl queryBuilder, EditorType editorType) : base(queryBuilder, editorType)
        {
            InitializeComponent();
            InitializeStrings();

            gcColumnName.FieldName = colColumnName.ColumnName;
            gcColumnValue.FieldName = colColumnValue.ColumnName;
            gcColumnDefault.FieldName = colColumnDefault.ColumnName;

            // These base-class fields name the DataTable columns that hold the value text and the
            // row's expression, so they must use the localized names set just before.
            operandEditColumnName = colColumnValue.ColumnName;
            expressionColumnName = colExpression.ColumnName;

            // Widens the Default column by 25 pixels when the shell culture is Russian.
            if (string.Compare(ServiceManager.Shell.Culture.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                gcColumnDefault.Width += 25;
            }
        }

        protected override void ReloadInternal()
        {
            // UPDATE and INSERT keep separate ValuesList properties, so the statement type chooses
            // which list is read; any other type fails the cast.
            foreach (ValuesPairExpression item in Statement.StatementType == DesignStatementType.Update ? ((UpdateStatement)Statement).ValuesList : ((InsertStatement)Statement).ValuesList)
            {
                // A pair without a column cannot be shown, so the reload stops with an analyzer
                // error at the statement's text span.
                if (item.Column == null)
                {
                    throw new AnalyzerException(Statement.TextSpan);
                }

                bool flag = false;
                DataRow row = dataTable.NewRow();
                row[colExpression] = item;
                row[colColumnName] = item.Column.GetIdentifier(IdentifierOptions.Quote);
                ExpressionType expressionType = item.Expression.ExpressionType;
                if (expressionType == ExpressionType.Literal || expressionType == ExpressionType.Compound)
                {
                    string identifier = item.Expression.GetIdentifier(IdentifierOptions.Quote);
                    // Only a Compound expression whose text is "default" in any case sets the
                    // Default flag and leaves the value cell empty; a Literal spelled "default" is
                    // shown as ordinary value text.
                    if ((expressionType == ExpressionType.Compound) && (string.Compare(identifier, "default", StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        flag = true;
                    }
                    else
                    {
                        row[colColumnValue] = item.Expression.GetIdentifier(IdentifierOptions.Quote);
                    }
                }
                else if (expressionType == ExpressionType.Identifier || expressionType == ExpressionType.Subquery)
                {
                    // Identifier and subquery values are generated back to SQL text and, when CkUh
                    // accepts the expression, run through the provider's code formatter as a
                    // command sequence, with server information added when a connection is
                    // present.
                    string text = Generate(item.Expression);
                    if (QueryBuilderUtils.CkUh(item.Expression))
                    {
                        LanguageServiceBase languageService = (LanguageServiceBase)queryBuilder.lkIh();
                        ICodeFormatter codeFormatter = ServiceManager.GetContainer(languageService.ProviderId).Resolve<ICodeFormatter>();
                        CodeFormatterSettings settings = new CodeFormatterSettings((ISqlScriptState)languageService.CreateScriptState(),
                                                                                   StartParseRule.CommandSequence,
                                                                                   true)
                        {
                            ServerInformation = queryBuilder.ConnectionSupport?.ServerInformation
                        };
                        text = codeFormatter.FormatText(text, null, settings);
                    }

                    row[colColumnValue] = text;
                }
                else
                {
                    // Any expression type not handled above ends the reload with an exception.
                    throw new NotImplementedException();
                }

                row[colColumnDefault] = flag;
                // Extension point that lets derived editors fill extra cells before the row is
                // added, so the row count still excludes the current row.
                SetExtraColumns(item, row);
                dataTable.Rows.Add(row);
            }
        }

        protected virtual void SetExtraColumns(ValuesPairExpression valuesPair, DataRow row)
        {
        }

        protected override void AddValue(string value)
        {
            // An empty or null value adds nothing.
            if (!string.IsNullOrEmpty(value))
            {
                Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.AddValue, null, value, queryBuilder);
                DoAction(action);
            }
        }

        private void UpdateValue(string value)
        {
            // Does nothing when no values pair is focused; the value is trimmed before the action
            // is built.
            ValuesPairExpression currentValueItem = GetCurrentValueItem<ValuesPairExpression>();
            if (currentValueItem != null)
            {
                Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.UpdateValue, currentValueItem, value.Trim(), queryBuilder);
                DoAction(action);
            }
        }

        private void ShowColumnList()
        {
            riColumnName.Items.Clear();
            // Rebuilds the combo items on every showing, so they follow changes to the target
            // table.
            Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> availableColumnsByTables = ((DmlStatement)Statement).GetAvailableColumnsByTables(true);

            if (availableColumnsByTables != null)
            {
                // Only the target table's columns are offered; the same list is kept in
                // columnInfos so that indexes match the items added below.
                columnInfos = availableColumnsByTables[(ITableSourceInfo)((DmlStatement)Statement).TargetTable];

                for (int i = 0; i < columnInfos.Count; i++)
                {
                    ColumnSourceInfo colInfo = columnInfos[i];
                    riColumnName.Items.Add(colInfo.ColumnName);
                }
            }
        }

        private void PrepareValueEditor()
        {
            // The value editor is created once, so the ButtonClick handler is attached only once;
            // the two configuration calls below run each time it is shown.
            if (riColumnValue == null)
            {
                riColumnValue = new kkBV(Statement, true, false);
                riColumnValue.ButtonClick += riColumn_ButtonClick;

                gcColumnValue.ColumnEdit = riColumnValue;
            }

            riColumnValue.gkBT(null, null);
            riColumnValue.CkBk(SelectClauseType.Value);
        }

        private void ChangeColumn(string columnName)
        {
            ValuesPairExpression currentValueItem = GetCurrentValueItem<ValuesPairExpression>();
            // No focused pair means the grid is on a new row, so choosing a column adds a new
            // pair; clearing the name of an existing pair deletes it, and any other name changes
            // that pair's column.
            if (currentValueItem == null)
            {
                AddValue(columnName);
            }
            else
            {
                if (string.IsNullOrEmpty(columnName))
                {
                    OnDelete();
                }
                else
                {
                    Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeValueColumn, currentValueItem, columnName, queryBuilder);
                    DoAction(action);
                }
            }
        }

        protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
        {
            if (dataGridView.FocusedColumn == gcColumnName)
            {
                string text = GridEditor.GetString(e.Value);
                ComboBoxEdit comboBoxEdit = dataGridView.ActiveEditor as ComboBoxEdit;
                // When an item was picked, the full validated name from columnInfos replaces the
                // displayed text, which relies on the list and the combo items sharing the same
                // order.
                if ((comboBoxEdit != null) && comboBoxEdit.SelectedIndex != -1)
                {
                    text = columnInfos[comboBoxEdit.SelectedIndex].FullValidatedName;
                }

                ChangeColumn(text);
            }
            else if (dataGridView.FocusedColumn == gcColumnValue)
            {
                UpdateValue(GetString(e.Value));
            }
            else if (dataGridView.FocusedColumn == gcColumnDefault)
            {
                SetDefault(e.Value);
            }
        }

        private void SetDefault(object value)
        {
            // Only checking the box writes "default" as the value; unchecking sends no action.
            if ((bool)value)
            {
                UpdateValue("default");
            }
        }

        protected override void OnEditorShowing(System.ComponentModel.CancelEventArgs e)
        {
            // Cases are chosen by column position rather than by reference, so they depend on the
            // order of the AddRange in InitializeComponent: 0 is the name column, 1 the value
            // column, and any other column needs an existing pair.
            switch (dataGridView.FocusedColumn.AbsoluteIndex)
            {
                case 0:
                    // An empty statement offers no column list, so editing the name is cancelled.
                    if (Statement.IsEmpty)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        ShowColumnList();
                    }

                    break;
                case 1:
                    if (GetCurrentValueItem<Expression>() != null)
                    {
                        ShowValueEditor();
                    }
                    else
                    {
                        e.Cancel = true;
                    }

                    break;
                default:
                    e.Cancel = GetCurrentValueItem<Expression>() == null;
                    break;
            }
        }

        private void ShowValueEditor()
        {
            // Grid updates are suspended while the value editor is configured, and the finally
            // block resumes them even if preparation throws.
            dataGrid.BeginUpdate();
            try
            {
                PrepareValueEditor();
            }
            finally
            {
                dataGrid.EndUpdate();
            }
        }

        private void InitializeComponent()
        {
            colColumnName = new System.Data.DataColumn();
            colColumnValue = new System.Data.DataColumn();
            colColumnDefault = new System.Data.DataColumn();
            colExpression = new System.Data.DataColumn();
            gcColumnName = new GridColumn();
            gcColumnValue = new GridColumn();
            gcColumnDefault = new GridColumn();
            riColumnName = new RepositoryItemComboBox();
            riColumnDefault = new RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.riColumnName)).BeginInit();
            this.SuspendLayout();

            dataGrid.RepositoryItems.AddRange(new RepositoryItem[] { riColumnName });

            dataGridView.Columns.AddRange(new GridColumn[] { gcColumnName, gcColumnValue, gcColumnDefault });
            dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(Grid_KeyDown);

            dataTable.Columns.AddRange(new System.Data.DataColumn[] { colColumnName, colColumnValue, colColumnDefault, colExpression });
            colExpression.DataType = typeof(object);

            colColumnDefault.ColumnName = "Default";
            colColumnDefault.DataType = typeof(bool);

            gcColumnName.ColumnEdit = riColumnName;
            gcColumnName.Name = "gcColumnName";
            gcColumnName.Visible = true;
            gcColumnName.VisibleIndex = 0;
            gcColumnName.Width = 600;
            gcColumnName.OptionsColumn.AllowMove = false;

            gcColumnValue.Name = "gcColumnValue";
            gcColumnValue.Visible = true;
            gcColumnValue.VisibleIndex = 1;
            gcColumnValue.Width = 500;
            gcColumnValue.OptionsColumn.AllowMove = false;

            gcColumnDefault.Name = "gcColumnDefault";
            gcColumnDefault.Visible = true;
            gcColumnDefault.VisibleIndex = 2;
            gcColumnDefault.Width = 75;
            gcColumnDefault.OptionsColumn.AllowMove = false;
            gcColumnDefault.ColumnEdit = riColumnDefault;

            this.riColumnName.Name = "riColumnName";
            this.riColumnName.ShowDropDown = ShowDropDown.Never;
            this.riColumnName.TextEditStyle = TextEditStyles.DisableTextEditor;
            this.riColumnName.CycleOnDblClick = false;
            this.riColumnName.Buttons.AddRange(new EditorButton[] {
new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis)});
            this.riColumnName.SelectedValueChanged += new EventHandler(riColumnName_SelectedValueChanged);
            this.riColumnName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Grid_KeyDown);

            this.riColumnDefault.CheckedChanged += new EventHandler(riColumnDefault_CheckedChanged);

            colColumnName.ColumnName = "Name";
            colColumnValue.ColumnName = "Value";

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "InsertEditor";
            this.Size = new System.Drawing.Size(464, 272);

            ((System.ComponentModel.ISupportInitialize)this.riColumnName).EndInit();
            this.ResumeLayout(false);
        }

        private void InitializeStrings()
        {
            colColumnName.ColumnName = QueryBuilderRes.InsertEditor_colColumnName_ColumnName;
            colColumnValue.ColumnName = QueryBuilderRes.InsertEditor_colColumnValue_ColumnName;
            colColumnDefault.ColumnName = QueryBuilderRes.InsertEditor_colColumnDefault_ColumnName;
        }

        private void riColumnName_SelectedValueChanged(object sender, EventArgs e)
        {
            // Posting on selection commits the picked column at once, which starts
            // OnEditorValidating without waiting for the cell to lose focus.
            dataGridView.PostEditor();
        }

        protected void riColumnDefault_CheckedChanged(object sender, EventArgs e)
        {
            // Check box changes are applied right away rather than waiting for the grid to
            // validate the cell.
            SetDefault(((CheckEdit)sender).Checked);
        }

        private void Grid_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Marking the key as handled keeps the grid's own Delete handling from running after
            // this editor's Delete.
            if (e.KeyCode == System.Windows.Forms.Keys.Delete)
            {
                e.Handled = true;
                Delete();
            }
        }
    }
}
