namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A sequence: its type (bigint when not given) and numbers.</summary>
  public class SqlSequenceModel : DbObjectModel
  {
    public SqlSequenceModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Sequence, name, null, location)
    {
    }

    public IDbObjectReference DataType { get; set; }

    public decimal StartWith { get; set; }

    public decimal IncrementBy { get; set; }

    public decimal MaxValue { get; set; }

    public decimal MinValue { get; set; }

    /// <summary>The cache size, null where none is set (027's sequence loader reads a NULL cache_size as null).</summary>
    public int? Cache { get; set; }

    /// <summary>The principal that owns the sequence.</summary>
    public IDbObjectReference Owner { get; set; }

    public bool IsCached { get; set; }

    public bool IsCycle { get; set; }
  }
}
