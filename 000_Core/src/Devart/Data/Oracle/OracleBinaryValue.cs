namespace Devart.Data.Oracle
{
  /// <summary>
  /// The server's RAW value as the provider hands it out, which no file holds: written from its callers
  /// (the value readers, the direct-path loader, the type converter): the bytes it was made from.
  /// </summary>
  internal sealed class OracleBinaryValue
  {
    private readonly byte[] value;

    public OracleBinaryValue(byte[] value)
    {
      this.value = value;
    }

    public static OracleBinaryValue FromBytes(byte[] value)
    {
      return new OracleBinaryValue(value);
    }

    public byte[] GetValue()
    {
      return value;
    }
  }
}
