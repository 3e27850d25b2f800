using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>The query builder dialog's preview of a query's rows (its Execute button): the first result table in a grid.</summary>
  public class QueryResultsForm : Form
  {
    private readonly DataGridView dataView = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
    private IList<DataTable> dataTables;

    public QueryResultsForm()
    {
      Text = "Query Results";
      StartPosition = FormStartPosition.CenterParent;
      Size = new System.Drawing.Size(640, 420);
      Controls.Add(dataView);
    }

    public DataGridView DataView
    {
      get { return dataView; }
    }

    /// <summary>The results; the form disposes them with itself.</summary>
    public IList<DataTable> DataTables
    {
      get { return dataTables; }
      set
      {
        dataTables = value;
        dataView.DataSource = value == null || value.Count == 0 ? null : value[0];
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && dataTables != null)
        foreach (DataTable table in dataTables)
          table.Dispose();
      base.Dispose(disposing);
    }
  }
}
