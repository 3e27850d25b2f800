/*
 * Wraps a SQL Server Agent proxy that is known by its Name; Exists means only that Name is
 * non-empty. Create makes new, GUID-based names for the proxy and its credential. It then runs one
 * GO-separated script on a locked connection: create the credential, add the proxy, grant it to a
 * subsystem. Delete runs only on an instance whose own Create succeeded. It removes the proxy and
 * then the credential, and clears the names. Equality and hashing use Name alone.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.SqlServer.Backup
{
  internal class SqlAgentProxy
  {
    private string name;
    private string proxyCredentialName;
    private bool allowCreate;

    public string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name = value;
      }
    }

    public string ProxyCredentialName
    {
      get
      {
        return this.proxyCredentialName;
      }
      private set
      {
        this.proxyCredentialName = value;
      }
    }

    public bool Exists
    {
      get
      {
        return !string.IsNullOrEmpty(this.Name);
      }
    }

    public bool Created
    {
      get
      {
        return this.allowCreate;
      }
      private set
      {
        this.allowCreate = value;
      }
    }

    /// <summary>
    /// Two instances with equal names are equal. Two instances with null names are also equal and
    /// both hash to 0.
    /// </summary>
    public override bool Equals(object obj)
    {
      SqlAgentProxy sqlAgentProxy = obj as SqlAgentProxy;
      if (sqlAgentProxy != null)
        return this.Name == sqlAgentProxy.Name;
      return false;
    }

    public override int GetHashCode()
    {
      return this.Name != null ? this.Name.GetHashCode() : 0;
    }

    public void Create(SqlAgentProxyAccountInfo info, IDataConnectionSupport connectionSupport)
    {
      // Existence is checked before any argument, so calling Create on an existing proxy throws
      // InvalidOperationException even when the arguments are null.
      if (this.Exists)
        throw new InvalidOperationException("The proxy exists.");
      Guard.ArgumentNotNull((object) info, "info");
      if (string.IsNullOrEmpty(info.UserName))
        throw new ArgumentException("The name of user must be specified in order to build operating system proxy.");
      Guard.ArgumentNotNull((object) connectionSupport, "connectionSupport");
      // The connection is opened before it is locked. The finally block unlocks it only if the
      // lock was obtained.
      connectionSupport.Open();
      IDbConnectionExtension dbConnectionExtension = (IDbConnectionExtension) null;
      try
      {
        dbConnectionExtension = connectionSupport.LockIDbConnection((string) null);
        IDbScript script = connectionSupport.CreateScript(string.Empty);
        // The proxy and the credential each get their own new GUID. Name is set before the script
        // runs, so if Execute throws, Exists reports true while Created stays false.
        this.Name = string.Format("sytaTor Studio for SQL Server {0}", (object) Guid.NewGuid());
        this.ProxyCredentialName = string.Format("sytaTor Studio for SQL Server {0}", (object) Guid.NewGuid());
        StringBuilder stringBuilder = new StringBuilder();
        // Single quotes in the user name are doubled so the value stays inside the N'...' literal.
        stringBuilder.AppendLine("USE [master]").AppendLine("GO").Append("CREATE CREDENTIAL [").Append(this.ProxyCredentialName).Append("] WITH IDENTITY = N'").Append(info.UserName.Replace("'", "''")).Append('\'');
        // SECRET is left out only for a null password; an empty string still adds an empty secret.
        if (info.Password != null)
          stringBuilder.Append(", SECRET = N'").Append(info.Password.Replace("'", "''")).Append('\'');
        stringBuilder.AppendLine().AppendLine("GO").AppendFormat("EXEC msdb.dbo.sp_add_proxy @proxy_name=N'{0}',@credential_name=N'{1}', @enabled=1", (object) this.Name, (object) this.ProxyCredentialName).AppendLine().AppendLine("GO").AppendFormat("EXEC msdb.dbo.sp_grant_proxy_to_subsystem @proxy_name=N'{0}', @subsystem_id=3", (object) this.Name).AppendLine().AppendLine("GO");
        script.ScriptText = stringBuilder.ToString();
        script.Connection = dbConnectionExtension;
        script.Execute();
        // Created becomes true only after Execute returns, and it is what Delete checks.
        this.Created = true;
      }
      finally
      {
        if (dbConnectionExtension != null)
          connectionSupport.UnlockIDbConnection((IDbConnection) dbConnectionExtension, true, false);
      }
    }

    public void Delete(IDataConnectionSupport connectionSupport)
    {
      // A proxy named only through the Name setter was never created by this instance, so Delete
      // refuses it.
      if (!this.Created)
        throw new InvalidOperationException("The proxy has not be created and therefore can not be removed.");
      Guard.ArgumentNotNull((object) connectionSupport, "connectionSupport");
      connectionSupport.Open();
      IDbConnectionExtension dbConnectionExtension = (IDbConnectionExtension) null;
      try
      {
        dbConnectionExtension = connectionSupport.LockIDbConnection((string) null);
        IDbScript script = connectionSupport.CreateScript(string.Empty);
        // The proxy is dropped first, then its credential, using the names stored by Create.
        script.ScriptText = string.Format("EXEC msdb.dbo.sp_delete_proxy @proxy_name=N'{0}'\r\nGO\r\nDROP CREDENTIAL [{1}]\r\nGO", (object) this.Name, (object) this.ProxyCredentialName);
        script.Connection = dbConnectionExtension;
        script.Execute();
        // The names and the flag are cleared only after a successful run, which lets this instance
        // call Create again.
        this.Name = (string) null;
        this.ProxyCredentialName = (string) null;
        this.Created = false;
      }
      catch (DbException)
      {
      }
      finally
      {
        if (dbConnectionExtension != null)
          connectionSupport.UnlockIDbConnection((IDbConnection) dbConnectionExtension, true, false);
      }
    }
  }
}
