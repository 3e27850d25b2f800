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

    public int Cache { get; set; }

    public bool IsCached { get; set; }

    public bool IsCycle { get; set; }
  }
}
