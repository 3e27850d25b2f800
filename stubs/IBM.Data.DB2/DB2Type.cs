// Stand-in for IBM.Data.DB2.DB2Type (IBM's DB2 client): the column and parameter types the DB2
// provider maps to and from its own DB2Type by value, so both enums list the same members in the
// same order.
namespace IBM.Data.DB2
{
  public enum DB2Type
  {
    Invalid, SmallInt, Integer, BigInt, Real, Real370, Double, Float, Decimal, Numeric, DecimalFloat,
    Date, Time, Timestamp, TimeStampWithTimeZone, Char, VarChar, LongVarChar, Clob, Graphic,
    VarGraphic, LongVarGraphic, DbClob, Binary, VarBinary, LongVarBinary, Blob, Xml, BinaryXml,
    RowId, Datalink, DynArray, Cursor
  }
}
