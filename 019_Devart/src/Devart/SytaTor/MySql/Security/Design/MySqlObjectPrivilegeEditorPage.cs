/*
 * A MySQL object privilege page that adds MySQL rules to the shared object privilege editor. It
 * disables itself on embedded connections. It compares names case-insensitively for certain object
 * types. It supplies the list of privileges that can be granted on each object type, and for
 * tables that list depends on the server version.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security.MySql;
using Devart.SytaTor.Security;
using Devart.SytaTor.DbObjects;
using Devart.Shell;

namespace Devart.SytaTor.MySql.Security.Design
{
  internal class MySqlObjectPrivilegeEditorPage : DbObjectPrivilegeEditorPage
  {
    private IContainer components = null;

    public MySqlObjectPrivilegeEditorPage()
      :base()
    {
        InitializeComponent();
        // InitializeRes runs after InitializeComponent, so the resource text replaces the literal
        // label text set by the designer.
        InitializeRes();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    protected override void LoadToControlsInternal(DbObject localObject)
    {
      base.LoadToControlsInternal(localObject);
      // The page is disabled whenever the connection reports itself as embedded. The cast requires
      // the "IsEmbedded" property to yield a boolean.
      Enabled = !(bool)localObject.ConnectionSupport.GetProperty("IsEmbedded");
    }

    protected override bool NamesEqual(string x, string y, IDbObject dbObject)
    {
      // Columns, indexes, procedures and functions always match case-insensitively. Tables match
      // that way only when server information exists and LowerCaseTableNames is true. For example,
      // tables "Orders" and "orders" are equal only on such a server; otherwise the base
      // comparison decides.
      if (dbObject.ObjectType == "Column"
        || dbObject.ObjectType == "Index"
        || dbObject.ObjectType == "Procedure"
        || dbObject.ObjectType == "Function"
        || (dbObject.ObjectType == "Table" && dbObject.ServerInformation != null && (bool)dbObject.ServerInformation.GetProperty("LowerCaseTableNames")))
          return string.Equals(x, y, System.StringComparison.OrdinalIgnoreCase);

      return base.NamesEqual(x, y, dbObject);
    }

    protected override ICollection<string> GetAvailablePrivileges(string type, string metaType)
    {
      // Table and view privileges vary with the server version number, while routine and column
      // privileges are fixed lists.
      if (type == "Table" || type == "View")
        return MySqlSecurity.GetTablePrivileges(LocalObject.ConnectionSupport.ServerInformation.ServerVersionNumber);
      else if (type == "Procedure" || type == "Function")
        return MySqlSecurity.RoutinePrivileges;
      else if (type == "Column")
        return MySqlSecurity.ColumnPrivileges;
      else if (type == "Database")
      {
        // Database privileges come from the security object resolved for this connection through
        // the MySQL provider's container.
        MySqlSecurity security = (MySqlSecurity)ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<Devart.SytaTor.ISecurityManager>().GetSecurityObject(LocalObject.ConnectionSupport);
        return security.DatabasePrivileges;
      }
      // Any other type, for example "Index", gets null.
      return null;
    }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // lbUsers
            // 
            lbUsers.Text = "&Objects";
            // 
            // MySqlObjectPrivilegeEditorPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MySqlObjectPrivilegeEditorPage";
            this.ResumeLayout(false);

        }
    #endregion

    private void InitializeRes()
    {
      lbUsers.Text = MySqlSecurityManagerRes.MySqlObjectPrivilegeEditorPage_lbUsers_Text;
    }
  }
}
