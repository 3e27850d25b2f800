using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A grid view whose check columns (columns of boolean values) choose rows: a click on a row's cell of such a column
  /// checks or clears it, a click on its header checks all rows (or clears all when all are checked).
  /// </summary>
  public class CheckColumnGridView : GridView
  {
    private readonly List<GridColumn> checkColumns = new List<GridColumn>();

    public event EventHandler<CheckChangedEventArgs> CheckChanged;

    public event EventHandler<HeaderCheckToggledEventArgs> BeforeHeaderCheckToggle;

    public event EventHandler<HeaderCheckToggledEventArgs> HeaderCheckToggled;

    public void AddCheckColumn(GridColumn column)
    {
      if (!checkColumns.Contains(column))
        checkColumns.Add(column);
    }

    public bool IsCheckColumn(GridColumn column)
    {
      return checkColumns.Contains(column);
    }

    /// <summary>Space on a check column's cell checks or clears the focused row, as a click does.</summary>
    public override void ShowEditorByKey(KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Space && FocusedColumn != null && checkColumns.Contains(FocusedColumn) && IsDataRow(FocusedRowHandle))
      {
        SetCellCheckState(FocusedColumn, FocusedRowHandle, IsChecked(FocusedColumn, FocusedRowHandle) ? CheckState.Unchecked : CheckState.Checked);
        return;
      }
      base.ShowEditorByKey(e);
    }

    /// <summary>How many rows have the column's check in the given state.</summary>
    public long GetCheckedCount(GridColumn column, bool isChecked)
    {
      long count = 0;
      for (int i = 0; i < DataRowCount; i++)
        if (IsChecked(column, GetRowHandle(i)) == isChecked)
          count++;
      return count;
    }

    public void SetCellCheckState(GridColumn column, int rowHandle, CheckState state)
    {
      bool isChecked = state == CheckState.Checked;
      if (IsChecked(column, rowHandle) == isChecked)
        return;
      SetRowCellValue(rowHandle, column, isChecked);
      if (CheckChanged != null)
        CheckChanged(this, new CheckChangedEventArgs(column, rowHandle, isChecked));
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      GridHitInfo hit = CalcHitInfo(e.Location);
      if (e.Button == MouseButtons.Left && hit.Column != null && checkColumns.Contains(hit.Column))
      {
        if (hit.InColumn)
        {
          ToggleHeaderCheck(hit.Column);
          return;
        }
        if (hit.InRowCell)
          SetCellCheckState(hit.Column, hit.RowHandle, IsChecked(hit.Column, hit.RowHandle) ? CheckState.Unchecked : CheckState.Checked);
      }
      base.OnMouseDown(e);
    }

    private void ToggleHeaderCheck(GridColumn column)
    {
      bool isChecked = GetCheckedCount(column, true) < DataRowCount;
      HeaderCheckToggledEventArgs args = new HeaderCheckToggledEventArgs(column, isChecked);
      if (BeforeHeaderCheckToggle != null)
        BeforeHeaderCheckToggle(this, args);
      for (int i = 0; i < DataRowCount; i++)
        SetCellCheckState(column, GetRowHandle(i), isChecked ? CheckState.Checked : CheckState.Unchecked);
      if (HeaderCheckToggled != null)
        HeaderCheckToggled(this, args);
    }

    /// <summary>Draws the check column's header anew from its rows' checks (after the rows' values changed in code).</summary>
    public void UpdateCheckStates(GridColumn column)
    {
      if (checkColumns.Contains(column))
        Invalidate();
    }

    public void UpdateAllCheckStates()
    {
      Invalidate();
    }

    private bool IsChecked(GridColumn column, int rowHandle)
    {
      object value = GetRowCellValue(rowHandle, column);
      return value is bool && (bool)value;
    }
  }
}
