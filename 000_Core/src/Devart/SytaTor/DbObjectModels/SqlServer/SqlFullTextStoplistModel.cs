namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A full-text stoplist and its stopwords (a dropped word is kept, marked dropped).</summary>
  public class SqlFullTextStoplistModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlFullTextStoplistModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.FulltextStoplist, name, null, location)
    {
    }

    public System.Collections.Generic.List<SqlFullTextStopword> Stopwords { get; } = new System.Collections.Generic.List<SqlFullTextStopword>();

    public bool IsSystemSource { get; set; }
  }
}
