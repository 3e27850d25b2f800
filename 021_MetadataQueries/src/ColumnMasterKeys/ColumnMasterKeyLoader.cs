/*
 * Builds one SqlColumnMasterKeyModel per row of sys.column_master_keys, sorted by name. Read fills
 * the key path and key store provider, then passes the model and reader to the base Read. GetQuery
 * throws NotSupportedException when the server version does not report SupportsEncryptedColumns,
 * so this loader yields rows only on servers with encrypted columns.
 */
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.Shell;
using MetadataQueries.Base;

namespace ColumnMasterKeys
{
  internal class ColumnMasterKeyLoader : DatabaseChildQuery
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ColumnMasterKeyLoader()
      : base("СolumnMasterKey")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string filter)
    {
      if (((IPropertyProvider) this.GetServerVersion()).IsPropertySupported("SupportsEncryptedColumns"))
        return "SELECT\r\n  k.name\r\n  , k.column_master_key_id\r\n  , k.key_store_provider_name\r\n  , k.key_path\r\n  , k.create_date\r\n  , k.modify_date\r\n  FROM sys.column_master_keys AS k WITH (NOLOCK)\r\nORDER BY \r\n  k.name";
      throw new System.NotSupportedException();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
      SqlColumnMasterKeyModel model = new SqlColumnMasterKeyModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(this.Context.NameConverter), this.CreateDatabaseObjectModelConnectionInfo());
      model.KeyPath = reader.GetString(reader.GetOrdinal("key_path"));
      model.KeyStoreProvider = reader.GetString(reader.GetOrdinal("key_store_provider_name"));
      // The name and date columns are not read here; the inherited Read receives the same reader.
      this.Read(model, reader);
    }
  }
}
