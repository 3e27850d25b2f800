namespace Devart.Data.DB2
{
  /// <summary>
  /// The DB2 provider's column and parameter types (DB2TypeMapper, DB2Parameter2, DB2DataReader).
  /// DB2TypeMapper converts to and from the client's IBM.Data.DB2.DB2Type by value, so the members
  /// stand in the client's order.
  /// </summary>
  public enum DB2Type
  {
    Invalid, SmallInt, Integer, BigInt, Real, Real370, Double, Float, Decimal, Numeric, DecimalFloat,
    Date, Time, Timestamp, TimeStampWithTimeZone, Char, VarChar, LongVarChar, Clob, Graphic,
    VarGraphic, LongVarGraphic, DbClob, Binary, VarBinary, LongVarBinary, Blob, Xml, BinaryXml,
    RowId, Datalink, DynArray, Cursor
  }
}
