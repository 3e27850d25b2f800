// Stand-in for IBM.Data.DB2.DB2BulkCopy, DB2BulkCopyOptions and DB2BulkCopyColumnMapping(Collection) (IBM's DB2 client):
// the destination, timeout and column mappings are kept as given; writing rows needs the server, which cannot be reached,
// so WriteToServer refuses as the client's Open does.
using System;
using System.Collections.Generic;
using System.Data;

namespace IBM.Data.DB2
{
  [Flags]
  public enum DB2BulkCopyOptions
  {
    Default = 0,
    KeepIdentity = 1,
    TableLock = 2,
    Truncate = 4
  }

  public class DB2BulkCopyColumnMapping
  {
    public DB2BulkCopyColumnMapping(string sourceColumn, string destinationColumn) { SourceColumn = sourceColumn; DestinationColumn = destinationColumn; }
    public string SourceColumn { get; set; }
    public string DestinationColumn { get; set; }
  }

  public class DB2BulkCopyColumnMappingCollection : List<DB2BulkCopyColumnMapping>
  {
    public DB2BulkCopyColumnMapping Add(string sourceColumn, string destinationColumn)
    {
      var mapping = new DB2BulkCopyColumnMapping(sourceColumn, destinationColumn);
      Add(mapping);
      return mapping;
    }
  }

  public class DB2BulkCopy : IDisposable
  {
    private readonly DB2Connection connection;

    public DB2BulkCopy(string connectionString, DB2BulkCopyOptions copyOptions)
    {
      connection = new DB2Connection(connectionString);
      Options = copyOptions;
    }

    public DB2BulkCopyOptions Options { get; }
    public string DestinationTableName { get; set; } = string.Empty;
    public int BulkCopyTimeout { get; set; }
    public DB2BulkCopyColumnMappingCollection ColumnMappings { get; } = new DB2BulkCopyColumnMappingCollection();

    public void WriteToServer(DataRow[] rows) => Write();
    public void WriteToServer(IDataReader reader) => Write();

    private void Write()
    {
      if (string.IsNullOrEmpty(DestinationTableName))
        throw new InvalidOperationException("The DestinationTableName property must be set before rows are written.");
      connection.Open();
    }

    public void Close() => connection.Close();
    public void Dispose() => Close();
  }
}
