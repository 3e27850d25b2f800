/*
 * A grid page that edits a MySQL user's proxy privileges. On load, each ProxyPrivilege becomes a
 * DataTable row holding its display name, its admin flag and the privilege object itself, and the
 * combo box lists every user's full name. Grid edits flow back through RowUpdated, which parses
 * the typed text into user and host on the linked ProxyPrivilege. The Delete key removes both the
 * row and the privilege. Several editor handlers post pending cell values so that RowUpdated
 * fires. BeforeApplyChanges rejects entries with an empty proxied user and duplicate entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;
using Devart.SytaTor.UI;
using Devart.SytaTor.UI.Controls;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Controls;
using Devart.Shell;

namespace Devart.SytaTor.MySql.Security.Design
{
  internal class MySqlProxyPrivilegesEditorPage : SecurityEditorPage
  {
    private CustomGridControl gridControl;
    private CustomGridView gridView;
    private RepositoryItemComboBox riUser;
    private RepositoryItemCheckEdit repositoryItemCompare;
    /// <summary>
    /// Grid data source. The dcPrivilege column has no grid column; it only links each row to its
    /// ProxyPrivilege.
    /// </summary>
    private System.Data.DataTable dtUsers;
    private System.Data.DataColumn dcUser;
    private System.Data.DataColumn dcGrant;
    private System.Data.DataColumn dcPrivilege;
    private GridColumn gcUser;
    private GridColumn gcGrant;

    public MySqlProxyPrivilegesEditorPage()
      : base()
    {
      InitializeComponent();
      InitializeRes();
      // These names must match the FieldName values "User" and "Grant" on the grid columns;
      // otherwise the cells show nothing.
      dcUser.ColumnName = "User";
      dcGrant.ColumnName = "Grant";
      dcPrivilege.ColumnName = "Privilege";
    }

    public override string Id
    {
      get
      {
        return "PageProxyPrivileges";
      }
    }

    /// <summary>
    /// The cast is valid only while LocalObject is a MySqlUser, which LoadToControlsInternal checks
    /// before it uses this property.
    /// </summary>
    private ProxyPrivilegeCollection Privileges
    {
      get
      {
        return ((MySqlUser)LocalObject).ProxyPrivileges;
      }
    }

    protected override void LoadToControlsInternal(DbObject localObject)
    {
      // Any other object leaves the page untouched, and base loading is skipped as well.
      if (!(localObject is MySqlUser))
        return;

      base.LoadToControlsInternal(localObject);

      // The table is cleared before it is refilled, so reloading does not duplicate rows.
      dtUsers.Clear();

      foreach (ProxyPrivilege pg in Privileges)
      {
          DataRow dr = dtUsers.NewRow();
          dr[dcUser] = pg.ProxiesUserFullName;
          dr[dcGrant] = pg.AdminOption;
          // The stored object lets RowUpdated and the Delete handler find the privilege to change
          // or remove.
          dr[dcPrivilege] = pg;
          dtUsers.Rows.Add(dr);
      }

      riUser.Items.Clear();
      // The combo list is rebuilt from all users of the connection's security object.
      MySqlSecurity security = (MySqlSecurity)ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<Devart.SytaTor.ISecurityManager>().GetSecurityObject(localObject.ConnectionSupport);
      foreach (MySqlUser user in security.Users)
        riUser.Items.Add(user.FullName);
    }

    public override void BeforeApplyChanges()
    {
      base.BeforeApplyChanges();
      ProxyPrivilegeCollection list = this.Privileges;
      // This is a pairwise check. It throws on the first privilege with an empty ProxiedUser, or
      // on the first pair that ProxyPrivilege.Equals reports as equal.
      for (int i = 0; i < list.Count; i++)
      {
        ProxyPrivilege pp = list[i];

        if (String.IsNullOrEmpty(pp.ProxiedUser))
          throw new MessageException(MySqlSR.ProxyUserEmpty);

        for (int j = 0; j < list.Count; j++)
        {
          if (j != i && pp.Equals(list[j]))
            throw new MessageException(MySqlSR.DuplicateUserNames);
        }
      }
    }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridControl = new Devart.Shell.Controls.CustomGridControl();
            this.gridView = new Devart.Shell.Controls.CustomGridView();
            this.riUser = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemCompare = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.dtUsers = new System.Data.DataTable();
            this.dcUser = new System.Data.DataColumn();
            this.dcGrant = new System.Data.DataColumn();
            this.dcPrivilege = new System.Data.DataColumn();
            this.gcUser = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcGrant = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.riUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtUsers)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl
            // 
            this.gridControl.DataSource = this.dtUsers;
            this.gridControl.Location = new System.Drawing.Point(8, 8);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riUser,
            this.repositoryItemCompare});
            this.gridControl.Size = new System.Drawing.Size(480, 248);
            this.gridControl.TabIndex = 5;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            this.gridControl.LostFocus += new System.EventHandler(this.gridControl_Leave);
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // gridView
            // 
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcUser,
            this.gcGrant});
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsCustomization.AllowColumnMoving = false;
            this.gridView.OptionsCustomization.AllowColumnResizing = false;
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsCustomization.AllowSort = false;
            this.gridView.OptionsHint.ShowCellHints = false;
            this.gridView.OptionsHint.ShowColumnHeaderHints = false;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsNavigation.EnterMoveNextColumn = true;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gridView.OptionsView.ShowDetailButtons = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = true;
            this.gridView.RowUpdated += new DevExpress.XtraGrid.Views.Base.RowObjectEventHandler(gridView_RowUpdated);
            this.gridView.KeyDown += new System.Windows.Forms.KeyEventHandler(gridView_KeyDown);
            this.gridView.Click += new System.EventHandler(gridView_Click);
            // 
            // riUser
            // 
            this.riUser.AutoHeight = false;
            this.riUser.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.riUser.Name = "riUser";
            this.riUser.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.riUser.ReadOnly = false;
            this.riUser.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(riUser_CloseUp);

            // 
            // repositoryItemCompare
            // 
            this.repositoryItemCompare.Name = "repositoryItemCompare";
            this.repositoryItemCompare.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-2);
            this.repositoryItemCompare.CheckedChanged += new System.EventHandler(repositoryItemCompare_CheckedChanged);
            // 
            // dtUsers
            // 
            this.dtUsers.Columns.AddRange(new System.Data.DataColumn[] {
            this.dcUser,
            this.dcGrant,
            this.dcPrivilege});
            this.dtUsers.TableName = "Users";
            // 
            // dcUser
            // 
            this.dcUser.DataType = typeof(string);
            // 
            // dcGrant
            // 
            this.dcGrant.DataType = typeof(bool);
            this.dcGrant.DefaultValue = false;
            // 
            // dcPrivilege
            // 
            this.dcPrivilege.DataType = typeof(object);
            // 
            // gcUser
            // 
            this.gcUser.Caption = "Proxied User";
            this.gcUser.ColumnEdit = this.riUser;
            this.gcUser.FieldName = "User";
            this.gcUser.Name = "gcUser";
            this.gcUser.Visible = true;
            this.gcUser.VisibleIndex = 0;
            // 
            // gcGrant
            // 
            this.gcGrant.Caption = "With Grant Option";
            this.gcGrant.ColumnEdit = this.repositoryItemCompare;
            this.gcGrant.FieldName = "Grant";
            this.gcGrant.Name = "gcUser";
            this.gcGrant.Visible = true;
            this.gcGrant.VisibleIndex = 1;
            // 
            // MySqlProxyPrivilegesEditorPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MySqlProxyPrivilegesEditorPage";
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.gridControl});
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.riUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtUsers)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    private void InitializeRes()
    {
      this.gcUser.Caption = MySqlSecurityManagerRes.MySqlProxyPrivilegesEditorPage_gcUser_Caption;
      this.gcGrant.Caption = MySqlSecurityManagerRes.MySqlProxyPrivilegesEditorPage_gcGrant_Caption;
    }

    #region Events handling

    private void repositoryItemCompare_CheckedChanged(object sender, EventArgs e)
    {
      // PostEditor writes the checkbox value into the row, and UpdateCurrentRow commits it so that
      // RowUpdated copies the flag.
      gridView.PostEditor();
      gridView.UpdateCurrentRow();
    }

    private void riUser_CloseUp(object sender, CloseUpEventArgs e)
    {
      // BeginInvoke runs the commit as a later message, after this CloseUp handler returns.
      this.BeginInvoke(new System.Windows.Forms.MethodInvoker(OnCloseUp));
    }

    private void gridView_RowUpdated(object sender, DevExpress.XtraGrid.Views.Base.RowObjectEventArgs e)
    {
      DataRowView drv = e.Row as DataRowView;
      // Rows still being added are ignored here.
      if (drv == null || drv.IsNew) return;
      DataRow dr = drv.Row;
      ProxyPrivilege privilege = dr[dcPrivilege] as ProxyPrivilege;

      // A row added through the new-item row has no privilege yet, so an empty one is created,
      // added to the user's collection and stored in the row.
      if (privilege == null)
      {
        privilege = new ProxyPrivilege(String.Empty, String.Empty, false);
        this.Privileges.Add(privilege);

        dr[dcPrivilege] = privilege;
      }
      else
        privilege = (ProxyPrivilege)dr[dcPrivilege];

      // Blank user text leaves ProxiedUser unchanged. For a new row it stays empty, which
      // BeforeApplyChanges then rejects.
      string basedOn = dr[dcUser].ToString().Trim();
      if (!string.IsNullOrEmpty(basedOn))
      {
          // The text is read as "user@host". Without '@' the host is '%'. For example, "bob@10.%"
          // gives user "bob" and host "10.%". Any further '@' parts are joined onto the host with
          // the '@' kept.
          string[] parts = NameConverter.DoubleStringQuoteRevert(basedOn).Split('@');
          // The whole text is quote-reverted before the split. Only the user and the first host
          // part are then stripped of quotes; later parts are appended as they are.
          privilege.ProxiedUser = NameConverter.ClearStringQuotes(parts[0]);
          if (parts.Length == 1)
              privilege.ProxiedHost = "%";
          else
          {
              privilege.ProxiedHost = NameConverter.ClearStringQuotes(parts[1]);
              for (int i = 2; i < parts.Length; i++)
                  privilege.ProxiedHost += "@" + parts[i];
          }
      }
      // The flag is copied on every update, whether or not user text was present, and WasChanged
      // marks the page as modified.
      privilege.AdminOption = (bool)dr[dcGrant];
      WasChanged = true;
    }

    private void gridView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyCode == System.Windows.Forms.Keys.Delete)
      {
        // The key is marked handled, so the grid does not also act on Delete.
        e.Handled = true;

        DataRow dr = gridView.GetDataRow(gridView.FocusedRowHandle);
        // With no data row at the focused handle, nothing is removed, though the key stays
        // handled.
        if (dr == null) return;

        ProxyPrivilege privilege = dr[dcPrivilege] as ProxyPrivilege;
        // A row never committed has no privilege, so it is removed from the grid only.
        if (privilege != null)
          this.Privileges.Remove(privilege);

        gridView.DeleteRow(gridView.FocusedRowHandle);

        WasChanged = true;
      }
    }

    private void gridView_Click(object sender, EventArgs e)
    {
      // Only mouse clicks commit the current row.
      DevExpress.Utils.DXMouseEventArgs mouse = e as DevExpress.Utils.DXMouseEventArgs;
      if (mouse != null)
        gridView.UpdateCurrentRow();
    }

    private void gridControl_Leave(object sender, EventArgs e)
    {
      // On focus loss, the active editor's value is posted to the row.
      gridView.PostEditor();
    }

    private void OnCloseUp()
    {
      gridView.PostEditor();
      gridView.UpdateCurrentRow();
    }
    #endregion
  }
}
