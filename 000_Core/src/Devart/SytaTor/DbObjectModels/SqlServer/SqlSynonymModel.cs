namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A synonym: the object it stands for (its Target reference).</summary>
  public class SqlSynonymModel : DbObjectModel
  {
    public SqlSynonymModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Synonym, name, null, location)
    {
    }

    private IDbObjectReference target;

    /// <summary>The reference set here, or else the one described "Target".</summary>
    public IDbObjectReference Target
    {
      get { return target ?? GetReference("Target"); }
      set { target = SwapReference(Target, value); }
    }
  }
}
