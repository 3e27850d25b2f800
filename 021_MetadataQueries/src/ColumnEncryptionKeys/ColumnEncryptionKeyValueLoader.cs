/*
 * Attaches encrypted key values to column encryption key models that were loaded earlier, rather
 * than creating new models. BeforeFetch takes the column master key and column encryption key
 * collections from the context. Read then runs once per row: it finds the encryption key and
 * master key named in that row and adds one EncryptionKeyValue that links the two. GetQuery yields
 * SQL only on servers whose version reports SupportsEncryptedColumns.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using Devart.Shell;
using MetadataQueries.Base;

namespace ColumnEncryptionKeys
{
  internal class ColumnEncryptionKeyValueLoader : DatabaseChildQuery
  {
    /// <summary>
    /// Filled in BeforeFetch and searched by name in Read; the two index fields carry a lookup
    /// position from one FindModelByName call to the next.
    /// </summary>
    private Devart.SytaTor.Repository.IDescribeModelCollection columnMasterKeys;
    private Devart.SytaTor.Repository.IDescribeModelCollection columnEncryptionKeys;
    private int masterKeyIndex;
    private int encryptionKeyIndex;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ColumnEncryptionKeyValueLoader()
      : base("ColumnEncryptionKeyValue")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string filter)
    {
      // Each row is one key value joined to its key and its master key. Sorting on the key name
      // keeps all values of one key next to each other.
      if (((IPropertyProvider) this.GetServerVersion()).IsPropertySupported("SupportsEncryptedColumns"))
        return "SELECT\r\n  k.name\r\n  , k.column_encryption_key_id\r\n  , k.create_date\r\n  , k.modify_date\r\n  , kv.column_master_key_id\r\n  , kv.[encrypted_value]\r\n  , kv.encryption_algorithm_name\r\n  , km.name as column_master_key_name\r\n  FROM sys.column_encryption_keys AS k WITH (NOLOCK)\r\n  INNER JOIN sys.column_encryption_key_values  AS kv ON k.column_encryption_key_id = kv.column_encryption_key_id\r\n  INNER JOIN sys.column_master_keys  AS km ON kv.column_master_key_id = km.column_master_key_id\r\nORDER BY \r\n  k.name";
      // Servers without encrypted column support get no query, and the caller receives
      // NotSupportedException.
      throw new NotSupportedException();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void BeforeFetch()
    {
      base.BeforeFetch();
      // Both collections must be in place before the first Read, which searches them for every
      // row.
      this.columnMasterKeys = (Devart.SytaTor.Repository.IDescribeModelCollection) this.Context.GetCollection((Devart.SytaTor.Repository.IServerReader) this, DbObjectType.ColumnMasterKey);
      this.columnEncryptionKeys = (Devart.SytaTor.Repository.IDescribeModelCollection) this.Context.GetCollection((Devart.SytaTor.Repository.IServerReader) this, DbObjectType.ColumnEncryptionKey);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
      // The master key position restarts at zero for every row, since the query does not sort by
      // master key name. The encryption key position carries over from row to row, in step with
      // the sort on k.name.
      this.masterKeyIndex = 0;
      SqlColumnMasterKeyModel masterKey = DataReaderHelper.FindModelByName(this.columnMasterKeys, reader.GetString(reader.GetOrdinal("column_master_key_name")), ref this.masterKeyIndex) as SqlColumnMasterKeyModel;
      SqlColumnEncryptionKeyModel encryptionKey = DataReaderHelper.FindModelByName(this.columnEncryptionKeys, reader.GetString(reader.GetOrdinal("name")), ref this.encryptionKeyIndex) as SqlColumnEncryptionKeyModel;
      EncryptionKeyValue encryptionKeyValue = new EncryptionKeyValue();
      encryptionKeyValue.Algorithm = reader.GetString(reader.GetOrdinal("encryption_algorithm_name"));
      // The reference copies location, name and type from the master key that was found, and also
      // keeps the model itself in Object.
      encryptionKeyValue.ColumnMasterKey = (IDbObjectReference) new DbObjectReference()
      {
        Location = ((DbObjectModel) masterKey).Location,
        Name = ((DbObjectModel) masterKey).Name,
        Type = ((DbObjectModel) masterKey).Type,
        Object = (IDbObjectModel) masterKey
      };
      // Called with a null buffer, GetBytes returns the full length of the field, and that length
      // sizes the array; the second call copies the bytes into it. A 40-byte value gives a
      // 40-element array.
      byte[] encryptedValue = new byte[reader.GetBytes(reader.GetOrdinal("encrypted_value"), 0L, (byte[]) null, 0, 0)];
      reader.GetBytes(reader.GetOrdinal("encrypted_value"), 0L, encryptedValue, 0, encryptedValue.Length);
      encryptionKeyValue.EncryptedValue = encryptedValue;
      // A key with several values, such as one per master key, gains one entry per row here.
      encryptionKey.Values.Add(encryptionKeyValue);
    }
  }
}
