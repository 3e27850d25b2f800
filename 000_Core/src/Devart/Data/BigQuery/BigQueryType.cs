namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The warehouse's column and parameter types, which BigQueryTypeNames maps to their type names, DbType and CLR
  /// types and BigQueryParameter keeps as its explicit type (no file holds the enum).
  /// </summary>
  internal enum BigQueryType
  {
    String,
    Boolean,
    Integer,
    Double,
    DateTime,
    Timestamp,
    Date,
    Time,
    Binary,
    Record
  }
}
