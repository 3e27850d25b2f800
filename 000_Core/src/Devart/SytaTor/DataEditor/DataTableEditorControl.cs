using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.DataEditor
{
  /// <summary>
  /// The data view service's editor of one table (the summary window's Data panel): the Data
  /// view's read-only grid under a toolbar. Its rows come from the table it is given, so it has no
  /// edits to check and nothing of its own to refresh; it searches as one target, itself.
  /// </summary>
  public class DataTableEditorControl : ToolWindowControlWithToolbar, IDataTableEditor, ITextSearchProvider
  {
    private readonly DataViewControl view = new DataViewControl();
    private DataTable table;

    public DataTableEditorControl()
    {
      view.Dock = DockStyle.Fill;
      Controls.Add(view);
      view.BringToFront();
    }

    public void ViewData(DataTable table)
    {
      this.table = table;
      view.ViewData(new[] { table });
      UpdateControls();
    }

    public void Clear()
    {
      table = null;
      view.Clear();
      UpdateControls();
    }

    public void CheckChanges()
    {
    }

    public void StartRefreshData()
    {
    }

    public void StopRefreshData()
    {
    }

    public bool IsRefreshing
    {
      get { return false; }
    }

    protected override void UpdateControls()
    {
      base.UpdateControls();
      OnControlsUpdated();
    }

    public int ItemCount
    {
      get { return table == null ? 0 : 1; }
    }

    public ITextSearchProvider NextTarget
    {
      get { return null; }
    }

    public ITextSearchProvider SearchTarget
    {
      get { return table == null ? null : this; }
    }

    public ITextSearchProvider GetSearchTargetByName(string targetName)
    {
      return SearchTarget;
    }

    public void SetSearchFilter(string filter)
    {
      if (table == null)
        return;
      string pattern = (filter ?? string.Empty).Replace("'", "''").Replace("[", "[[]").Replace("*", "[*]").Replace("%", "[%]");
      table.DefaultView.RowFilter = string.IsNullOrEmpty(filter) ? string.Empty : string.Join(" OR ", table.Columns.Cast<DataColumn>()
        .Select(column => string.Format("Convert([{0}], 'System.String') LIKE '%{1}%'", column.ColumnName.Replace("]", "\\]"), pattern)));
    }
  }
}
