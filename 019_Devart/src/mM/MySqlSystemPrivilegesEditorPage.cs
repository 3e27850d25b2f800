/*
 * Edits the system privileges of a user or role, with GRANT OPTION kept out of the grid and edited
 * through its own checkbox instead. The checkbox handler writes straight into the principal's
 * system privileges, adding or removing GRANT OPTION, then marks the page changed. The page is
 * disabled on embedded connections, and the checkbox is enabled only for users. Setting WasChanged
 * also notifies the owning editor, with a different call for users and for database roles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace mM;

internal class MySqlSystemPrivilegesEditorPage : DbPrivilegeEditorPage
{
  private DevExpress.XtraEditors.CheckEdit chkWithGrantOptions;

  public MySqlSystemPrivilegesEditorPage()
  {
    InitializeComponent();
    LocalizeComponent();
  }

  protected override void LoadToControlsInternal(DbObject dbObject)
  {
    MySqlSecurity mySqlSecurity = (MySqlSecurity)ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISecurityManager>().GetSecurityObject(dbObject.ConnectionSupport);
    // Copies the server's privilege list so removing GRANT OPTION leaves the shared list
    // unchanged.
    allPrivileges = new List<string>(mySqlSecurity.SystemPrivileges);
    allPrivileges.Remove("GRANT OPTION");
    base.LoadToControlsInternal(dbObject);
  }

  public override void UpdateControls()
  {
    base.UpdateControls();
    // The checkbox state is derived from whether GRANT OPTION is present in the current
    // privileges.
    chkWithGrantOptions.CheckState = new PrivilegeView(new PrivilegeBase("GRANT OPTION"), privileges).CheckState;
    Enabled = !(bool)base.LocalObject.ConnectionSupport.GetProperty("IsEmbedded");
    ((Control)(object)chkWithGrantOptions).Enabled = base.LocalObject.ObjectType == "User";
  }

  protected override void InitGrid()
  {
    base.InitGrid();
    // Hides the third grid column.
    dgPrivilegesView.Columns[2].Visible = false;
  }

  protected override bool PrivilegeExists(string name)
  {
    // Returns false only for GRANT OPTION, ignoring case: "grant option" gives false, "SELECT"
    // gives true.
    return string.Compare(name, "GRANT OPTION", StringComparison.OrdinalIgnoreCase) != 0;
  }

  protected override void OnHandleCreated(EventArgs e)
  {
    base.OnHandleCreated(e);
    if (WinUtils.SystemHasLargeFonts)
    {
      // With large fonts, the grid moves down 5 pixels and shrinks by 5, so its bottom edge stays
      // put.
      dgPrivileges.Top += 5;
      dgPrivileges.Height -= 5;
    }
  }

  protected override bool WasChanged
  {
    get
    {
      return base.WasChanged;
    }
    set
    {
      base.WasChanged = value;
      // Object types other than users and database roles only set the flag.
      switch (((DbSecurityEditor)(object)base.Editor).LocalObject.ObjectType)
      {
        case "User":
          ((V1B)(object)base.Editor).Q1v(((EditorPage)this).Id);
          break;
        case "DatabaseRole":
          ((i13)(object)base.Editor).M1e(((EditorPage)this).Id);
          break;
      }
    }
  }

  private void InitializeComponent()
  {
    chkWithGrantOptions = new DevExpress.XtraEditors.CheckEdit();
    SuspendLayout();
    chkWithGrantOptions.AutoSize = true;
    chkWithGrantOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left;
    chkWithGrantOptions.Location = new System.Drawing.Point(8, 8);
    chkWithGrantOptions.Name = "chkWithGrantOptions";
    chkWithGrantOptions.TabIndex = 6;
    chkWithGrantOptions.Size = new System.Drawing.Size(220, 21);
    chkWithGrantOptions.CheckedChanged += chkWithGrantOptions_CheckedChanged;
    chkWithGrantOptions.Text = "With &Grant Option";
    dgPrivileges.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    dgPrivileges.Dock = DockStyle.None;
    dgPrivileges.Location = new System.Drawing.Point(0, 36);
    dgPrivileges.Height -= 32;
    dgPrivileges.Size = new System.Drawing.Size(600, 364);
    ((System.Windows.Forms.ContainerControl)(object)this).AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
    ((System.Windows.Forms.ContainerControl)(object)this).AutoScaleMode = AutoScaleMode.Font;
    Controls.Add(chkWithGrantOptions);
    base.Name = "MySqlSystemPrivilegesEditorPage";
    ResumeLayout(performLayout: false);
  }

  private void LocalizeComponent()
  {
    ((System.Windows.Forms.Control)chkWithGrantOptions).Text = MySqlSecurityManagerRes.MySqlSystemPrivilegeEditorPage_chkWithGrantOptions_Text;
  }

  private void chkWithGrantOptions_CheckedChanged(object sender, EventArgs e)
  {
    // Skipped while loading, so the state set by UpdateControls is not written back as an edit.
    if (!base.Loading)
    {
      IDbPrincipal iDbPrincipal = (IDbPrincipal)base.LocalObject;
      if (((PrivilegeBaseCollection)privileges).IndexOf("GRANT OPTION") >= 0)
        ((PrivilegeBaseCollection)privileges).Remove((PrivilegeBase)iDbPrincipal.SystemPrivileges["GRANT OPTION"]);
      if (chkWithGrantOptions.Checked)
      {
        // A group principal gets the privilege wrapped as a group privilege.
        Privilege privilege = new Privilege("GRANT OPTION", "System", false);
        if (base.LocalObject is DbPrincipalGroup)
          privilege = new GroupPrivilege(privilege, true, false);
        ((PrivilegeBaseCollection)iDbPrincipal.SystemPrivileges).Add((PrivilegeBase)privilege);
      }
      ((PrivilegeBaseCollection)iDbPrincipal.SystemPrivileges).Sort();
      WasChanged = true;
      ((V1B)(object)base.Editor).Q1v(((EditorPage)this).Id);
    }
  }
}
