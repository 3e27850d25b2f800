using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace ForeignKeys
{
    internal class ForeignKeyLoader : ExtendedPropertyReaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ForeignKeyLoader()
            : base(DbObjectType.Table, "ForeignKeys")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string version)
        {
            if (!Is2005())
                throw new System.NotSupportedException();

            return FormatQuery(
@"SELECT
    s.name AS schema_name
  , o.name AS parent_name
  , fk.name
  , fk.is_system_named
  , fk.is_not_for_replication
  , fk.is_disabled
  , fk.is_not_trusted
  , rs.name AS referenced_schema
  , rt.name AS referenced_table
  , rc.name AS referenced_constraint
  , fk.delete_referential_action_desc
  , fk.update_referential_action_desc
#if(is_2012&&!is_azure)#
  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system
#endif#
FROM sys.foreign_keys fk WITH (NOLOCK)
  JOIN sys.objects o WITH (NOLOCK) ON o.object_id = fk.parent_object_id
  JOIN sys.schemas s WITH (NOLOCK) ON o.schema_id = s.schema_id
  JOIN sys.objects rt WITH (NOLOCK) ON rt.object_id = fk.referenced_object_id
  JOIN sys.schemas rs WITH (NOLOCK) ON rt.schema_id = rs.schema_id
  LEFT JOIN sys.indexes rc WITH (NOLOCK) ON rc.object_id = fk.referenced_object_id AND rc.index_id = fk.key_index_id
#if(is_2012&&!is_azure)#
  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = fk.parent_object_id AND fsd.object_id = fk.object_id
#endif#
ORDER BY s.name, parent_name, fk.name",
                new[] { GetParentTypeParameter(), GetParentNameParameter() });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader r)
        {
            var model = new SqlForeignKeyModel(new ObjectModelName(Context.NameConverter), GetModelContext());

            string schema = r.GetString(r.GetOrdinal("schema_name"));
            string parentName = r.GetString(r.GetOrdinal("parent_name"));
            string referencedSchema = r.GetString(r.GetOrdinal("referenced_schema"));
            string referencedTable = r.GetString(r.GetOrdinal("referenced_table"));

            model.TargetTable = CreateSchemaReference(referencedSchema, referencedTable,
                DbObjectType.Table, "TargetObject");
            model.Name = r.GetString(r.GetOrdinal("name"));

            model.IsSystemNamed = r.GetBoolean(r.GetOrdinal("is_system_named"));

            string option = r.GetString(r.GetOrdinal("delete_referential_action_desc")).Replace('_', ' ');
            if (!string.IsNullOrEmpty(option))
                model.Actions["delete"] = option;
            option = r.GetString(r.GetOrdinal("update_referential_action_desc")).Replace('_', ' ');
            if (!string.IsNullOrEmpty(option))
                model.Actions["update"] = option;

            model.ReferencedConstraint = DataReaderHelper.GetValueOrDefault<string>(r, "referenced_constraint", string.Empty);
            model.IsNotForReplication = r.GetBoolean(r.GetOrdinal("is_not_for_replication"));
            model.IsDisabled = r.GetBoolean(r.GetOrdinal("is_disabled"));
            model.IsNotTrusted = r.GetBoolean(r.GetOrdinal("is_not_trusted"));

            if (Is2012() && !IsAzure())
            {
                model.IsSystem = DataReaderHelper.GetValueOrDefault<bool>(r, "is_system", false);
            }

            AddChildModel(model, schema, parentName);
        }
    }
}
