using System.Data.Common;
using Devart.Data.MySql;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's password prompt (its factory's "DataConnectionPromptDialog", which 002's connection support
  /// shows when a connection lacks its password): the user and password of the connection's host, put into its
  /// connection string for each attempt.
  /// </summary>
  internal class MySqlConnectForm : ConnectFormBase
  {
    public MySqlConnectForm()
    {
      Name = "MySqlConnectForm";
      Text = "Connect to MySQL";
      btConnect.Text = "&Connect";
      btCancel.Text = "Cancel";
    }

    private AuthenticationControl Credentials
    {
      get { return AuthenticationGroups["General"]; }
    }

    /// <summary>The host and port, then the database (none when the connection names none).</summary>
    protected override string[] GetInfoLines(IDataConnectionSupport connectionSupport)
    {
      var builder = new MySqlConnectionStringBuilder(connectionSupport.ConnectionString ?? string.Empty);
      return new[] { "Host: " + builder.Host + ":" + builder.Port, "Database: " + builder.Database };
    }

    protected override void FillControls(IDataConnectionSupport connectionSupport, DbConnectionStringBuilder connectionStringBuilder)
    {
      AddAuthenticationGroup("General", string.Empty, "&User:", "&Password:", ((MySqlConnectionStringBuilder)connectionStringBuilder).UserId);
      base.FillControls(connectionSupport, connectionStringBuilder);
    }

    protected override void BuildConnectionString(DbConnectionStringBuilder connectionStringBuilder)
    {
      var builder = (MySqlConnectionStringBuilder)connectionStringBuilder;
      builder.UserId = Credentials.User;
      builder.Password = Credentials.Password;
    }
  }
}
