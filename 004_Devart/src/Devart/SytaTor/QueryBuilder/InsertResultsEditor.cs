/*
 * Extends the pkUZ results editor for INSERT ... SELECT statements by adding an "Insert to" column
 * that pairs each row with a target table column. Rows are matched to the statement's ValuesList
 * by position as they are built. The target column cell uses a combo box filled from the target
 * table on each showing, and its index is shared with targetColumnInfos so a picked item maps back
 * to a validated name. Adding, retargeting and other edits become query builder actions run
 * through DoAction; all other cells are left to the base editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;

namespace Devart.SytaTor.QueryBuilder
{
    internal class InsertResultsEditor : AkRO.pkUZ
    {
        private System.Data.DataColumn colTargetColumnName;
        private GridColumn gcTargetColumnName;
        private RepositoryItemComboBox riTargetColumnName;
        /// <summary>
        /// Column infos built from the target table, kept in the same order as
        /// riTargetColumnName.Items.
        /// </summary>
        private List<ColumnSourceInfo> targetColumnInfos;

        public InsertResultsEditor(QueryBuilderControl queryBuilder)
            : base(queryBuilder, EditorType.InsertResults)
        {
            InitializeComponent();
            InitializeStrings();

            gcTargetColumnName.FieldName = colTargetColumnName.ColumnName;
        }

        private InsertStatement InsertStatement => (InsertStatement)Statement;

        protected override void SetExtraColumns(SelectListItem selectListItem, System.Data.DataRow row)
        {
            base.SetExtraColumns(selectListItem, row);
            // The row being built is not yet in the table, so Rows.Count is its position: building
            // the third row reads ValuesList[2].
            ValuesPairExpression valuesPairExpression = ((InsertStatement)InsertStatement).ValuesList[dataTable.Rows.Count];
            row[colTargetColumnName] = valuesPairExpression.Column.GetIdentifier(IdentifierOptions.ResolveAliases);

            bool isAutotest = false;
            if (ServiceManager.Features.IsAvailable("Autotest"))
            {
                isAutotest = true;
            }

            // With the Autotest feature on, the values pair must refer to this select item and the
            // item must link back to it; otherwise an exception is thrown.
            if (isAutotest)
            {
                if (!ReferenceEquals(valuesPairExpression.Reference, selectListItem) || !selectListItem.Links.Contains(valuesPairExpression))
                {
                    throw new InvalidOperationException();
                }
            }
        }

        protected override void AddValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Reads the target column typed in the focused row; when it matches a combo item,
                // the validated name at the same index is used, otherwise the raw text is passed
                // on.
                string text = ((BaseView)dataGridView).GetRowCellValue(((BaseView)dataGridView).FocusedRowHandle, gcTargetColumnName) as string;
                int num = riTargetColumnName.Items.IndexOf(text);
                if (num > -1)
                {
                    text = targetColumnInfos[num].ValidatedName;
                }

                Action<string> action = new AddInsertResultValueAction(text, value, queryBuilder);
                DoAction(action);
            }
        }

        protected override void OnEditorShowing(System.ComponentModel.CancelEventArgs e)
        {
            if (dataGridView.FocusedColumn == gcTargetColumnName)
            {
                // An invalid row can be edited only when its handle is -2147483647, and then only
                // while the row count is at most one more than the select list: with 3 select
                // items, 4 rows are allowed and 5 cancel.
                if (!IsRowValid(dataGridView.FocusedRowHandle))
                {
                    if (dataGridView.FocusedRowHandle != -2147483647)
                    {
                        e.Cancel = true;
                        return;
                    }

                    if (((BaseView)dataGridView).RowCount > ((InsertStatement)InsertStatement).SubQuery.SelectList.Count + 1)
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                ShowTargetColumnList();
            }
            else
            {
                base.OnEditorShowing(e);
            }
        }

        protected override void OnEditorValidating(DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            if (dataGridView.FocusedColumn == gcTargetColumnName)
            {
                string text = GetString(e.Value);
                ComboBoxEdit comboBoxEdit = dataGridView.ActiveEditor as ComboBoxEdit;
                if ((comboBoxEdit != null) && comboBoxEdit.SelectedIndex != -1)
                {
                    text = targetColumnInfos[comboBoxEdit.SelectedIndex].FullValidatedName;
                }

                // A target is changed only for an existing select item; a new row receives its
                // target through AddValue instead.
                if (GetCurrentValueItem<SelectListItem>() != null)
                {
                    ChangeTargetColumn(text);
                }
            }
            else
            {
                base.OnEditorValidating(e);
            }
        }

        private void ChangeTargetColumn(string newTargetColumn)
        {
            Action<string> action = new Action<string>(ActionType.ChangeTargetColumn, GetCurrentValueItem<SelectListItem>(), newTargetColumn, queryBuilder);
            DoAction(action);
        }

        private void ShowTargetColumnList()
        {
            // Both lists are cleared together and refilled in the same order, which keeps combo
            // indexes valid for the lookups in AddValue and OnEditorValidating.
            if (targetColumnInfos == null)
            {
                targetColumnInfos = new List<ColumnSourceInfo>();
            }
            else
            {
                targetColumnInfos.Clear();
                ((CollectionBase)riTargetColumnName.Items).Clear();
            }

            foreach (IDbColumn column in ((InsertStatement)InsertStatement).TargetTable.Columns)
            {
                // Each target table column becomes an info object through the statement's name
                // converter, so the names shown match that converter's form.
                targetColumnInfos.Add(StatementManipulations.CreateColumnInfo(column, ((StatementBase)Statement).NameConverter, null));
            }

            for (int i = 0; i < targetColumnInfos.Count; i++)
            {
                riTargetColumnName.Items.Add(targetColumnInfos[i].ColumnName);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            colTargetColumnName = new System.Data.DataColumn();
            gcTargetColumnName = new GridColumn();
            riTargetColumnName = new RepositoryItemComboBox();
            ((ISupportInitialize)riTargetColumnName).BeginInit();
            this.dataGrid.RepositoryItems.AddRange(new RepositoryItem[] { riTargetColumnName });

            this.dataGridView.Columns.AddRange(new GridColumn[] { gcTargetColumnName });
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] { colTargetColumnName });

            colTargetColumnName.ColumnName = "Insert to";
            colTargetColumnName.DataType = typeof(string);

            gcTargetColumnName.ColumnEdit = riTargetColumnName;
            gcTargetColumnName.Name = "gcColumnName";
            gcTargetColumnName.Visible = true;
            gcTargetColumnName.VisibleIndex = 0;
            gcTargetColumnName.Width = 100;
            gcTargetColumnName.OptionsColumn.AllowMove = false;

            this.riTargetColumnName.Name = "riColumnName";
            this.riTargetColumnName.ShowDropDown = ShowDropDown.Never;
            this.riTargetColumnName.TextEditStyle = TextEditStyles.DisableTextEditor;
            this.riTargetColumnName.CycleOnDblClick = false;
            this.riTargetColumnName.Buttons.AddRange(new EditorButton[] {
new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis)});
            this.riTargetColumnName.Closed += MkU1;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "InsertResultsEditor";
            this.Size = new System.Drawing.Size(464, 272);
            ((ISupportInitialize)this.riTargetColumnName).EndInit();
            this.ResumeLayout(false);
        }

        private void InitializeStrings()
        {
            colTargetColumnName.ColumnName = QueryBuilderRes.InsertResultsEditor_colTargetColumnName_ColumnName;
        }
    }
}
