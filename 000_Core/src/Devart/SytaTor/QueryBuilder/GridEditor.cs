using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.LanguageService.StatementExpressions;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// A clause editor that shows its clause's items in a grid bound to a data table, one item a row (the row keeps the
  /// item in the column that expressionColumnName names). A subclass fills the rows from the statement
  /// (ReloadInternal) and makes the edits of a cell into the builder's actions (OnEditorValidating, AddValue); the
  /// base removes the focused item (Delete), changes its filter (ChangeFilter) and runs the builder's CreateSubquery
  /// command from the operand editor's subquery button. Written from 004's SelectionEditor, InsertEditor and
  /// UpdateEditor.
  /// </summary>
  public abstract class GridEditor : StatementEditor, IGridEditor
  {
    /// <summary>The name of the data column that holds the filter operation of a row's item.</summary>
    protected const string FilterMultiOperationColumnName = "FilterOperation";

    protected GridControl dataGrid;
    protected GridView dataGridView;
    protected DataTable dataTable;

    /// <summary>The data column of the operand editor's text and the one that holds each row's clause item.</summary>
    protected string operandEditColumnName;
    protected string expressionColumnName;

    protected GridEditor(QueryBuilderControl queryBuilder, EditorType editorType)
      : base(queryBuilder, editorType)
    {
      dataTable = new DataTable();
      dataGrid = new GridControl();
      dataGridView = new GridView(dataGrid);
      dataGrid.MainView = dataGridView;
      dataGrid.Dock = DockStyle.Fill;
      dataGrid.DataSource = dataTable;
      dataGridView.ValidatingEditor += (sender, e) => OnEditorValidating(e);
      dataGridView.ShowingEditor += (sender, e) => OnEditorShowing(e);
      Controls.Add(dataGrid);
    }

    protected StatementBase Statement
    {
      get { return queryBuilder.CurrentStatement; }
    }

    /// <summary>Set while the rows are filled from the statement, so that the controls set then make no actions.</summary>
    protected bool IsReloading { get; private set; }

    /// <summary>Before the rows are changed: the open cell's value is posted; a refused one cancels the change (OperationCanceledException).</summary>
    protected void BeginEdit()
    {
      if (!dataGridView.PostEditor())
        throw new OperationCanceledException();
    }

    /// <summary>Fills the rows from the statement's clause (the table is empty when it is called).</summary>
    protected abstract void ReloadInternal();

    /// <summary>Adds an item made from the text typed in the new row.</summary>
    protected abstract void AddValue(string value);

    protected virtual void OnEditorValidating(BaseContainerValidateEditorEventArgs e)
    {
    }

    protected virtual void OnEditorShowing(CancelEventArgs e)
    {
    }

    protected virtual bool CanDelete(Expression valueItem)
    {
      return valueItem != null;
    }

    /// <summary>Fills the grid anew from the statement, keeping the focused row where it can.</summary>
    public void Reload()
    {
      int focused = dataGridView.FocusedRowHandle;
      dataTable.Rows.Clear();
      IsReloading = true;
      try
      {
        if (Statement != null)
          ReloadInternal();
      }
      finally
      {
        IsReloading = false;
      }
      if (IsRowValid(focused) && focused < dataTable.Rows.Count)
        dataGridView.FocusedRowHandle = focused;
    }

    public override void Synchronize()
    {
      Reload();
      NeedsUpdate = false;
    }

    public override void Clear()
    {
      dataTable.Rows.Clear();
    }

    public void ActivateColumn(int index)
    {
      if (!IsRowValid(index) || index >= dataTable.Rows.Count)
        return;
      dataGridView.FocusedRowHandle = index;
      if (dataGridView.VisibleColumns.Count > 0)
        dataGridView.FocusedColumn = dataGridView.VisibleColumns[0];
      dataGrid.Focus();
      dataGridView.ShowEditor();
    }

    /// <summary>Removes the focused row's item from its clause, where the editor allows it.</summary>
    protected void Delete()
    {
      if (CanDelete(GetCurrentValueItem<Expression>()))
        OnDelete();
    }

    protected void OnDelete()
    {
      Expression item = GetCurrentValueItem<Expression>();
      if (item != null)
        DoAction(new Action<Expression>(ActionType.RemoveFromClause, item, null, string.Empty, queryBuilder));
    }

    /// <summary>Sets the focused item's filter (an operator and a value, "&gt; 10"); the row's filter operation, where it has one, is the one changed.</summary>
    protected void ChangeFilter(string filter)
    {
      Expression item = GetCurrentValueItem<Expression>();
      if (item == null)
        return;
      DataRow row = GetCurrentDataRow();
      Expression operation = row.Table.Columns.Contains(FilterMultiOperationColumnName) ? row[FilterMultiOperationColumnName] as Expression : null;
      DoAction(new Action<string>(ActionType.ChangeFilter, operation ?? item, filter.Trim(), string.Empty, queryBuilder));
    }

    protected string Generate(Expression expression)
    {
      return queryBuilder.SqlGenerator.Generate(expression, false);
    }

    protected DataRow GetCurrentDataRow()
    {
      return dataGridView.GetDataRow(dataGridView.FocusedRowHandle);
    }

    /// <summary>The clause item of the focused row (null on the new row or where the row holds another kind).</summary>
    protected T GetCurrentValueItem<T>() where T : class
    {
      if (!IsRowValid(dataGridView.FocusedRowHandle))
        return null;
      DataRow row = GetCurrentDataRow();
      return row == null ? null : row[expressionColumnName] as T;
    }

    /// <summary>The operand editor's subquery button runs the builder's CreateSubquery command.</summary>
    protected void riColumn_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
      if (e.Button.Kind == ButtonPredefines.Glyph)
        ServiceManager.Commands.InvokeCommand("CreateSubquery", "QueryBuilder", this);
    }

    public static string GetString(object value)
    {
      return value == null || value == DBNull.Value ? string.Empty : value.ToString();
    }

    /// <summary>Whether a grid row handle is a data row (the new row and group rows are negative).</summary>
    public static bool IsRowValid(int rowHandle)
    {
      return rowHandle >= 0;
    }
  }
}
