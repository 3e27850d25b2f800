/*
 * Holds fixed identifiers and one provider adapter for the package. EditorGuids supplies the
 * package, tool window, command set, editor type and designer GUIDs, and KeyboardAccelerator reads
 * its command set and editor type values. SqlServerOleDbSupport is a lazily created single
 * instance that turns a SQL Server connection string into an OLE DB one and overrides
 * CreateParameter to return SqlParameter instances. ComponentNames pairs ten kind strings with
 * editor GUIDs of matching names.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using Devart.Data.SqlServer;

internal class EditorGuids
{
    public const string PackageGuidText = "46A43138-9568-49C8-BC10-1AA24EF27888";//must be the same string as
    //PackageGuid

    public static readonly Guid ToolWindowGuid = new Guid("39E9E59C-8300-4c33-8891-EC7769533530");
    /// <summary>
    /// KeyboardAccelerator puts this in cmdSetId on key-down, and its cmdid constants are IDs
    /// within this set.
    /// </summary>
    public static readonly Guid CommandSetGuid = new Guid("C64BC9B6-C3EC-4dfa-81CA-50F88271BB0F");
    /// <summary>
    /// KeyboardAccelerator.GetEditorTypeGuid returns this for every document window.
    /// </summary>
    public static readonly Guid EditorTypeGuid = new Guid("0BB3D7C1-82F9-49b0-8EAA-04DF75EA98C6");
    public static readonly Guid PackageGuid = new Guid("46A43138-9568-49C8-BC10-1AA24EF27888");
    public static readonly Guid DesignerGuid = new Guid("D6602837-2E83-49C3-AD9A-3A62985EBEAD");
}

internal class SqlServerOleDbSupport : Devart.SytaTor.AdoNetProviderSupport
{
    static SqlServerOleDbSupport _instance;

    public static SqlServerOleDbSupport Instance
    {
        get
        {
            // The instance is created on first access, and the same object is returned after that.
            // Because the constructor is private, this property is the only way to get one.
            if (_instance == null)
            {
                _instance = new SqlServerOleDbSupport();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Registers one components source with the base class: the first string is the provider
    /// technology assembly and the second is the ADO.NET components assembly.
    /// </summary>
    SqlServerOleDbSupport()
    {
        string providerTechnologyDll = "System.Data";            
        string adoNetComponentsDll = "System.Data.OleDb.OleDb";
        AddComponentsSource(providerTechnologyDll, adoNetComponentsDll);
    }

    /// <summary>
    /// Parses the input with SqlConnectionStringBuilder and rebuilds it with only the data source
    /// and credentials, each pair ending in ';', while AppendKeyValuePair quotes values when
    /// needed. Example: "Data Source=srv;User ID=u;Password=p" becomes "Provider=SQLOLEDB;Data
    /// Source=srv;User ID=u;Password=p;". Other keys, such as a database name, are not carried
    /// over.
    /// </summary>
    public override string ConvertConnectionString(string connectionString)
    {
        StringBuilder builder = new StringBuilder();

        SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connectionString);

        builder.Append("Provider=").Append("SQLOLEDB").Append(';');
        if (!string.IsNullOrEmpty(sqlConnectionStringBuilder.DataSource))
        {
            DbConnectionStringBuilder.AppendKeyValuePair(builder, "Data Source", sqlConnectionStringBuilder.DataSource);
            builder.Append(';');
        }

        // Integrated security takes precedence: when it is on, the user ID and password are
        // dropped even if present. Empty credential values are left out in either case.
        if (sqlConnectionStringBuilder.IntegratedSecurity)
            builder.Append("Integrated Security=SSPI;");
        else
        {
            if (!string.IsNullOrEmpty(sqlConnectionStringBuilder.UserID))
            {
                DbConnectionStringBuilder.AppendKeyValuePair(builder, "User ID", sqlConnectionStringBuilder.UserID);
                builder.Append(';');
            }
            if (!string.IsNullOrEmpty(sqlConnectionStringBuilder.Password))
            {
                DbConnectionStringBuilder.AppendKeyValuePair(builder, "Password", sqlConnectionStringBuilder.Password);
                builder.Append(';');
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Parameters for this provider are SqlParameter objects from Devart.Data.SqlServer, not OLE DB
    /// parameter types.
    /// </summary>
    protected override IDbDataParameter CreateParameter()
    {
        return new SqlParameter();
    }
}

/// <summary>
/// Each kind string has a GUID field with the matching prefix, such as TableKind and
/// TableEditorGuid, so a new kind needs both.
/// </summary>
internal static class ComponentNames
{
    public const string SqlKind = "Sql";
    public const string QueryKind = "Query";
    public const string ProfilerKind = "Profiler";
    public const string CodeKind = "Code";
    public const string TableKind = "Table";
    public const string CodeObjectKind = "CodeObject";

    public const string CompareKind = "Compare";
    public const string DataReportKind = "DataReport";
    public const string MasterDetailKind = "MasterDetail";
    public const string DataKind = "Data";


    public static readonly Guid SqlEditorGuid = new Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");
    public static readonly Guid QueryEditorGuid = new Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");

    public static readonly Guid ProfilerEditorGuid = new Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");
    public static readonly Guid CodeEditorGuid = new Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");

    public static readonly Guid TableEditorGuid = new Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");
    public static readonly Guid CodeObjectEditorGuid = new Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");

    public static readonly Guid CompareEditorGuid = new Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");
    public static readonly Guid DataReportEditorGuid = new Guid("{355558BD-8824-40ef-BFF8-4F7D4808DD9A}");

    public static readonly Guid MasterDetailEditorGuid = new Guid("{49133594-2C89-41f6-92B4-77710F2529C4}");
    public static readonly Guid DataEditorGuid = new Guid("{EC8D7C31-CC69-40D8-B86A-B00448D02C21}");
}
