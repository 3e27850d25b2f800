using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A server login (Windows or SQL Server authentication) with its default database.</summary>
  public class SqlServerLogin : SqlDbObject
  {
    public SqlServerLogin(IIocContainer container, string name, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, null, null, connectionSupport, serverInformation)
    {
      ObjectType = "Login";
    }

    public bool IsWindowsLogin { get; set; }
    public string DefaultDatabase { get; set; }
    public string Password { get; set; }

    public override string GetDdlText(IOptionGroup options)
    {
      string with = string.IsNullOrEmpty(DefaultDatabase) ? string.Empty : "DEFAULT_DATABASE = " + QuoteName(DefaultDatabase);
      if (IsWindowsLogin)
        return "CREATE LOGIN " + QuoteName(Name) + " FROM WINDOWS" + (with.Length > 0 ? " WITH " + with : string.Empty);
      return "CREATE LOGIN " + QuoteName(Name) + " WITH PASSWORD = " + QuoteString(Password) + (with.Length > 0 ? ", " + with : string.Empty);
    }

    public override string GetAlterText(IDbObject originalObject, IOptionGroup options)
    {
      var old = (SqlServerLogin)originalObject;
      string alter = old.Name != Name ? "NAME = " + QuoteName(Name) : string.Empty;
      if (old.DefaultDatabase != DefaultDatabase && !string.IsNullOrEmpty(DefaultDatabase))
        alter += (alter.Length > 0 ? ", " : string.Empty) + "DEFAULT_DATABASE = " + QuoteName(DefaultDatabase);
      return alter.Length == 0 ? string.Empty : "ALTER LOGIN " + QuoteName(old.Name) + " WITH " + alter;
    }

    public override string GetRenameText(string newName)
    {
      return "ALTER LOGIN " + QuoteName(Name) + " WITH NAME = " + QuoteName(newName);
    }
  }
}
