/*
 * Adapts the generic object-privilege page to MySQL rules. Loading disables the whole page for
 * embedded connections. Name matching ignores case for certain object types and for tables when
 * the server reports lower-case table names. Privilege lists are chosen per object type, and views
 * are grouped with tables. The designer sets the list caption first, and the localized text then
 * replaces it.
 */
using System;

namespace ObjectPrivilegeEditors
{
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;

using Devart.Shell;

using System.Windows.Forms;

internal class ObjectPrivilegeEditorPage : DbObjectPrivilegeEditorPage
{
    public ObjectPrivilegeEditorPage()
    {
        InitializeComponent();
        InitializeLocalization();
    }

    private IContainer components = null;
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

    protected override void LoadToControlsInternal(DbObject @object)
    {
        base.LoadToControlsInternal(@object);
        // The property value is cast straight to bool, so a non-bool value would throw here.
        Enabled = !(bool)@object.ConnectionSupport.GetProperty("IsEmbedded");
    }

    protected override bool NamesEqual(string text, string name, IDbObject parentObject)
    {
        // Columns, indexes, procedures and functions always match case-insensitively. Tables match
        // that way only when ServerInformation exists and its LowerCaseTableNames flag is true.
        // For example, a table "Orders" matches "orders" only under that flag; otherwise the base
        // comparison decides.
        if (parentObject.ObjectType == "Column" || parentObject.ObjectType == "Index" || parentObject.ObjectType == "Procedure" || parentObject.ObjectType == "Function"
            || (parentObject.ObjectType == "Table" && parentObject.ServerInformation != null && (bool)parentObject.ServerInformation.GetProperty("LowerCaseTableNames")))
        {
            return string.Equals(text, name, StringComparison.OrdinalIgnoreCase);
        }
        return base.NamesEqual(text, name, parentObject);
    }

    protected override ICollection<string> GetAvailablePrivileges(string objectType, string name)
    {
        // Table privileges are computed from the server version number on every call. Routine and
        // column privileges come from fixed members.
        if (objectType == "Table")
            return MySqlSecurity.GetTablePrivileges(base.LocalObject.ConnectionSupport.ServerInformation.ServerVersionNumber);
        if (objectType == "Procedure" || objectType == "Function")
            return MySqlSecurity.RoutinePrivileges;
        if (objectType == "Column")
            return MySqlSecurity.ColumnPrivileges;
        // Database privileges come from the connection's "SecurityObject" property, cast to
        // MySqlSecurity.
        if (objectType == "Database")
            return ((MySqlSecurity)base.LocalObject.ConnectionSupport.GetProperty("SecurityObject")).DatabasePrivileges;
        // Any other type, including "View", yields null.
        return null;
    }

    protected override string GetGroup(IDbObject obj)
    {
        // Views are reported as "Table" so they share one group with tables.
        if (obj.ObjectType == "Table" || obj.ObjectType == "View")
            return "Table";
        return base.GetGroup(obj);
    }

    private void InitializeComponent()
    {
        SuspendLayout();
        lbUsers.Text = "&Objects";
        ResumeLayout(false);
    }

    private void InitializeLocalization()
    {
        lbUsers.Text = MySqlSecurityManagerRes.MySqlObjectPrivilegeEditorPage_lbUsers_Text;
    }
}
}
