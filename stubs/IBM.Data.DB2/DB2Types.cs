// Stand-in for IBM.Data.DB2Types (IBM's DB2 client): the provider-specific values a DB2 reader
// hands out, each the value it holds or null.
using System;

namespace IBM.Data.DB2Types
{
  public interface INullable { bool IsNull { get; } }

  public struct DB2Binary : INullable { public DB2Binary(byte[] value) { Value = value; } public byte[] Value { get; } public bool IsNull => Value == null; }
  public struct DB2Blob : INullable { public DB2Blob(byte[] value) { Value = value; } public byte[] Value { get; } public bool IsNull => Value == null; }
  public struct DB2Clob : INullable { public DB2Clob(string value) { Value = value; } public string Value { get; } public bool IsNull => Value == null; }
  public struct DB2Date : INullable { public DB2Date(DateTime? value) { Value = value; } public DateTime? Value { get; } public bool IsNull => Value == null; }
  public struct DB2Decimal : INullable { public DB2Decimal(decimal? value) { Value = value; } public decimal? Value { get; } public bool IsNull => Value == null; }
  public struct DB2DecimalFloat : INullable { public DB2DecimalFloat(decimal? value) { Value = value; } public decimal? Value { get; } public bool IsNull => Value == null; }
  public struct DB2Double : INullable { public DB2Double(double? value) { Value = value; } public double? Value { get; } public bool IsNull => Value == null; }
  public struct DB2Int16 : INullable { public DB2Int16(short? value) { Value = value; } public short? Value { get; } public bool IsNull => Value == null; }
  public struct DB2Int32 : INullable { public DB2Int32(int? value) { Value = value; } public int? Value { get; } public bool IsNull => Value == null; }
  public struct DB2Int64 : INullable { public DB2Int64(long? value) { Value = value; } public long? Value { get; } public bool IsNull => Value == null; }
  public struct DB2Real : INullable { public DB2Real(float? value) { Value = value; } public float? Value { get; } public bool IsNull => Value == null; }
  public struct DB2Real370 : INullable { public DB2Real370(float? value) { Value = value; } public float? Value { get; } public bool IsNull => Value == null; }
  public struct DB2RowId : INullable { public DB2RowId(byte[] value) { Value = value; } public byte[] Value { get; } public bool IsNull => Value == null; }
  public struct DB2String : INullable { public DB2String(string value) { Value = value; } public string Value { get; } public bool IsNull => Value == null; }
  public struct DB2Time : INullable { public DB2Time(TimeSpan? value) { Value = value; } public TimeSpan? Value { get; } public bool IsNull => Value == null; }
  public struct DB2TimeStamp : INullable { public DB2TimeStamp(DateTime? value) { Value = value; } public DateTime? Value { get; } public bool IsNull => Value == null; }
  public struct DB2TimeStampOffset : INullable { public DB2TimeStampOffset(DateTimeOffset? value) { Value = value; } public DateTimeOffset? Value { get; } public bool IsNull => Value == null; }
  public struct DB2Xml : INullable { public DB2Xml(string value) { Value = value; } public string Value { get; } public bool IsNull => Value == null; }
  public struct DB2XsrObjectId : INullable { public DB2XsrObjectId(long? value) { Value = value; } public long? Value { get; } public bool IsNull => Value == null; }
}
