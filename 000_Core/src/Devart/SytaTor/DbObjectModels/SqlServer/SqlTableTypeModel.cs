namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A user-defined table type.</summary>
  public class SqlTableTypeModel : TableTypeModel
  {
    public SqlTableTypeModel(ObjectModelName name, ILocation location)
      : base(name, null, location)
    {
    }

    public bool MemoryOptimization { get; set; }
  }
}
