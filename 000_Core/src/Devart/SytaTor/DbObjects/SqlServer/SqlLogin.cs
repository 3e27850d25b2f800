using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A login of the server as the explorer and the copy database wizard read it: its kind and whether it is enabled.</summary>
  public class SqlLogin : SqlServerLogin
  {
    public SqlLogin(IIocContainer container, string name, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, connectionSupport, serverInformation)
    {
      IsEnabled = true;
    }

    public SqlLoginType LoginType
    {
      get { return IsWindowsLogin ? (loginType == SqlLoginType.WindowsGroup ? SqlLoginType.WindowsGroup : SqlLoginType.WindowsUser) : SqlLoginType.SqlLogin; }
      set { loginType = value; IsWindowsLogin = value != SqlLoginType.SqlLogin; }
    }

    private SqlLoginType loginType;

    public bool IsEnabled { get; set; }

    /// <summary>Marks the groups as read; the login's properties are those its reader set.</summary>
    public bool Describe(string[] groups, bool force, IOptionGroup options)
    {
      foreach (string group in groups)
        SetGroupDescribed(group, true);
      return true;
    }

    public override string GetDdlText(IOptionGroup options)
    {
      string ddl = base.GetDdlText(options);
      return IsEnabled ? ddl : ddl + "\r\nALTER LOGIN " + QuoteName(Name) + " DISABLE";
    }

    public override string GetAlterText(IDbObject originalObject, IOptionGroup options)
    {
      string alter = base.GetAlterText(originalObject, options);
      var old = originalObject as SqlLogin;
      if (old != null && old.IsEnabled != IsEnabled)
        alter += (alter.Length > 0 ? "\r\n" : string.Empty) + "ALTER LOGIN " + QuoteName(Name) + (IsEnabled ? " ENABLE" : " DISABLE");
      return alter;
    }
  }
}
