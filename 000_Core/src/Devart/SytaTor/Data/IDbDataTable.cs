using System;
using System.Data;

namespace Devart.SytaTor.Data
{
  /// <summary>
  /// A provider's data table that reads its rows from an open reader of its select command: all at once (Fill),
  /// or on demand while it is shown, raising FetchFinished when the reader is read through.
  /// </summary>
  public interface IDbDataTable
  {
    string TableName { get; set; }

    DataColumnCollection Columns { get; }

    DataRowCollection Rows { get; }

    ConstraintCollection Constraints { get; }

    PropertyCollection ExtendedProperties { get; }

    MissingSchemaAction MissingSchemaAction { get; set; }

    IDbCommand SelectCommand { get; set; }

    /// <summary>Whether Fill reads all rows of the reader (rather than one page of them).</summary>
    bool FetchAll { get; set; }

    bool IsFetchFinished { get; }

    bool ReturnProviderSpecificTypes { get; set; }

    bool RetrieveAutoIncrementSeed { get; set; }

    /// <summary>Whether RecordCount holds the number of rows that the query returns.</summary>
    bool QueryRecordCount { get; }

    int RecordCount { get; }

    /// <summary>Takes the table's columns from the open <paramref name="reader"/>, which it then reads its rows from.</summary>
    void Open(IDataReader reader);

    void Fill();

    /// <summary>Reads the rows that are to be shown at once.</summary>
    void FillForDisplay();

    event EventHandler FetchFinished;

    /// <summary>Raised after each row that Fill reads (the MySQL profiler stops a large result with CancelFetch).</summary>
    event EventHandler RowFetched;

    /// <summary>Stops the fill after the row being read; the rows read so far stay.</summary>
    void CancelFetch();
  }
}
