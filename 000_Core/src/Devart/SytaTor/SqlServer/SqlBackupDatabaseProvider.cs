using System.Collections.Generic;
using Devart.SytaTor.SqlServer.Backup;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>The backup wizard's source: the settings of the backup it makes and the connection they are for.</summary>
  internal class SqlBackupDatabaseProvider
  {
    private SqlBackupSettings settings = new SqlBackupSettings();

    /// <summary>The settings of the backup, new ones after Init.</summary>
    public SqlBackupSettings Settings
    {
      get { return settings; }
    }

    public IDataConnectionSupport ConnectionSupport
    {
      get { return settings.ConnectionSupport; }
      set { settings.ConnectionSupport = value; }
    }

    /// <summary>Starts over with default settings on the same connection.</summary>
    public void Init()
    {
      IDataConnectionSupport connection = settings.ConnectionSupport;
      settings = new SqlBackupSettings();
      settings.ConnectionSupport = connection;
    }

    /// <summary>The files the backup is written to.</summary>
    public IList<string> GetBackupDevices()
    {
      return settings.FilesList;
    }
  }
}
