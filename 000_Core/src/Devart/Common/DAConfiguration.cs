using System;

namespace Devart.Common
{
  /// <summary>What a provider tells of itself: its namespace, its name and its default port.</summary>
  internal abstract class DAConfiguration : System.Data.Common.DbDataSourceEnumerator
  {
    protected DAConfiguration(string providerNamespace, string name, int defaultPort)
    {
      ProviderNamespace = providerNamespace;
      Name = name;
      DefaultPort = defaultPort;
    }

    public string ProviderNamespace { get; private set; }
    public string Name { get; private set; }
    public int DefaultPort { get; private set; }

    /// <summary>The servers found on the network: the provider's server has no discovery protocol, so the table lists none.</summary>
    public override System.Data.DataTable GetDataSources()
    {
      System.Data.DataTable table = new System.Data.DataTable("DataSources");
      table.Columns.Add("ServerName", typeof(string));
      table.Columns.Add("InstanceName", typeof(string));
      table.Columns.Add("IsClustered", typeof(bool));
      table.Columns.Add("Version", typeof(string));
      table.Columns.Add("FactoryName", typeof(string));
      return table;
    }
  }
}
