namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A rule: the condition a bound column or alias type must meet.</summary>
  public class SqlRuleModel : DbObjectModel, ISourceObject
  {
    public SqlRuleModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Rule, name, null, location)
    {
    }

    public string Expression { get; set; }
  }
}
