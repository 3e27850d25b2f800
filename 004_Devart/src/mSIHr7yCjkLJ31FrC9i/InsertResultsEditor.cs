/*
 * Extends the base grid editor for an insert statement fed by a subquery, adding a column that
 * shows each row's target-table column. SetExtraColumns fills it from the ValuesList entry whose
 * index is the current row count. Opening that column's editor reloads the target table's columns
 * into a combo box that is kept index-aligned with columnInfos. Validation then issues a
 * ModifyColumn action on the current select item, and AddValue issues a value edit.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using EEaZoBtWDM5G1oMF2s;
using QlSx4vedg8pyDwh5d3q;
using System.Collections.Generic;

namespace mSIHr7yCjkLJ31FrC9i
{
  internal partial class InsertResultsEditor : EditorBase
  {
    private DataColumn colTargetColumnName;
    private GridColumn gcColumnName;
    private RepositoryItemComboBox riColumnName;
    /// <summary>
    /// Parallel to riColumnName.Items: entry i describes the combo item at index i, which AddValue
    /// and OnEditorValidating use to translate a displayed name.
    /// </summary>
    private List<ColumnSourceInfo> columnInfos;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public InsertResultsEditor(QueryBuilderControl queryBuilder)
      : base(queryBuilder, Devart.SytaTor.QueryBuilder.EditorType.InsertResults)
    {
      this.InitializeComponent();
      this.LocalizeComponent();
      // Binds the grid column to the data column by name after LocalizeComponent, so the binding
      // uses the localized column name.
      this.gcColumnName.FieldName = this.colTargetColumnName.ColumnName;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    private InsertStatement GetInsertStatement()
    {
      return (InsertStatement) this.Statement;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void SetExtraColumns(SelectListItem e, DataRow f)
    {
      base.SetExtraColumns(e, f);
      // Uses the table's current row count as the index: with two rows already in the table,
      // ValuesList[2] supplies the column.
      ValuesPairExpression valuesPairExpression = this.GetInsertStatement().ValuesList[this.dataTable.Rows.Count];
      f[this.colTargetColumnName] = (object) valuesPairExpression.Column.GetIdentifier(IdentifierOptions.AllNames);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void AddValue(string e)
    {
      if (string.IsNullOrEmpty(e))
        return;
      string s = this.dataGridView.GetRowCellValue(this.dataGridView.FocusedRowHandle, (GridColumn) this.gcColumnName) as string;
      int index = this.riColumnName.Items.IndexOf((object) s);
      // A displayed name found among the combo items is swapped for its validated form; otherwise
      // the raw cell text is passed on.
      if (index > -1)
        s = this.columnInfos[index].ValidatedName;
      Devart.SytaTor.QueryBuilder.Action<string> action = new ValueEditAction(s, e, this.queryBuilder);
      this.DoAction<string>(action);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnEditorShowing(CancelEventArgs e)
    {
      if (this.dataGridView.FocusedColumn != this.gcColumnName)
      {
        base.OnEditorShowing(e);
      }
      else
      {
        // An invalid row can edit the target column only as the new-item row, and only while
        // RowCount is at most the select-list count plus one: with 3 select items, 4 rows are
        // allowed and 5 are cancelled.
        if (!GridEditor.IsRowValid(this.dataGridView.FocusedRowHandle))
        {
          if (this.dataGridView.FocusedRowHandle != GridControl.NewItemRowHandle)
          {
            e.Cancel = true;
            return;
          }
          if (this.dataGridView.RowCount > this.GetInsertStatement().SubQuery.SelectList.Count + 1)
          {
            e.Cancel = true;
            return;
          }
        }
        // Reloads the choices each time the editor opens, so they follow the current target table.
        this.LoadTargetColumns();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
    {
      if (this.dataGridView.FocusedColumn == this.gcColumnName)
      {
        string columnName = GridEditor.GetString(e.Value);
        ComboBoxEdit comboBox = this.dataGridView.ActiveEditor as ComboBoxEdit;
        // A picked combo item supplies the fully validated name; typed text is used as it is.
        if (comboBox != null && comboBox.SelectedIndex != -1)
          columnName = this.columnInfos[comboBox.SelectedIndex].FullValidatedName;
        // Nothing changes when the focused row has no select-list item.
        if (this.GetCurrentValueItem<SelectListItem>() == null)
          return;
        this.ModifyColumn(columnName);
      }
      else
        base.OnEditorValidating(e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ModifyColumn(string columnName)
    {
      Devart.SytaTor.QueryBuilder.Action<string> action = new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ModifyColumn, (Expression) this.GetCurrentValueItem<SelectListItem>(), columnName, string.Empty, this.queryBuilder);
      this.DoAction<string>(action);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LoadTargetColumns()
    {
      if (this.columnInfos == null)
      {
        this.columnInfos = new List<ColumnSourceInfo>();
      }
      else
      {
        // Both lists are cleared together to keep their indexes aligned.
        this.columnInfos.Clear();
        this.riColumnName.Items.Clear();
      }
      foreach (IDbColumn column in this.GetInsertStatement().TargetTable.Columns)
        this.columnInfos.Add(StatementManipulations.CreateColumnInfo((object) column, this.Statement.NameConverter, (string) null));
      for (int index = 0; index < this.columnInfos.Count; ++index)
        this.riColumnName.Items.Add((object) this.columnInfos[index].ColumnName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.colTargetColumnName = new DataColumn();
      this.gcColumnName = new GridColumn();
      this.riColumnName = new RepositoryItemComboBox();
      this.riColumnName.BeginInit();
      this.dataGrid.RepositoryItems.AddRange(new RepositoryItem[1]
      {
        (RepositoryItem) this.riColumnName
      });
      this.dataGridView.Columns.AddRange(new GridColumn[1]
      {
        this.gcColumnName
      });
      this.dataTable.Columns.AddRange(new DataColumn[1]
      {
        this.colTargetColumnName
      });
      this.colTargetColumnName.ColumnName = "Insert to";
      this.colTargetColumnName.DataType = typeof (string);
      this.gcColumnName.ColumnEdit = (RepositoryItem) this.riColumnName;
      this.gcColumnName.Name = "gcColumnName";
      this.gcColumnName.Visible = true;
      this.gcColumnName.VisibleIndex = 0;
      this.gcColumnName.Width = 100;
      this.gcColumnName.OptionsColumn.AllowMove = false;
      this.riColumnName.Name = "riColumnName";
      this.riColumnName.ShowDropDown = ShowDropDown.Never;
      ((RepositoryItemButtonEdit) this.riColumnName).TextEditStyle = TextEditStyles.HideTextEditor;
      this.riColumnName.CycleOnDblClick = false;
      ((RepositoryItemButtonEdit) this.riColumnName).Buttons.AddRange(new EditorButton[1]
      {
        new EditorButton(ButtonPredefines.Combo)
      });
      this.riColumnName.Closed += new ClosedEventHandler(this.LO2FpoLCDk);
      this.riColumnName.KeyDown += new KeyEventHandler(this.UOaFxT8NHs);
      this.Name = "InsertResultsEditor";
      this.Size = new Size(464, 272);
      this.riColumnName.EndInit();
      this.ResumeLayout(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LocalizeComponent()
    {
      // Replaces the "Insert to" name set in InitializeComponent with the localized resource text.
      this.colTargetColumnName.ColumnName = QueryBuilderRes.InsertResultsEditor_colTargetColumnName_ColumnName;
    }
  }
}
