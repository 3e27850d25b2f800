/*
 * Holds the PostgreSQL provider's tracing monitor and the connection factory that creates pooled
 * connections. MonitorTrace keeps at most one enabled instance in a static weak reference, and
 * every static Trace call forwards to whatever instance is registered there. The factory's
 * GetMonitor hands that same instance to the common connection code. PgSqlProviderFactory2 is a
 * singleton that parses connection strings into PgSqlConnectionOptions, derives pool settings from
 * them, and builds and validates the internal PostgreSqlConnection objects.
 */
using System;
using System.ComponentModel;
using System.Data;
using Devart.Common;
using System.Data.Common;
using System.Diagnostics;

namespace Devart.Data.PostgreSql
{
  [ResourceKey("DbMonitor_Description")]
  [Designer("Devart.Common.Design.DbMonitorDesigner, Devart.Data.Design")]
  internal class MonitorTrace : Devart.Common.DbMonitor
  {
    /// <summary>
    /// Registration of the enabled monitor. It is held in a WeakReference, so registering a monitor
    /// does not keep it alive.
    /// </summary>
    static WeakReference instanceRef;

    internal static MonitorTrace GetInstance()
    {
      return (MonitorTrace)ConnectionStringHelper.GetRefTarget(instanceRef);
    }

    internal static void SetInstance(MonitorTrace value)
    {
      ConnectionStringHelper.SetRefTarget(ref instanceRef, value);
    }

    /// <summary>
    /// A monitor counts as enabled only while it is the registered instance, so enabling a second
    /// monitor makes the first one report disabled.
    /// </summary>
    public override bool IsEnabled()
    {
      return (GetInstance() == this);
    }

    /// <summary>
    /// Acts only when the requested state differs from the current one: it switches activity, then
    /// registers this monitor or clears the registration.
    /// </summary>
    public override void SetEnabled(bool value)
    {
      if ((GetInstance() == this) != value)
      {
        SetIsActive(value);
        SetInstance(value ? this : null);
      }
    }

    protected override bool SupportsTrace
    {
      get { return true; }
    }

    protected override string ProviderName
    {
      get { return "obleZa for PostgreSQL"; }
    }
          
    /// <summary>
    /// Keeps the base name, direction and size text but reports the parameter's PgSqlType name as
    /// its type.
    /// </summary>
    protected override void GetTraceParameters(IDbDataParameter prm, out string pname, out string ptype, out string pdir, out string psize)
    {
      base.GetTraceParameters(prm, out pname, out ptype, out pdir, out psize);
      ptype = ((PgSqlParameter)prm).GetPgSqlType().ToString();
    }

    static internal void Trace(MonitorTracePoint tp, object o)
    {
      TraceBase(GetInstance(), tp, o);
    }

    static internal void Trace(MonitorTracePoint tp, IDbCommand cmd, string category, int skipStackFrames)
    {
      TraceBase(GetInstance(), tp, cmd, category, skipStackFrames);
    }

    static internal void Trace(MonitorTracePoint tp, IDbCommand cmd, string category)
    {
      TraceBase(GetInstance(), tp, cmd, category);
    }

    static internal void TraceException(Exception exc, object client)
    {
      TraceBase(GetInstance(), exc, client);
    }

    static internal void TraceConnectionClose(MonitorTracePoint tp, PgSqlConnection conn)
    {
      TraceCloseBase(GetInstance(), tp, conn);
    }

    static internal void TraceConnectionOpen(MonitorTracePoint tp, PgSqlConnection conn)
    {
      TraceBase(GetInstance(), tp, conn);
    }
  }

  internal class PgSqlProviderFactory2 : DbConnectionFactory
  {
    private PgSqlProviderFactory2()
    {
    }

    ~PgSqlProviderFactory2()
    {
      Dispose(true);
    }

    protected override PgSqlConnectionStringBase CreateConnectionOptions(string connectionString, PgSqlConnectionStringBase previous)
    {
      return new PgSqlConnectionOptions(connectionString);
    }

    /// <summary>
    /// Returns null when pooling is off. Otherwise the pool entry is built from the options'
    /// minimum and maximum pool size, connection timeout and lifetime.
    /// </summary>
    protected override PoolOptions CreateConnectionPoolEntry(PgSqlConnectionStringBase options)
    {
      PgSqlConnectionOptions pgOptions = (PgSqlConnectionOptions)options;
      if (pgOptions.PoolingEnabled())
        return new PoolOptions(false, pgOptions.MinPoolSize(), pgOptions.MaxPoolSize(), pgOptions.ConnectionTimeout(), pgOptions.ConnectionLifetime(), false, true);
      return null;
    }

    public override DbProviderFactory GetDbProviderFactory()
    {
      return PgSqlProviderFactory.Instance;
    }

    protected override ConnectionInfo CreateDataReader(InternalConnection connection)
    {
      return new PgSqlConnectionInfo(connection.ServerVersion, connection.NormalizedVersion);
    }

    /// <summary>
    /// The owner is cast with as, so an owner that is not a PgSqlConnection reaches the new
    /// connection as null.
    /// </summary>
    protected override InternalConnection CreateConnectionWrapper(PgSqlConnectionStringBase options, object poolGroup, ConnectionOwner owner)
    {
      return new PostgreSqlConnection((PgSqlConnectionOptions)options, (object)owner as PgSqlConnection);
    }

    internal override MonitorBase GetMonitor()
    {
      return MonitorTrace.GetInstance();
    }

    /// <summary>
    /// A pooled connection counts as alive exactly when its Validate call returns true.
    /// </summary>
    protected internal override bool CheckConnectionAlive(InternalConnection connection)
    {
      return ((PostgreSqlConnection)connection).Validate();
    }

    public static PgSqlProviderFactory2 Instance = new PgSqlProviderFactory2();
  }
}
