namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A size as a database file's clauses write it: a count and its unit.</summary>
  public struct UnitByte
  {
    public UnitByte(long value, BinaryPrefixes unit = BinaryPrefixes.None)
    {
      Value = value;
      Unit = unit;
    }

    public long Value { get; set; }

    public BinaryPrefixes Unit { get; set; }
  }
}
