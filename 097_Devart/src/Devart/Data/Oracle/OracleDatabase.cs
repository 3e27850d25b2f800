/*
 * Runs instance-level administration over a single connection with pooling and enlistment turned
 * off: starting up and opening a database or pluggable database, and closing and shutting it down.
 * The constructor rebuilds the connection string from a subset of its settings and connects,
 * falling back to a preliminary connection when a normal open fails. Startup, shutdown and SQL
 * steps catch specific Oracle error codes and then tolerate them, switch to ALTER PLUGGABLE
 * DATABASE statements, or reconnect and retry once. Reconnect replaces the one connection field
 * that every other member uses.
 */
using Devart.Common;
using System;

namespace Devart.Data.Oracle
{
  internal class OracleDatabase : IDisposable
  {
    private string connectionString;
    private OracleConnection connection;
    private bool disposed;
    private Version serverVersion;
    public OracleDatabase(string connectionString)
    {
      this.connectionString = OracleDatabase.BuildConnectionString(connectionString);
      this.Reconnect();
    }
    ~OracleDatabase()
    {
      // The finalizer calls Release(false), so the managed connection is not touched from the
      // finalizer thread.
      this.Release(false);
    }
    public void Dispose()
    {
      this.Release(true);
      GC.SuppressFinalize((object) this);
    }
    /// <summary>
    /// Runs only once; later calls return at once. The connection is disposed only on the disposing
    /// path, and the fields are cleared in finally even if that dispose throws.
    /// </summary>
    protected void Release(bool disposing)
    {
      if (this.disposed)
        return;
      try
      {
        if (disposing && this.connection != null)
          this.connection.Dispose();
      }
      finally
      {
        this.connectionString = (string) null;
        this.connection = (OracleConnection) null;
        this.disposed = true;
      }
    }
    /// <summary>
    /// Keeps only the user, password, connect mode, server, home, the two timeouts and Unicode, and
    /// turns pooling and enlistment off, so every other option in the input is dropped. Null or
    /// empty input throws ArgumentNullException, and Direct mode throws NotSupportedException.
    /// </summary>
    private static string BuildConnectionString(string connectionString)
    {
      if (string.IsNullOrEmpty(connectionString))
        throw new ArgumentNullException("connectionString");
      OracleConnectionStringBuilder connectionStringBuilder = new OracleConnectionStringBuilder(connectionString);
      if (connectionStringBuilder.Direct)
        throw new NotSupportedException("OracleDatabase class is not supported in Direct-mode.");
      return new OracleConnectionStringBuilder()
      {
        UserId = connectionStringBuilder.UserId,
        Password = connectionStringBuilder.Password,
        ConnectMode = connectionStringBuilder.ConnectMode,
        Server = connectionStringBuilder.Server,
        Home = connectionStringBuilder.Home,
        ConnectionTimeout = connectionStringBuilder.ConnectionTimeout,
        DefaultCommandTimeout = connectionStringBuilder.DefaultCommandTimeout,
        Unicode = connectionStringBuilder.Unicode,
        Pooling = false,
        Enlist = false
      }.ToString();
    }
    private void Reconnect()
    {
      // The new connection is made before the old one is disposed, so a failing open leaves the
      // field pointing at the old connection.
      OracleConnection connection = OracleDatabase.CreateConnection(this.connectionString);
      if (this.connection != null)
        this.connection.Dispose();
      this.connection = connection;
    }
    /// <summary>
    /// Tries a normal Open and then OpenPreliminary. If both fail, the connection is disposed and
    /// the OpenPreliminary exception propagates.
    /// </summary>
    private static OracleConnection CreateConnection(string connectionString)
    {
      OracleConnection connection = new OracleConnection(connectionString);
      try
      {
        connection.Open();
      }
      catch
      {
        try
        {
          connection.OpenPreliminary();
        }
        catch
        {
          connection.Dispose();
          throw;
        }
      }
      return connection;
    }
    public void OpenPluggableDatabase()
    {
      this.ExecutePluggableOpen(PluggableOpenFlags.None, (string) null, true);
    }
    public void OpenPluggableDatabase(PluggableOpenFlags flags)
    {
      this.ExecutePluggableOpen(flags, (string) null, true);
    }
    public void OpenPluggableDatabase2(PluggableOpenFlags flags, PluggableOpenMode mode)
    {
      this.AlterPluggableOpen(flags, mode);
    }
    /// <summary>
    /// Starts the instance through the connector's server. Error 24543 switches to ALTER PLUGGABLE
    /// DATABASE OPEN READ WRITE and returns. Any other Oracle error leads to a reconnect and one
    /// more startup; if that fails too, the error is rethrown unless openDatabase is set and the
    /// code is 1081. After a startup the method reconnects and, when openDatabase is true, mounts
    /// and opens.
    /// </summary>
    public void ExecutePluggableOpen(PluggableOpenFlags flags, string parameterFile, bool openDatabase)
    {
      try
      {
        TraceHelper.TraceStartup(MonitorTracePoint.BeforeEvent, (object) this.connection);
        this.connection.GetConnector().GetServer().Startup(flags, parameterFile);
        TraceHelper.TraceStartup(MonitorTracePoint.AfterEvent, (object) this.connection);
      }
      catch (OracleException ex)
      {
        TraceHelper.TraceException((Exception) ex, (object) this.connection);
        if (ex.GetErrorCode() == 24543)
        {
          this.AlterPluggableOpen(flags, PluggableOpenMode.ReadWrite);
          return;
        }
        this.Reconnect();
        try
        {
          TraceHelper.TraceStartup(MonitorTracePoint.BeforeEvent, (object) this.connection);
          this.connection.GetConnector().GetServer().Startup(flags, parameterFile);
          TraceHelper.TraceStartup(MonitorTracePoint.AfterEvent, (object) this.connection);
        }
        catch (OracleException ex2)
        {
          TraceHelper.TraceException((Exception) ex2, (object) this.connection);
          if (!openDatabase || ex2.GetErrorCode() != 1081)
            throw;
        }
      }
      this.Reconnect();
      if (!openDatabase)
        return;
      this.MountAndOpen();
    }
    /// <summary>
    /// Each step tolerates one error code, 1100 for MOUNT and 1531 for OPEN. Any other error
    /// propagates, and a failed MOUNT stops the method before OPEN.
    /// </summary>
    private void MountAndOpen()
    {
      try
      {
        this.ExecuteCommand("ALTER DATABASE MOUNT");
      }
      catch (OracleException ex)
      {
        if (ex.GetErrorCode() != 1100)
          throw;
      }
      try
      {
        this.ExecuteCommand("ALTER DATABASE OPEN");
      }
      catch (OracleException ex)
      {
        if (ex.GetErrorCode() != 1531)
          throw;
      }
    }
    /// <summary>
    /// Builds the mode clause first and then the flags, FORCE before RESTRICTED. Example: ReadOnly
    /// with Force | Restricted gives ALTER PLUGGABLE DATABASE OPEN READ ONLY FORCE RESTRICTED. A
    /// mode outside the three cases throws InvalidOperationException before any statement runs.
    /// </summary>
    private void AlterPluggableOpen(PluggableOpenFlags flags, PluggableOpenMode mode)
    {
      System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(50);
      stringBuilder.Append("ALTER PLUGGABLE DATABASE OPEN");
      switch (mode)
      {
        case PluggableOpenMode.ReadWrite:
          stringBuilder.Append(" READ WRITE");
          break;
        case PluggableOpenMode.ReadOnly:
          stringBuilder.Append(" READ ONLY");
          break;
        case PluggableOpenMode.Upgrade:
          stringBuilder.Append(" UPGRADE");
          break;
        default:
          throw new InvalidOperationException();
      }
      if (flags != 0)
      {
        if ((flags & PluggableOpenFlags.Force) != 0)
          stringBuilder.Append(" FORCE");
        if ((flags & PluggableOpenFlags.Restricted) != 0)
          stringBuilder.Append(" RESTRICTED");
      }
      this.ExecuteCommand(stringBuilder.ToString());
    }
    public void ShutdownDatabase()
    {
      this.ShutdownDatabase(OracleShutdownMode.Default, true);
    }
    public void ShutdownDatabase(OracleShutdownMode mode)
    {
      this.ShutdownDatabase(mode, true);
    }
    /// <summary>
    /// Error 24543 switches to closing the pluggable database. Error 1012 is tolerated only when
    /// closeDatabase is set, and other errors propagate. With closeDatabase true and a mode other
    /// than Final or Abort, the database is closed and dismounted and the method calls itself with
    /// Final. Example: Default with true runs Shutdown(Default), CLOSE NORMAL, DISMOUNT and then
    /// Shutdown(Final); that recursive call stops at the mode check.
    /// </summary>
    public void ShutdownDatabase(OracleShutdownMode mode, bool closeDatabase)
    {
      try
      {
        TraceHelper.TraceShutdown(MonitorTracePoint.BeforeEvent, (object) this.connection);
        this.connection.GetConnector().GetServer().Shutdown(mode);
        TraceHelper.TraceShutdown(MonitorTracePoint.AfterEvent, (object) this.connection);
      }
      catch (OracleException ex)
      {
        TraceHelper.TraceException((Exception) ex, (object) this.connection);
        if (ex.GetErrorCode() == 24543)
        {
          this.ClosePluggableDatabase(mode);
          return;
        }
        if (!closeDatabase || ex.GetErrorCode() != 1012)
          throw;
      }
      if (!closeDatabase || mode == OracleShutdownMode.Final || mode == OracleShutdownMode.Abort)
        return;
      this.CloseAndDismount();
      this.ShutdownDatabase(OracleShutdownMode.Final, closeDatabase);
    }
    /// <summary>
    /// Both statements run with noRetry, so a failure is not retried on a new connection. CLOSE
    /// tolerates 1109 and 1507, and DISMOUNT tolerates 1507.
    /// </summary>
    private void CloseAndDismount()
    {
      try
      {
        this.ExecuteCommand("ALTER DATABASE CLOSE NORMAL", true);
      }
      catch (OracleException ex)
      {
        if (ex.GetErrorCode() != 1109 && ex.GetErrorCode() != 1507)
          throw;
      }
      try
      {
        this.ExecuteCommand("ALTER DATABASE DISMOUNT", true);
      }
      catch (OracleException ex)
      {
        if (ex.GetErrorCode() != 1507)
          throw;
      }
    }
    /// <summary>
    /// Only Default and Immediate map to a statement; every other mode throws.
    /// </summary>
    private void ClosePluggableDatabase(OracleShutdownMode mode)
    {
      switch (mode)
      {
        case OracleShutdownMode.Default:
          this.ExecuteCommand("ALTER PLUGGABLE DATABASE CLOSE");
          break;
        case OracleShutdownMode.Immediate:
          this.ExecuteCommand("ALTER PLUGGABLE DATABASE CLOSE IMMEDIATE");
          break;
        default:
          throw new InvalidOperationException(string.Format("OracleShutdownMode '{0}' not allowed for pluggable database.", (object) mode));
      }
    }
    public void ExecuteCommand(string commandText)
    {
      this.ExecuteCommand(commandText, false);
    }
    /// <summary>
    /// On any exception, unless noRetry is set, it reconnects, moves the command to the new
    /// connection and runs it once more; a second failure propagates. The command is disposed in
    /// every case.
    /// </summary>
    private void ExecuteCommand(string commandText, bool noRetry)
    {
      OracleCommand command = this.connection.CreateInternalCommand();
      command.CommandText = commandText;
      try
      {
        command.ExecuteNonQuery();
      }
      catch (Exception)
      {
        if (noRetry)
          throw;
        else
          this.Reconnect();
        command.SetConnection(this.connection);
        command.ExecuteNonQuery();
      }
      finally
      {
        command.Dispose();
      }
    }
    public string ServiceName
    {
      get
      {
        return this.connection.GetServiceName();
      }
    }
    /// <summary>
    /// Read from the connector on first use and then cached, so later reconnects do not refresh it.
    /// </summary>
    public Version ServerVersion
    {
      get
      {
        if (this.serverVersion == (Version) null)
          this.serverVersion = new Version(this.connection.GetConnector().GetServerVersion());
        return this.serverVersion;
      }
    }
    /// <summary>
    /// Servers below major version 12 give false without running a query. Otherwise the query looks
    /// in V$PDBS for the current container id, and the result is true only when the value converts
    /// to 1.
    /// </summary>
    public bool IsPluggableDatabase
    {
      get
      {
        if (this.ServerVersion.Major < 12)
          return false;
        OracleCommand command = this.connection.CreateInternalCommand();
        try
        {
          command.CommandText = "SELECT 1 FROM V$PDBS WHERE CON_ID = SYS_CONTEXT('USERENV', 'CON_ID')";
          object obj = command.ExecuteScalar();
          if (obj == null && obj == DBNull.Value)
            return false;
          else
            return Convert.ToInt32(obj) == 1;
        }
        finally
        {
          command.Dispose();
        }
      }
    }
  }
}
