using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.SytaTor.DataEditor
{
  /// <summary>
  /// A document's Data view: a read-only grid of the first result set of an execution, or of the rows a reader gives
  /// when the view is the executor's data consumer. It keeps no page (all rows are shown) and no changes to save.
  /// </summary>
  public class DataViewControl : UserControl, IDataView, IDocumentViewControl, IConnectable, IDataAwarable
  {
    private readonly GridControl grid = new GridControl();
    private readonly GridView view;

    public DataViewControl()
    {
      view = new GridView(grid);
      view.OptionsBehavior.Editable = false;
      grid.MainView = view;
      grid.Name = "grid";
      grid.Dock = DockStyle.Fill;
      Controls.Add(grid);
    }

    public bool IsTextMode { get; set; }

    public bool PaginalMode
    {
      get { return false; }
    }

    public int PageLength
    {
      get { return 0; }
    }

    public bool WaitingForExternalData { get; set; }

    public bool IsRefreshing
    {
      get { return false; }
    }

    public bool CanManagePaginalOptions { get; set; }

    public IDataConnectionSupport ConnectionSupport { get; set; }

    public DataTable DataTable
    {
      get { return grid.DataSource as DataTable; }
      set { grid.DataSource = value; }
    }

    public void NavigateTo(string columnName, int location)
    {
      view.FocusedColumn = view.Columns[columnName];
    }

    /// <summary>Shows the first result set that is not empty of a statement (a statement with no result set gives null).</summary>
    public void ViewData(IList<DataTable> tables)
    {
      WaitingForExternalData = false;
      foreach (DataTable table in tables)
        if (table != null)
        {
          grid.DataSource = table;
          return;
        }
    }

    public void Clear()
    {
      grid.DataSource = null;
    }

    public void EndEdit()
    {
      view.PostEditor();
    }

    public void CheckChanges()
    {
    }

    public void BeginConsume()
    {
      Clear();
    }

    public int AcceptReader(object executor, IDataReader reader)
    {
      var table = new DataTable();
      table.Load(reader);
      if (InvokeRequired)
        Invoke(new Action(() => grid.DataSource = table));
      else
        grid.DataSource = table;
      return table.Rows.Count;
    }

    public void EndConsume()
    {
    }

    public IDocument Document { get; set; }

    public IDocumentView DocumentView
    {
      get { return Document != null ? Document.Views["Data"] : null; }
    }

    public bool HasDataToSerialize
    {
      get { return false; }
    }

    public bool Modified { get; set; }

    public event EventHandler Changed { add { } remove { } }

    public void LoadFromXml(XmlReader reader)
    {
    }

    public void SaveToXml(XmlWriter writer, bool isUndo = false)
    {
    }

    public bool AllowChangeConnection
    {
      get { return false; }
    }

    public bool ConnectOnActivate { get; set; }

    public Guid Provider
    {
      get { return ConnectionSupport != null ? ConnectionSupport.Provider : Guid.Empty; }
    }
  }
}
