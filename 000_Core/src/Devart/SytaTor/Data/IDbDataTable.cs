using System;
using System.Data;

namespace Devart.SytaTor.Data
{
  /// <summary>A provider's table of fetched rows, filled from its select command or from a reader.</summary>
  public interface IDbDataTable
  {
    string TableName { get; set; }

    IDbCommandExtension SelectCommand { get; set; }

    /// <summary>Takes the reader's current result set as the table's source.</summary>
    void Open(IDataReader reader);

    /// <summary>Fetches the rows that are shown first.</summary>
    void FillForDisplay();
  }
}
