namespace Devart.Data.Oracle
{
  /// <summary>The Oracle types of parameters and columns, as 097's callers name them.</summary>
  public enum OracleDbType
  {
    VarChar, NVarChar, Char, NChar, Number, Integer, Float, Double, Date, TimeStamp, TimeStampTZ, TimeStampLTZ,
    IntervalDS, IntervalYM, Long, LongRaw, Raw, RowId, Blob, Clob, NClob, BFile, Boolean, Xml, Object, Array, Table,
    Ref, AnyData
  }
}
