using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SourceControl.SqlServer;

namespace XXgxZm6ldSEnBmpXA2
{
  /// <summary>
  /// 021's reader of the columns of objects of one kind (its ServerReaderProvider makes one for tables, views and
  /// table valued functions; the table types' reader gives its own query): a row's column (its data type with sizes,
  /// nullability, identity, computed text, collation, ROWGUIDCOL, FILESTREAM, SPARSE, column set) kept among the
  /// members of its object, which the reader it depends on made. Its query is 021's Queries.Columns (before 2005
  /// Queries.Columns2000) for the sys.objects type codes of its kind.
  /// </summary>
  internal class DbObjectReader : ParameterQueryBase
  {
    private readonly DbObjectType objectType;

    public DbObjectReader(DbObjectType objectType)
      : base("Columns_" + objectType, new[] { objectType })
    {
      this.objectType = objectType;
    }

    public override string GetQuery(string database)
    {
      string query = Is2005() ? FormatQuery(Queries.Columns, GetIs2008Parameter()) : Queries.Columns2000;
      return string.Format(query, GetTypeCodes(objectType));
    }

    public override void Read(IDataReader reader)
    {
      var column = new SqlColumnModel(new ObjectModelName(Context.NameConverter), GetLocation());
      column.Name = reader.GetString(reader.GetOrdinal("column_name"));
      column.DataType = CreateDataTypeReference(reader, "user_type", true);
      column.Nullable = reader.GetBoolean(reader.GetOrdinal("is_nullable"));
      column.IsRowguidcol = reader.GetBoolean(reader.GetOrdinal("is_rowguidcol"));
      column.IsIdentity = reader.GetBoolean(reader.GetOrdinal("is_identity"));
      if (column.IsIdentity)
      {
        column.IdentitySeed = DataReaderHelper.GetValueOrDefault(reader, "identity_seed", 0L);
        column.IdentityIncrement = DataReaderHelper.GetValueOrDefault(reader, "identity_increment", 0L);
      }
      column.IsUnique = DataReaderHelper.GetValueOrDefault(reader, "is_unique", false);
      column.IsComputed = reader.GetBoolean(reader.GetOrdinal("is_computed"));
      if (column.IsComputed)
      {
        column.ComputeExpression = DataReaderHelper.GetValueOrDefault(reader, "computed_text", string.Empty);
        column.IsPersisted = DataReaderHelper.GetValueOrDefault(reader, "is_persisted", false);
      }
      column.NotForReplication = DataReaderHelper.GetValueOrDefault(reader, "is_not_for_replication", false);
      column.Collation = DataReaderHelper.GetValueOrDefault<string>(reader, "collation", null);
      column.IsFilestream = DataReaderHelper.GetValueOrDefault(reader, "is_filestream", false);
      column.IsSparse = DataReaderHelper.GetValueOrDefault(reader, "is_sparse", false);
      column.IsColumnSet = DataReaderHelper.GetValueOrDefault(reader, "is_xml_column_set", false);
      FillDescribeModel(column, reader.GetString(reader.GetOrdinal("schema_name")), reader.GetString(reader.GetOrdinal("object_name")));
    }
  }
}
