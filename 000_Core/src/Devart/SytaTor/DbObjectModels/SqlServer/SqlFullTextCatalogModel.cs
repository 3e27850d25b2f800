namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A full-text catalog.</summary>
  public class SqlFullTextCatalogModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlFullTextCatalogModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.FulltextCatalog, name, null, location)
    {
    }

    public bool IsDefault { get; set; }

    public bool AccentSensitivity { get; set; }

    public string FileGroup { get; set; }

    public string InPath { get; set; }
  }
}
