using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SourceControl.SqlServer;

namespace dso5ZMaW014AXafKBQ
{
  /// <summary>
  /// 021's reader of the check constraints of objects of one kind (its ServerReaderProvider makes one for tables and
  /// one for table valued functions; the table types' reader gives its own query; the others run 021's Queries.CheckConstraints): a row's constraint (name, check
  /// expression, flags) kept under the object of its schema, and under that kind too.
  /// </summary>
  internal class TableIndexesReader : CollectionQueryBase
  {
    protected readonly DbObjectType ObjectType;

    public TableIndexesReader(DbObjectType objectType)
      : base("CheckConstraints_" + objectType)
    {
      ObjectType = objectType;
    }

    /// <summary>021's Queries.CheckConstraints for the sys.objects type codes of its kind (2005 and later).</summary>
    public override string GetQuery(string database)
    {
      if (!Is2005())
        throw new System.NotSupportedException();
      string query = FormatQuery(Queries.CheckConstraints, GetIs2012Parameter(), GetAzureQueryParameter(), GetIsBackupParameter());
      return string.Format(query, GetTypeCodes(ObjectType));
    }

    protected override DbObjectType ChildSecondType() { return ObjectType; }

    protected KeyValuePair<string, object> GetSql2012QueryParameter() { return GetIs2012Parameter(); }

    public override void Read(IDataReader reader)
    {
      var constraint = new SqlCheckConstraintModel(new ObjectModelName(Context.NameConverter), GetLocation());
      constraint.Name = reader.GetString(reader.GetOrdinal("name"));
      constraint.IsSystemNamed = reader.GetBoolean(reader.GetOrdinal("is_system_named"));
      constraint.IsNotForReplication = reader.GetBoolean(reader.GetOrdinal("is_not_for_replication"));
      constraint.Enabled = !reader.GetBoolean(reader.GetOrdinal("is_disabled"));
      constraint.IsNotTrusted = reader.GetBoolean(reader.GetOrdinal("is_not_trusted"));
      constraint.LogicalExpression = reader.GetString(reader.GetOrdinal("check_definition"));
      constraint.IsSystem = DataReaderHelper.GetValueOrDefault(reader, "is_system", false);
      AddChildModel(constraint, reader.GetString(reader.GetOrdinal("schema_name")), reader.GetString(reader.GetOrdinal("parent_name")));
    }
  }
}
