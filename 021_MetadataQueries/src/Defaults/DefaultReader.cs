namespace Defaults
{
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using Devart.SytaTor.DbObjectModels;

    using System.Runtime.CompilerServices;

    internal class DefaultReader : ObjectReaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultReader()
            : base("Defaults")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schema)
        {
            if (this.Is2012OrLater())
            {
                return PreprocessQuery(@"SELECT
  schemas.name AS default_schema,
  defaults.name AS default_name,
#if(!is_azure)#
  CAST(CASE WHEN fsdo.object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system,
#endif#
  dfn.definition AS bound_object_expression
FROM sys.objects AS defaults WITH(NOLOCK)
#if(!is_azure)#
LEFT JOIN sys.filetable_system_defined_objects as fsdo
  ON defaults.parent_object_id = fsdo.parent_object_id AND defaults.object_id = fsdo.object_id
#endif#
INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON defaults.schema_id = schemas.schema_id
INNER JOIN sys.sql_modules AS dfn WITH(NOLOCK) ON defaults.object_id = dfn.object_id
WHERE
  RTRIM(defaults.type) = 'D'
ORDER BY schemas.name, defaults.name", new KeyValuePair<string, object>[] { this.AzureParameter() });
            }

            if (this.Is2005OrLater())
            {
                return @"SELECT
  schemas.name AS default_schema,
  defaults.name AS default_name,
  dfn.definition AS bound_object_expression
FROM sys.objects AS defaults WITH(NOLOCK)
INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON defaults.schema_id = schemas.schema_id
INNER JOIN sys.sql_modules AS dfn WITH(NOLOCK) ON defaults.object_id = dfn.object_id
WHERE
  RTRIM(defaults.type) = 'D'
ORDER BY schemas.name, defaults.name";
            }

            return @"SELECT
  schemas.name AS default_schema,
  defaults.name AS default_name,
  dfn.text AS bound_object_expression
FROM dbo.sysobjects AS defaults WITH(NOLOCK)
INNER JOIN dbo.sysusers AS schemas WITH(NOLOCK) ON defaults.uid = schemas.uid
LEFT JOIN dbo.syscomments AS dfn WITH(NOLOCK) ON defaults.id = dfn.id
WHERE
  RTRIM(defaults.type) = 'D' AND OBJECTPROPERTY(defaults.id, 'IsDefault') = 1
ORDER BY schemas.name, defaults.name";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            Devart.SytaTor.DbObjectModels.SqlServer.SqlDefaultModel model = new Devart.SytaTor.DbObjectModels.SqlServer.SqlDefaultModel(new ObjectModelName(this.Context.NameConverter), this.GetTypeMap());
            string schema = reader.GetString(reader.GetOrdinal("default_schema"));
            model.Name = reader.GetString(reader.GetOrdinal("default_name"));
            SetBoundValue(model, reader.GetString(reader.GetOrdinal("bound_object_expression")));
            if (this.Is2012OrLater() && !this.IsAzure())
            {
                model.IsSystem = DataReaderHelper.GetValueOrDefault<bool>(reader, "is_system", false);
            }

            this.SetSchemaAsParent(model, schema, null);
        }
    }
}
