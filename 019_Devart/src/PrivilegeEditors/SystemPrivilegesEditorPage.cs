/*
 * Shows a principal's global privileges in the inherited grid and handles the grant option
 * separately through a check box. LoadToControlsInternal builds the list of available privileges
 * from the connection's security object minus "Grant Option", and PrivilegeExists hides that entry
 * from the grid, so the check box is its only control. UpdateControls derives the check state from
 * the current privilege list. Toggling the box rewrites the principal's SystemPrivileges and sets
 * WasChanged, whose setter asks the owning user or role editor to refresh this page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;

using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;
using Devart.SytaTor.MySql;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using RoleEditors;
using UserEditors;

namespace PrivilegeEditors
{
  internal class SystemPrivilegesEditorPage : DbPrivilegeEditorPage
  {
    private CheckEdit chkWithGrantOptions;

    public SystemPrivilegesEditorPage()
    {
      InitializeComponent();
      InitializeResources();
    }

    protected override void LoadToControlsInternal(DbObject localObject)
    {
      // A new list is built from the server's privilege names, so removing Grant Option below
      // leaves the security object's own collection untouched.
      allPrivileges = new System.Collections.Generic.List<string>(((MySqlSecurity)localObject.ConnectionSupport.GetProperty("SecurityObject")).SystemPrivileges);
      allPrivileges.Remove("Grant Option");
      base.LoadToControlsInternal(localObject);
    }

    public override void UpdateControls()
    {
      base.UpdateControls();
      // The box takes whatever CheckState PrivilegeView computes for Grant Option over the current
      // privileges, the same way grid rows get theirs.
      chkWithGrantOptions.CheckState = new PrivilegeView(new PrivilegeBase("Grant Option"), privileges).CheckState;

      // The whole page is disabled on embedded connections, and the grant option box can be edited
      // only for users, so roles see it read-only.
      Enabled = !(bool)LocalObject.ConnectionSupport.GetProperty("IsEmbedded");
      chkWithGrantOptions.Enabled = (LocalObject.ObjectType == "User");
    }

    protected override void InitGrid()
    {
      base.InitGrid();
      // Hides the third grid column, index 2, and leaves the others as the base grid set them.
      dgPrivilegesView.Columns[2].Visible = false;
    }

    protected override bool PrivilegeExists(string privilegeName)
    {
      // don't show Grant Option as a privilege here
      return string.Compare(privilegeName, "Grant Option", StringComparison.OrdinalIgnoreCase) != 0;
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);

      // With large system fonts the grid moves down 5 pixels and shrinks by 5, so its bottom edge
      // stays put while the check box above gets more room.
      if (WinUtils.SystemHasLargeFonts)
      {
        dgPrivileges.Top += 5;
        dgPrivileges.Height -= 5;
      }
    }

    #region Initialization
    private void InitializeComponent()
    {
      this.chkWithGrantOptions = new CheckEdit();
      this.SuspendLayout();
      // 
      // chkWithGrantOptions
      // 
      this.chkWithGrantOptions.AutoSize = true;
      this.chkWithGrantOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      this.chkWithGrantOptions.Location = new Point(8, 8);
      this.chkWithGrantOptions.Name = "chkWithGrantOptions";
      this.chkWithGrantOptions.TabIndex = 6;
      this.chkWithGrantOptions.Size = new Size(220, 21);
      this.chkWithGrantOptions.CheckedChanged += new EventHandler(chkWithGrantOptions_CheckedChanged);
      this.chkWithGrantOptions.Text = "With &Grant Option";
      // 
      // dgPrivileges
      // 
      this.dgPrivileges.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.dgPrivileges.Dock = DockStyle.None;
      this.dgPrivileges.Location = new Point(0, 36);
      this.dgPrivileges.Height -= 32;
      this.dgPrivileges.Size = new Size(600, 364);
      // 
      // MySqlSystemPrivilegesEditorPage
      // 
      this.Controls.Add(this.chkWithGrantOptions);
      this.Name = "MySqlSystemPrivilegesEditorPage";
      this.ResumeLayout(false);
    }

    private void InitializeResources()
    {
      this.chkWithGrantOptions.Text = MySqlSecurityManagerRes.MySqlSystemPrivilegeEditorPage_chkWithGrantOptions_Text;
    }
    #endregion

    #region Events
    private void chkWithGrantOptions_CheckedChanged(object sender, EventArgs e)
    {
      // Skipped while Loading, so setting the check state during UpdateControls is not recorded as
      // an edit.
      if (!Loading)
      {
        IDbPrincipal Grantor = (IDbPrincipal)LocalObject;
        // Any existing Grant Option entry is removed first, so checking adds exactly one and
        // unchecking leaves none.
        if (privileges.IndexOf("Grant Option") >= 0)
          privileges.Remove(Grantor.SystemPrivileges["Grant Option"]);

        if (chkWithGrantOptions.Checked)
        {
          Privilege Privilege = new Privilege("Grant Option", "System", false);
          // For a group principal the new privilege is wrapped in a GroupPrivilege before it is
          // added.
          if (LocalObject is DbPrincipalGroup)
            Privilege = new GroupPrivilege(Privilege, true, false);
          Grantor.SystemPrivileges.Add(Privilege);
        }
        // Re-sorted after the add or remove to keep the list ordered.
        Grantor.SystemPrivileges.Sort();

        WasChanged = true;
        ((UserEditor)Editor).UpdateEditorPageControls(Id);
      }
    }
    #endregion

    protected override bool WasChanged
    {
      get
      {
        return base.WasChanged;
      }
      set
      {
        // Besides setting the flag, the setter sends a refresh of this page to the editor type
        // that matches the object, and any other object type gets only the flag.
        base.WasChanged = value;
        switch (Editor.LocalObject.ObjectType)
        {
          case "User":
            ((UserEditor)Editor).UpdateEditorPageControls(Id);
            break;
          case "DatabaseRole":
            ((RoleEditor)Editor).UpdateEditorPageControls(Id);
            break;
        }
      }
    }
  }
}
