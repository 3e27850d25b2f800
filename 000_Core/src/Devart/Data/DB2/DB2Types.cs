using IBM.Data.DB2Types;

namespace Devart.Data.DB2
{
  /// <summary>
  /// The DB2 provider's own wrappers of the client's provider-specific values (DB2TypeMapper.WrapValue
  /// makes them from what the client's reader gives, UnwrapValue hands the client's value back for a
  /// parameter), so that callers of DB2DataReader's GetDB2... methods never see the client's types.
  /// </summary>
  public static class DB2Types
  {
    public interface IProviderValue
    {
      object GetValue();
    }

    public abstract class ProviderValue<T> : IProviderValue where T : struct
    {
      private readonly T value;

      protected ProviderValue(T value) { this.value = value; }

      public object GetValue() { return value; }

      public override string ToString() { return value.ToString(); }
    }

    public sealed class BinaryValue : ProviderValue<DB2Binary> { public BinaryValue(DB2Binary value) : base(value) { } }
    public sealed class BlobValue : ProviderValue<DB2Blob> { public BlobValue(DB2Blob value) : base(value) { } }
    public sealed class ClobValue : ProviderValue<DB2Clob> { public ClobValue(DB2Clob value) : base(value) { } }
    public sealed class DateValue : ProviderValue<DB2Date> { public DateValue(DB2Date value) : base(value) { } }
    public sealed class DecimalValue : ProviderValue<DB2Decimal> { public DecimalValue(DB2Decimal value) : base(value) { } }
    public sealed class DecimalFloatValue : ProviderValue<DB2DecimalFloat> { public DecimalFloatValue(DB2DecimalFloat value) : base(value) { } }
    public sealed class DoubleValue : ProviderValue<DB2Double> { public DoubleValue(DB2Double value) : base(value) { } }
    public sealed class Int16Value : ProviderValue<DB2Int16> { public Int16Value(DB2Int16 value) : base(value) { } }
    public sealed class Int32Value : ProviderValue<DB2Int32> { public Int32Value(DB2Int32 value) : base(value) { } }
    public sealed class Int64Value : ProviderValue<DB2Int64> { public Int64Value(DB2Int64 value) : base(value) { } }
    public sealed class RealValue : ProviderValue<DB2Real> { public RealValue(DB2Real value) : base(value) { } }
    public sealed class Real370Value : ProviderValue<DB2Real370> { public Real370Value(DB2Real370 value) : base(value) { } }
    public sealed class RowIdValue : ProviderValue<DB2RowId> { public RowIdValue(DB2RowId value) : base(value) { } }
    public sealed class Db2StringValue : ProviderValue<DB2String> { public Db2StringValue(DB2String value) : base(value) { } }
    public sealed class Db2TimeValue : ProviderValue<DB2Time> { public Db2TimeValue(DB2Time value) : base(value) { } }
    public sealed class Db2TimeStampValue : ProviderValue<DB2TimeStamp> { public Db2TimeStampValue(DB2TimeStamp value) : base(value) { } }
    public sealed class Db2TimeStampOffsetValue : ProviderValue<DB2TimeStampOffset> { public Db2TimeStampOffsetValue(DB2TimeStampOffset value) : base(value) { } }
    public sealed class Db2XmlValue : ProviderValue<DB2Xml> { public Db2XmlValue(DB2Xml value) : base(value) { } }
    public sealed class Db2XsrObjectIdValue : ProviderValue<DB2XsrObjectId> { public Db2XsrObjectIdValue(DB2XsrObjectId value) : base(value) { } }
  }
}
