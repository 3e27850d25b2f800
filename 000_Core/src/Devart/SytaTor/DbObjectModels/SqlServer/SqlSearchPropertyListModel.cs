namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A search property list: its properties, or the list it was copied from (its SourceList reference).</summary>
  public class SqlSearchPropertyListModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlSearchPropertyListModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.SearchPropertyList, name, null, location)
    {
    }

    private IDbObjectReference sourceList;

    /// <summary>The reference set here, or else the one described "SourceList".</summary>
    public IDbObjectReference SourceList
    {
      get { return sourceList ?? GetReference("SourceList"); }
      set { sourceList = SwapReference(SourceList, value); }
    }

    public System.Collections.Generic.IList<SqlSearchProperty> SearchProperties { get; set; } = new System.Collections.Generic.List<SqlSearchProperty>();
  }
}
