namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>An XML schema collection.</summary>
  public class SqlXmlSchemaCollectionModel : DbObjectModel
  {
    public SqlXmlSchemaCollectionModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.XmlSchemaCollection, name, null, location)
    {
    }

    public string XmlData { get; set; }
  }
}
