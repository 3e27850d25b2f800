namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>A check constraint of a table: the condition its rows must meet.</summary>
  public class CheckConstraintModel : DbObjectModel, IDbSystemNamedObject
  {
    public CheckConstraintModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.CheckConstraint, name, parent, location)
    {
    }

    public string LogicalExpression { get; set; }

    public bool IsSystemNamed { get; set; }
  }
}
