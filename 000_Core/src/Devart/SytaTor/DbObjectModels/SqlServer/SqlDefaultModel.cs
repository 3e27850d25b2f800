namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A default object: the value bound columns and alias types take.</summary>
  public class SqlDefaultModel : DbObjectModel, ISourceObject
  {
    public SqlDefaultModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Default, name, null, location)
    {
    }

    protected SqlDefaultModel(DbObjectType type, ObjectModelName name, ILocation location)
      : base(type, name, null, location)
    {
    }

    public string Expression { get; set; }
  }
}
