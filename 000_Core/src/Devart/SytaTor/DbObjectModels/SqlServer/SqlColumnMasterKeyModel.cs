namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A column master key of a database (Always Encrypted): where its key is kept, and its signature.</summary>
  public class SqlColumnMasterKeyModel : DbObjectModel
  {
    public SqlColumnMasterKeyModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.ColumnMasterKey, name, null, location)
    {
    }

    public string KeyPath { get; set; }

    public string KeyStoreProvider { get; set; }

    public byte[] Signature { get; set; }
  }
}
