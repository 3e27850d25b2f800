using System;
using System.Data;

namespace Devart.SytaTor
{
  /// <summary>
  /// Tells that the executor has read the schema table of a result set.
  /// </summary>
  public class SchemaTableAcquiredEventArgs : EventArgs
  {
    public SchemaTableAcquiredEventArgs(DataTable schemaTable)
    {
      SchemaTable = schemaTable;
    }

    public DataTable SchemaTable { get; private set; }
  }
}
