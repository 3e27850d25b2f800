/*
 * MySQL object-privilege page. It fills its controls through the base page, then disables itself
 * when the connection reports an embedded server. The base name comparison becomes
 * case-insensitive for columns, indexes, procedures and functions, and for tables when the server
 * reports LowerCaseTableNames. Grantable privileges are chosen by object type. Table and view
 * privileges depend on the server version number. Database privileges come from the security
 * object resolved for the local object's connection.
 */
namespace Devart.SytaTor.Security.MySql.Editors
{
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjects;
    using Devart.SytaTor.MySql;
    using Devart.SytaTor.Security;
    using Devart.SytaTor.Security.MySql;
    using Devart.SytaTor.Security.Objects;
    using Devart.Shell;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    internal class MySqlObjectPrivilegeEditorPage : DbObjectPrivilegeEditorPage
    {
        /// <summary>
        /// Holds designer-created components; it stays null unless the designer adds some, and
        /// Dispose releases it only when set.
        /// </summary>
        private IContainer components = null;

        public MySqlObjectPrivilegeEditorPage()
        {
            this.InitializeComponent();
            this.InitializeLocalization();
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

        protected override void LoadToControlsInternal(DbObject dbObject)
        {
            base.LoadToControlsInternal(dbObject);
            // This runs after the base load, so an embedded connection still gets filled controls
            // but leaves the page disabled; the unboxing cast expects GetProperty to return a
            // bool.
            this.Enabled = !(bool)dbObject.ConnectionSupport.GetProperty("IsEmbedded");
        }

        protected override bool NamesEqual(string first, string second, IDbObject dbObject)
        {
            // Example: on a server with LowerCaseTableNames true, table names "Orders" and
            // "orders" match here; with it false, or with no ServerInformation (checked before the
            // cast), the base comparison decides.
            if (dbObject.ObjectType == "Column" || dbObject.ObjectType == "Index" || dbObject.ObjectType == "Procedure" || dbObject.ObjectType == "Function" || (dbObject.ObjectType == "Table" && dbObject.ServerInformation != null && (bool)((IPropertyProvider)dbObject.ServerInformation).GetProperty("LowerCaseTableNames")))
            {
                return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
            }
            return base.NamesEqual(first, second, dbObject);
        }

        protected override ICollection<string> GetAvailablePrivileges(string objectType, string keyword)
        {
            // Each branch returns a list for one object type, and any type not named here, such as
            // "Trigger", gets null.
            if (objectType == "Table" || objectType == "View")
                return MySqlSecurity.GetTablePrivileges(this.LocalObject.ConnectionSupport.ServerInformation.ServerVersionNumber);
            else if (objectType == "Procedure" || objectType == "Function")
                return MySqlSecurity.RoutinePrivileges;
            else if (objectType == "Column")
                return MySqlSecurity.ColumnPrivileges;
            else if (objectType == "Database")
            {
                // Database privileges are read from the security object for the current connection
                // rather than from a static list, so they can differ per server.
                MySqlSecurity security = (MySqlSecurity)ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISecurityManager>().GetSecurityObject(this.LocalObject.ConnectionSupport);
                return security.DatabasePrivileges;
            }
            return null;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // lbUsers
            // 
            this.lbUsers.Text = "&Objects";
            // 
            // MySqlObjectPrivilegeEditorPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MySqlObjectPrivilegeEditorPage";
            this.ResumeLayout(false);
        }

        private void InitializeLocalization()
        {
            this.lbUsers.Text = MySqlSecurityManagerRes.MySqlObjectPrivilegeEditorPage_lbUsers_Text;
        }
    }
}
