namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A default constraint: the value a column takes when an insert gives none.</summary>
  public class SqlDefaultConstraintModel : SqlDefaultModel, IDbSystemNamedObject
  {
    public SqlDefaultConstraintModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.DefaultConstraint, name, location)
    {
    }

    public bool IsSystemNamed { get; set; }

    public bool WithValues { get; set; }
  }
}
