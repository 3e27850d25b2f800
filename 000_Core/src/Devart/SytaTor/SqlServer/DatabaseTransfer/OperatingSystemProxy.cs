using System;
using System.Data;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>
  /// A SQL Server Agent proxy that the copy database job's operating system (CmdExec) steps run under: an existing one
  /// chosen by name, or one that Create makes for a Windows account (a credential and a proxy of the same name) and
  /// Remove drops again.
  /// </summary>
  public class OperatingSystemProxy
  {
    private const string CreateText =
      "DECLARE @sql nvarchar(max) = N'CREATE CREDENTIAL ' + QUOTENAME(@name) + N' WITH IDENTITY = N''' + REPLACE(@identity, N'''', N'''''') + N''', SECRET = N''' + REPLACE(@secret, N'''', N'''''') + N'''';\r\n"
      + "EXEC (@sql);\r\n"
      + "EXEC msdb.dbo.sp_add_proxy @proxy_name = @name, @credential_name = @name, @enabled = 1;\r\n"
      + "EXEC msdb.dbo.sp_grant_proxy_to_subsystem @proxy_name = @name, @subsystem_name = N'CmdExec';";

    private const string RemoveText =
      "EXEC msdb.dbo.sp_delete_proxy @proxy_name = @name;\r\n"
      + "DECLARE @sql nvarchar(max) = N'DROP CREDENTIAL ' + QUOTENAME(@name);\r\n"
      + "EXEC (@sql);";

    /// <summary>The proxy's name (and its credential's, for a proxy made by Create).</summary>
    public string Name { get; set; }

    /// <summary>True when the proxy stands on the server (chosen from its list, or made by Create).</summary>
    public bool Exists { get; set; }

    /// <summary>True when Create made the proxy, so that it is removed when the copy ends.</summary>
    public bool Created { get; private set; }

    /// <summary>Makes the credential and the proxy for the account on the connection's server; without a name, one is made up.</summary>
    public void Create(ProxyAccountInfo account, IDataConnectionSupport connectionSupport)
    {
      if (string.IsNullOrEmpty(Name))
        Name = "CopyDatabaseProxy_" + Guid.NewGuid().ToString("N");
      Execute(connectionSupport, CreateText, "@identity", account.UserName, "@secret", account.Password ?? string.Empty);
      Exists = Created = true;
    }

    /// <summary>Drops the proxy and its credential.</summary>
    public void Remove(IDataConnectionSupport connectionSupport)
    {
      Execute(connectionSupport, RemoveText);
      Exists = Created = false;
    }

    private void Execute(IDataConnectionSupport connectionSupport, string text, params string[] parameters)
    {
      IDbConnection connection = connectionSupport.LockIDbConnection(null);
      try
      {
        using (IDbCommand command = connection.CreateCommand())
        {
          command.CommandText = text;
          AddParameter(command, "@name", Name);
          for (int i = 0; i < parameters.Length; i += 2)
            AddParameter(command, parameters[i], parameters[i + 1]);
          command.ExecuteNonQuery();
        }
      }
      finally
      {
        connectionSupport.UnlockIDbConnection(connection);
      }
    }

    private static void AddParameter(IDbCommand command, string name, string value)
    {
      IDbDataParameter parameter = command.CreateParameter();
      parameter.ParameterName = name;
      parameter.DbType = DbType.String;
      parameter.Value = value;
      command.Parameters.Add(parameter);
    }
  }
}
