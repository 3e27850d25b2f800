/*
 * Loads extended properties attached to individual columns of user-defined table types and
 * attaches each one to its column model. BeforeFetch must run first, because it fetches the
 * table-type column collection that Read searches on every row by schema, type and column name.
 */
namespace SqlServer.TableTypeExtendedProperties
{
    internal class TableTypeColumnExtendedPropertyReader
        : CollectionQueryBase
    {
        /// <summary>
        /// Column models of table types, searched by each Read call; it is null until BeforeFetch
        /// runs.
        /// </summary>
        private Devart.SytaTor.Repository.IDescribeModelCollection parentCollection;
        /// <summary>
        /// Search position passed by ref to FindModel, so whatever value one lookup leaves in it
        /// carries over to the next row's lookup.
        /// </summary>
        private int parentSearchIndex;

        public TableTypeColumnExtendedPropertyReader()
            : base("TableTypeColumnExtendedProperties")
        {
        }

        public override void BeforeFetch()
        {
            base.BeforeFetch();
            parentCollection = Context.GetCollection(
                (Devart.SytaTor.Repository.IServerReader)this,
                Devart.SytaTor.DbObjectType.UserTableType | Devart.SytaTor.DbObjectType.Column);
        }

        public override string GetQuery(string d)
        {
            // The minor_id > 0 filter, together with the join on column_id, keeps only
            // column-level properties. The SQL_VARIANT_PROPERTY columns describe the stored
            // value's base type, precision, scale, collation and length.
            return
@"SELECT
  SCHEMA_NAME(o.schema_id) AS schema_name,
  o.name AS object_name,
  c.name AS column_name,
  p.name,
  p.class,
  p.value AS property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.table_types AS o WITH(NOLOCK) ON p.major_id = o.user_type_id
JOIN sys.columns AS c WITH(NOLOCK) ON o.type_table_object_id = c.object_id AND p.minor_id = c.column_id
WHERE p.class = 8 AND p.minor_id > 0 
ORDER BY
  schema_name,
  o.name,
  p.minor_id,
  p.name";
        }

        public override void Read(System.Data.IDataReader d)
        {
            var item = ReadExtendedProperty(d);

            var schemaName = d.GetString(d.GetOrdinal("schema_name"));
            var tableName = d.GetString(d.GetOrdinal("object_name"));
            var columnName = d.GetString(d.GetOrdinal("column_name"));

            var parent = DataReaderHelper.FindModel(
                parentCollection, schemaName, tableName, columnName, ref parentSearchIndex);

            // A property whose column model is not found in the collection is dropped without
            // error. Otherwise it takes the column's RootUID as its own root and the column's UID
            // as its parent.
            if (parent != null)
            {
                ((Devart.SytaTor.DbObjectModels.DbObjectModel)item).RootUID = parent.RootUID;
                ((Devart.SytaTor.DbObjectModels.DbObjectModel)item).ParentUID = parent.UID;
                ((Devart.SytaTor.DbObjectModels.DbObjectModel)item).Parent = CreateParentReference(
                    schemaName, tableName, columnName, Devart.SytaTor.DbObjectType.Column, null);

                AddExtendedProperty(item, null);
            }
        }
    }
}
