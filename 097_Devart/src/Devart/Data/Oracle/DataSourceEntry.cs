/*
 * Holds one data source's instance, server, service, protocol and port as strings, each starting
 * empty rather than null.
 */
namespace Devart.Data.Oracle
{
  internal class DataSourceEntry
  {
    public string InstanceName;
    public string ServerName;
    public string ServiceName;
    public string Protocol;
    public string Port;

    public DataSourceEntry()
    {
      this.InstanceName = string.Empty;
      this.ServerName = string.Empty;
      this.ServiceName = string.Empty;
      this.Protocol = string.Empty;
      this.Port = string.Empty;
    }
  }
}
