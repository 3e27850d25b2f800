/*
 * Lists Oracle data sources as a DataTable for the DbDataSourceEnumerator API. GetDataSources
 * passes an empty location to BuildDataSourceTable, which creates five string columns and adds one
 * row for each entry from DataSourceLocator.FindDataSources. Instance creates one enumerator on
 * first access and returns that same object afterward.
 */
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle
{
  internal sealed class OracleDataSourceEnumerator : DbDataSourceEnumerator
  {
    private static OracleDataSourceEnumerator instance;

    public override DataTable GetDataSources()
    {
      return this.BuildDataSourceTable("");
    }

    /// <summary>
    /// Column names match DataSourceEntry's fields, and each entry becomes one row, in the order
    /// FindDataSources yields them. With no entries the result is an empty table that still has all
    /// five columns.
    /// </summary>
    public DataTable BuildDataSourceTable(string location)
    {
      DataTable dataTable = new DataTable("datasource");
      DataColumn column1 = new DataColumn("InstanceName", typeof (string));
      DataColumn column2 = new DataColumn("ServerName", typeof (string));
      DataColumn column3 = new DataColumn("ServiceName", typeof (string));
      DataColumn column4 = new DataColumn("Protocol", typeof (string));
      DataColumn column5 = new DataColumn("Port", typeof (string));
      dataTable.Columns.Add(column1);
      dataTable.Columns.Add(column2);
      dataTable.Columns.Add(column3);
      dataTable.Columns.Add(column4);
      dataTable.Columns.Add(column5);
      foreach (DataSourceEntry entry in DataSourceLocator.FindDataSources(location))
      {
        DataRow row = dataTable.NewRow();
        row["InstanceName"] = (object) entry.InstanceName;
        row["ServerName"] = (object) entry.ServerName;
        row["ServiceName"] = (object) entry.ServiceName;
        row["Protocol"] = (object) entry.Protocol;
        row["Port"] = (object) entry.Port;
        dataTable.Rows.Add(row);
      }
      return dataTable;
    }

    public static OracleDataSourceEnumerator Instance
    {
      get
      {
        if (OracleDataSourceEnumerator.instance == null)
          OracleDataSourceEnumerator.instance = new OracleDataSourceEnumerator();
        return OracleDataSourceEnumerator.instance;
      }
    }
  }
}
