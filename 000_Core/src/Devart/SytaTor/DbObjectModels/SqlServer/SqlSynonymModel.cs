namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A synonym: the object it stands for (its Target reference).</summary>
  public class SqlSynonymModel : DbObjectModel
  {
    public SqlSynonymModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Synonym, name, null, location)
    {
    }

    public IDbObjectReference Target
    {
      get { return GetReference("Target"); }
      set { SetReference("Target", value); }
    }
  }
}
