namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A partition function: its input type, boundary values and the side of the boundaries.</summary>
  public class SqlPartitionFunctionModel : DbObjectModel
  {
    public SqlPartitionFunctionModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.PartitionFunction, name, null, location)
    {
    }

    public PartitionSide RangeSide { get; set; }

    public System.Collections.Generic.List<object> Values { get; } = new System.Collections.Generic.List<object>();
  }
}
