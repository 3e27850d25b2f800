using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// Looks for the SQL Server instances on the network in the background (the server browse dialog's network list):
  /// each instance as server name, or server\instance for a named one.
  /// </summary>
  internal class ServerEnumerationOperation : Devart.Shell.Common.AsyncOperation.AsyncOperation
  {
    private readonly List<string> servers = new List<string>();

    public ServerEnumerationOperation(ISynchronizeInvoke target)
      : base(target)
    {
    }

    /// <summary>The instances found by the last run.</summary>
    public IList<string> Servers
    {
      get { return servers; }
    }

    protected override void DoWork()
    {
      servers.Clear();
      DataTable sources = SqlDataSourceEnumerator.Instance.GetDataSources();
      foreach (DataRow row in sources.Rows)
      {
        if (CancelRequested)
          return;
        string server = row["ServerName"] as string;
        if (string.IsNullOrEmpty(server))
          continue;
        string instance = row["InstanceName"] as string;
        string name = string.IsNullOrEmpty(instance) ? server : server + "\\" + instance;
        if (!servers.Contains(name))
          servers.Add(name);
      }
    }
  }
}
