namespace DefaultConstraints
{
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using Devart.SytaTor.DbObjectModels;

    internal class DefaultConstraintReader : DefaultConstraintReaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultConstraintReader(Devart.SytaTor.DbObjectType type)
            : base(type, "DefaultConstraints" + "_" + type.ToString(), false, false)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string filter)
        {
            return string.Format(PreprocessQuery(@"SELECT
    s.name AS schema_name
  , o.name AS parent_name
  , c.name
  , c.is_system_named
  , c.definition AS default_definition
  , col.name AS column_name
#if(is_2012&&!is_azure)#
  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system
#else#
  , null AS is_system
#endif#
FROM sys.default_constraints c WITH (NOLOCK)
  JOIN sys.schemas s WITH (NOLOCK) ON c.schema_id = s.schema_id
  JOIN sys.objects o WITH (NOLOCK) ON c.parent_object_id = o.object_id
  LEFT JOIN sys.columns col WITH (NOLOCK) ON col.object_id = c.parent_object_id AND col.column_id = c.parent_column_id
#if(is_2012&&!is_azure)#
  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = c.parent_object_id AND fsd.object_id = c.object_id
#endif#
WHERE
#if(is_backup)#
  RTRIM(o.type) IN ({0})
#else#
  o.type IN ({0})
#endif#
ORDER BY
  s.name, parent_name, c.name", new KeyValuePair<string, object>[] { this.BackupParameter(), this.Is2012Parameter(), this.AzureParameter() }), CollectionQueryBase.InControl(this.SqlObjectType));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            string schema = reader.GetString(reader.GetOrdinal("schema_name"));
            string parent = reader.GetString(reader.GetOrdinal("parent_name"));
            Devart.SytaTor.DbObjectModels.SqlServer.SqlDefaultConstraintModel model = this.ReadConstraintDefinition(reader);

            this.SetObjectIdentifier(model, schema, parent);
            model.GetReference("DefaultConstraint_Column").Parent = model.Parent;
        }
    }
}
