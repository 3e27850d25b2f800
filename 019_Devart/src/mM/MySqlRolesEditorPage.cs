/*
 * Builds the page that picks which roles are granted to the loaded user or role and which of them
 * are default roles. On load it refreshes the server's role list over a locked connection and
 * turns every other role into a candidate name, then lets the base page fill the grid. Each grid
 * row carries the role name, its privilege view, an admin-option view and a fourth cell for the
 * extra "Default" check column. Focusing a row publishes the matching role as the selected
 * database object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.MySql;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;
using Devart.Shell;
using Devart.Shell.Controls;

namespace mM;

internal class MySqlRolesEditorPage : DbPrivilegeEditorPage
{
  /// <summary>
  /// Grid lookups use this resource string as the column key, so it must equal the name
  /// LocalizeComponent gives colDefault.
  /// </summary>
  private static string defaultColumnName = MySqlSecurityManagerRes.MySqlRolesEditorPage_colDefault_ColumnName;

  private DataColumn colDefault;

  public override string Id => "PageRoles";

  public override bool CanSelectObjects => true;

  public override object SelectedObject
  {
    get
    {
      // Cell 0 holds the role name written by GetPrivilegeRow, so it can be looked up directly in
      // the role collection.
      DataRow dataRow = dgPrivilegesView.GetDataRow(dgPrivilegesView.FocusedRowHandle);
      if (dataRow != null)
      {
        IDbObject dbObject = GetDbObject();
        MySqlSecurity mySqlSecurity = (MySqlSecurity)ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISecurityManager>().GetSecurityObject(dbObject.ConnectionSupport);
        int num = mySqlSecurity.Roles.IndexOf(dataRow[0].ToString());
        // A name not found among the roles falls through to the base page's selection.
        if (num >= 0)
          return mySqlSecurity.Roles[num];
      }
      return base.SelectedObject;
    }
  }

  public MySqlRolesEditorPage()
  {
    InitializeComponent();
    LocalizeComponent();
  }

  protected override void LoadToControlsInternal(DbObject dbObject)
  {
    // The candidate list is reused between loads and cleared so earlier roles are not kept.
    if (allPrivileges == null)
      allPrivileges = new List<string>();
    else
      allPrivileges.Clear();
    IDataConnectionSupport connectionSupport = dbObject.ConnectionSupport;
    IIocContainer container = ServiceManager.GetContainer(connectionSupport.Provider);
    MySqlSecurity mySqlSecurity = (MySqlSecurity)container.Resolve<ISecurityManager>().GetSecurityObject(connectionSupport);
    // The connection stays locked only while the roles are re-read, and the finally block releases
    // it even if that read throws.
    IDbConnectionExtension dbConnectionExtension = connectionSupport.LockConnection(container.Resolve<LockConnectionContext>().SetDatabase(connectionSupport));
    try
    {
      using IDbCommandExtension dbCommandExtension = connectionSupport.CreateCommand(string.Empty);
      dbCommandExtension.Connection = dbConnectionExtension;
      mySqlSecurity.Roles.CreateChildren((System.Collections.IList)null, dbCommandExtension, false, dbObject.SchemaType, System.Threading.CancellationToken.None);
    }
    finally
    {
      connectionSupport.UnlockConnection(dbConnectionExtension);
    }
    foreach (MySqlRole item in (System.Collections.CollectionBase)mySqlSecurity.Roles)
    {
      // The object being edited is skipped, so a role is never offered to itself.
      if (dbObject.FullName != ((DbObject)item).FullName)
      {
        // Roles with a host are listed as name@host; for example role "dev" with host "%" becomes
        // "dev@%".
        if (string.IsNullOrEmpty(((MySqlPrincipal)item).Host))
          allPrivileges.Add(((DbObject)item).Name);
        else
          allPrivileges.Add(string.Format("{0}@{1}", (object)((DbObject)item).Name, (object)((MySqlPrincipal)item).Host));
      }
    }
    base.LoadToControlsInternal(dbObject);
    // The Default column shows only when an object is loaded and the server supports several
    // default roles or the object is not a database role.
    dgPrivilegesView.Columns[defaultColumnName].Visible = LocalObject != null && (((IPropertyProvider)LocalObject.ServerInformation).IsPropertySupported("SupportsMultipleDefaultRoles") || LocalObject.ObjectType != "DatabaseRole");
  }

  protected override void InitGrid()
  {
    base.InitGrid();
    dgPrivilegesView.Columns[defaultColumnName].Width = 82;
    dgPrivilegesView.Columns[defaultColumnName].ColumnEdit = (RepositoryItem)(object)chkSelectOption;
    // Servers with this property get a plain per-row check column, and others get a group check
    // column.
    if (((IPropertyProvider)GetDbObject().ServerInformation).IsPropertySupported("SupportsUserAssignmentTo"))
      dgPrivilegesView.AddCheckColumn(dgPrivilegesView.Columns[defaultColumnName]);
    else
      dgPrivilegesView.AddGroupCheckColumn(dgPrivilegesView.Columns[defaultColumnName]);
    dgPrivilegesView.Columns[defaultColumnName].OptionsColumn.ShowCaption = true;
    dgPrivilegesView.Columns[defaultColumnName].Caption = MySqlSecurityManagerRes.MySqlRolesEditorPage_colDefault_ColumnName;
    ((BaseRepositoryItemCheckEdit)(RepositoryItemCheckEdit)(object)dgPrivilegesView.Columns[defaultColumnName].RealColumnEdit).GlyphAlignment = DevExpress.Utils.HorzAlignment.Near;
  }

  protected override void OnPrivilegeGroupChanged()
  {
    // Points the page at the principal's role grants, or at an empty collection when the loaded
    // object is not a MySQL principal.
    privileges = ((LocalObject as IMySqlPrincipal)?.RolePrivileges ?? new PrivilegeCollection());
  }

  protected override object[] GetPrivilegeRow(PrivilegeView view, bool isNew)
  {
    bool num = ((IPropertyProvider)GetDbObject().ServerInformation).IsPropertySupported("SupportsUserAssignmentTo");
    // The cell order must match the grid columns, because SelectedObject reads the name from cell
    // 0.
    object[] array = new object[4];
    array[0] = view.Privilege.Name;
    array[1] = view;
    PrivilegeCollection privileges = this.privileges;
    array[2] = new PrivilegeAdminView(view.Privilege, privileges);
    PrivilegeCollection privileges2 = this.privileges;
    array[3] = new xfy(view.Privilege, privileges2, num);
    return array;
  }

  protected override PrivilegeView CreatePrivilege(string name)
  {
    int num = privileges.IndexOf(name);
    // A role not yet granted gets a new privilege with no grantor and both flags off.
    Privilege privilege = ((num < 0) ? new Privilege(name, string.Empty, false, false) : privileges[num]);
    PrivilegeView privilegeView = new PrivilegeView(privilege, privileges);
    if (LocalObject is IMySqlPrincipal iMySqlPrincipal)
    {
      // The row is checked exactly when the principal's role grants contain this name.
      privilegeView.CheckState = ((PrivilegeBaseCollection)iMySqlPrincipal.RolePrivileges).IndexOf(name) >= 0 ? CheckState.Checked : CheckState.Unchecked;
    }
    return privilegeView;
  }

  private void dgPrivilegesView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
  {
    IDbObject dbObject;
    // Publishes only while the grid has focus, so row moves made while the user is elsewhere do
    // not change the shared selection.
    if (dgPrivileges.ContainsFocus && (dbObject = ((EditorPage)this).SelectedObject as IDbObject) != null)
    {
      ServiceManager.Events.GetEvent<SecurityManagerSelectedDbObjectChanged>().Publish(new Devart.Shell.EventArgs<IDbObject>(dbObject));
    }
  }

  private void dgPrivilegesView_GotFocus(object sender, EventArgs e)
  {
    if (((EditorPage)this).SelectedObject is IDbObject dbObject)
    {
      ServiceManager.Events.GetEvent<SecurityManagerSelectedDbObjectChanged>().Publish(new Devart.Shell.EventArgs<IDbObject>(dbObject));
    }
  }

  protected override void DgPrivilegesView_GroupCheckToggled(object sender, GroupCheckToggledEventArgs e)
  {
    base.DgPrivilegesView_GroupCheckToggled(sender, e);
    // After a group toggle, the Default checkboxes are refreshed so they follow the changed
    // grants.
    dgPrivilegesView.UpdateCheckStates(dgPrivilegesView.Columns[defaultColumnName]);
  }

  private void InitializeComponent()
  {
    colDefault = new DataColumn();
    ((System.ComponentModel.ISupportInitialize)dtPrivileges).BeginInit();
    SuspendLayout();
    dgPrivileges.Location = new System.Drawing.Point(8, 8);
    dgPrivileges.Size = new System.Drawing.Size(584, 384);
    ((ColumnView)dgPrivilegesView).FocusedRowChanged += dgPrivilegesView_FocusedRowChanged;
    ((BaseView)dgPrivilegesView).GotFocus += dgPrivilegesView_GotFocus;
    dtPrivileges.Columns.AddRange(new DataColumn[1] { colDefault });
    colDefault.ColumnName = "Default";
    colDefault.DataType = typeof(Devart.Shell.Controls.ICheckable);
    ((System.Windows.Forms.ContainerControl)(object)this).AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
    ((System.Windows.Forms.ContainerControl)(object)this).AutoScaleMode = AutoScaleMode.Font;
    base.Name = "MySqlRolesEditorPage";
    base.Size = new System.Drawing.Size(600, 400);
    ((System.ComponentModel.ISupportInitialize)dtPrivileges).EndInit();
    ResumeLayout(performLayout: false);
  }

  private void LocalizeComponent()
  {
    // Renames the column after InitializeComponent so its name matches defaultColumnName.
    colDefault.ColumnName = MySqlSecurityManagerRes.MySqlRolesEditorPage_colDefault_ColumnName;
  }
}
