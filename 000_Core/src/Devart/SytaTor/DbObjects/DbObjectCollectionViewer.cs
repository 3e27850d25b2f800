using System;
using System.Data;
using System.Windows.Forms;
using Devart.Shell.Common;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A grid of the objects of a collection (the security manager's users or roles): a row an object, its name and the
  /// object first, then the columns that a provider's viewer adds to dtDbObjects and fills in GetDbObjectRow.
  /// </summary>
  public class DbObjectCollectionViewer : UserControl, IDbObjectCollectionViewer
  {
    protected DataTable dtDbObjects = new DataTable("DbObjects");
    private readonly DataGridView grid = new DataGridView();

    public DbObjectCollectionViewer()
    {
      dtDbObjects.Columns.Add("Name", typeof(string));
      dtDbObjects.Columns.Add("Object", typeof(object));
      HelpKeyword = CommonHelpKeywords.TopicNotFound;
      grid.Dock = DockStyle.Fill;
      grid.ReadOnly = true;
      grid.AllowUserToAddRows = false;
      grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      grid.MultiSelect = false;
      grid.SelectionChanged += (sender, e) => OnEvent(SelectionChanged);
      grid.CellDoubleClick += (sender, e) => { if (e.RowIndex >= 0) OnEvent(ObjectSelected); };
      Controls.Add(grid);
    }

    public string HelpKeyword { get; set; }

    public event EventHandler SelectionChanged;

    public event EventHandler ObjectSelected;

    public object SelectedObject
    {
      get
      {
        DataGridViewRow row = grid.CurrentRow;
        DataRowView item = row == null ? null : row.DataBoundItem as DataRowView;
        return item == null ? null : item.Row["Object"];
      }
    }

    /// <summary>Binds the grid to the table once the viewer's columns are added; the object column stays hidden.</summary>
    protected virtual void InitializeControl()
    {
      grid.DataSource = dtDbObjects;
      if (grid.Columns.Contains("Object"))
        grid.Columns["Object"].Visible = false;
      foreach (DataColumn column in dtDbObjects.Columns)
        if (grid.Columns.Contains(column.ColumnName))
          grid.Columns[column.ColumnName].HeaderText = column.Caption;
    }

    /// <summary>The values of an object's row in column order; null leaves the object out.</summary>
    protected virtual object[] GetDbObjectRow(DbObject dbObject)
    {
      return new object[] { dbObject.Name, dbObject };
    }

    public void Reload(IDbObjectCollection collection)
    {
      if (grid.DataSource == null)
        InitializeControl();
      dtDbObjects.BeginLoadData();
      try
      {
        dtDbObjects.Rows.Clear();
        if (collection != null)
          foreach (object item in collection)
          {
            DbObject dbObject = item as DbObject;
            object[] values = dbObject == null ? null : GetDbObjectRow(dbObject);
            if (values != null)
              dtDbObjects.Rows.Add(values);
          }
      }
      finally
      {
        dtDbObjects.EndLoadData();
      }
    }

    private void OnEvent(EventHandler handler)
    {
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
