using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>
  /// A MySQL role ('name'@'host', MySQL 8): an account that holds privileges to be granted to users, scripted as
  /// CREATE ROLE and DROP ROLE, altered and granted as an account is.
  /// </summary>
  public class MySqlRole : MySqlUser
  {
    public MySqlRole(string name, string host, IDataConnectionSupport connection)
      : base(name, host, connection)
    {
      ObjectType = "DatabaseRole";
    }

    public override string GetDdlText(IOptionGroup options)
    {
      string script = base.GetDdlText(options);
      int end = script.IndexOf(';');
      return "CREATE ROLE " + Account + script.Substring(end);
    }

    public override string GetDropText(IOptionGroup options)
    {
      return "DROP ROLE " + Account + ";";
    }

    public override IDbObject CloneTo(IDbObject destinationObject)
    {
      return base.CloneTo(destinationObject ?? new MySqlRole(Name, Host, ConnectionSupport));
    }
  }
}
