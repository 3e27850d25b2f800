using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Security
{
  /// <summary>
  /// A security editor page that lists privileges in a grid, one row a privilege: its name, whether
  /// the principal holds it and whether it holds it with the grant option. A page names the rows
  /// (allPrivileges) and makes each row's view (CreatePrivilege); checking a row sets the view's state.
  /// </summary>
  public abstract class DbPrivilegeEditorPage : SecurityEditorPage
  {
    protected GridControl dgPrivileges;
    protected GridView dgPrivilegesView;
    protected DataTable dtPrivileges;
    protected IList<string> allPrivileges = new List<string>();
    protected PrivilegeCollection privileges;
    private readonly List<PrivilegeView> views = new List<PrivilegeView>();
    private bool gridInitialized;
    private bool updating;

    protected DbPrivilegeEditorPage()
    {
      dtPrivileges = new DataTable();
      dtPrivileges.Columns.Add("Name", typeof(string));
      dtPrivileges.Columns.Add("Granted", typeof(bool));
      dtPrivileges.Columns.Add("WithGrantOption", typeof(bool));
      dgPrivileges = new GridControl();
      dgPrivilegesView = new GridView(dgPrivileges);
      dgPrivileges.MainView = dgPrivilegesView;
      dgPrivileges.Name = "dgPrivileges";
      dgPrivileges.Dock = DockStyle.Fill;
      dgPrivileges.DataSource = dtPrivileges;
      dgPrivilegesView.CellValueChanged += OnCellValueChanged;
      Controls.Add(dgPrivileges);
    }

    /// <summary>The principal's privileges that the rows stand for.</summary>
    protected virtual void OnPrivilegeGroupChanged()
    {
      IDbPrincipal principal = LocalObject as IDbPrincipal;
      privileges = principal != null ? principal.SystemPrivileges : new PrivilegeCollection();
    }

    protected override void LoadToControlsInternal(DbObject obj)
    {
      OnPrivilegeGroupChanged();
      views.Clear();
      dtPrivileges.Rows.Clear();
      foreach (string name in allPrivileges)
      {
        if (!PrivilegeExists(name))
          continue;
        PrivilegeView view = CreatePrivilege(name);
        views.Add(view);
        dtPrivileges.Rows.Add(GetPrivilegeRow(view, true));
      }
      if (!gridInitialized)
      {
        gridInitialized = true;
        InitGrid();
      }
      UpdateControls();
    }

    /// <summary>Sets up the grid's columns once its rows are there.</summary>
    protected virtual void InitGrid()
    {
      dgPrivilegesView.PopulateColumns(dtPrivileges);
      dgPrivilegesView.Columns[0].OptionsColumn.AllowEdit = false;
    }

    protected virtual bool PrivilegeExists(string privilegeName)
    {
      return true;
    }

    protected virtual PrivilegeView CreatePrivilege(string privilegeName)
    {
      int index = privileges.IndexOf(privilegeName);
      return new PrivilegeView(index < 0 ? new Privilege(privilegeName, "System", false) : privileges[index], privileges);
    }

    protected virtual object[] GetPrivilegeRow(PrivilegeView view, bool isNew)
    {
      Privilege held = privileges == null ? null : privileges[view.Privilege.Name] as Privilege;
      return new object[] { view.Privilege.Name, view.CheckState == CheckState.Checked, held != null && held.WithGrantOption };
    }

    /// <summary>Shows each row's state as its view gives it.</summary>
    public override void UpdateControls()
    {
      updating = true;
      try
      {
        for (int i = 0; i < views.Count; i++)
          dtPrivileges.Rows[i].ItemArray = GetPrivilegeRow(views[i], false);
      }
      finally
      {
        updating = false;
      }
      base.UpdateControls();
    }

    private void OnCellValueChanged(object sender, CellValueChangedEventArgs e)
    {
      if (updating || Loading)
        return;
      int row = dgPrivilegesView.GetDataSourceRowIndex(e.RowHandle);
      if (row < 0 || row >= views.Count)
        return;
      PrivilegeView view = views[row];
      int column = dtPrivileges.Columns.IndexOf(e.Column.FieldName);
      if (column == 1)
        view.CheckState = true.Equals(e.Value) ? CheckState.Checked : CheckState.Unchecked;
      else if (column == 2)
      {
        Privilege held = privileges[view.Privilege.Name] as Privilege;
        if (held != null)
          held.WithGrantOption = true.Equals(e.Value);
      }
      else
        return;
      WasChanged = true;
      UpdateControls();
    }
  }
}
