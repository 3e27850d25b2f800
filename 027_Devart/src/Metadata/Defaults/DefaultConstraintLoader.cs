/*
 * Builds a lookup query for one named default object in one schema and turns each returned row
 * into a default model filed under its schema. GetQuery picks one of three query texts by server
 * version and fills in the name and schema placeholders. Read expects the column aliases those
 * queries share, plus is_system when the server is 2012 or later.
 */
namespace Metadata.Defaults
{
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using clRBOsqhlpjiLABc77D;

    internal class DefaultConstraintLoader : ObjectLoaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefaultConstraintLoader(string objectName, string schemaName)
            : base("Defaults", objectName, schemaName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string parameter)
        {
            string query = @"SELECT
  schemas.name AS default_schema,
  defaults.name AS default_name,
  dfn.text AS bound_object_expression
FROM dbo.sysobjects AS defaults WITH(NOLOCK)
INNER JOIN dbo.sysusers AS schemas WITH(NOLOCK) ON defaults.uid = schemas.uid
LEFT JOIN dbo.syscomments AS dfn WITH(NOLOCK) ON defaults.id = dfn.id
WHERE
  RTRIM(defaults.type) = 'D' AND OBJECTPROPERTY(defaults.id, 'IsDefault') = 1 AND defaults.name = N{0} AND schemas.name = N{1}
ORDER BY schemas.name, defaults.name";
            // The version checks run in order and each one that passes overwrites the query. A
            // 2014 server therefore ends with the 2012 text, and a 2008 server with the 2005 text.
            if (IsServer2005OrLater())
            {
                query = @"SELECT
  schemas.name AS default_schema,
  defaults.name AS default_name,
  dfn.definition AS bound_object_expression
FROM sys.objects AS defaults WITH(NOLOCK)
INNER JOIN sys.schemas AS schemas WITH(NOLOCK) ON defaults.schema_id = schemas.schema_id
INNER JOIN sys.sql_modules AS dfn WITH(NOLOCK) ON defaults.object_id = dfn.object_id
WHERE
  RTRIM(defaults.type) = 'D' AND defaults.name = N{0} AND schemas.name = N{1}
ORDER BY schemas.name, defaults.name";
            }
            if (IsServer2012OrLater())
            {
                // ApplyQueryConditions resolves the #if(!is_azure)# blocks using the Azure
                // condition, which decides whether the is_system column and the filetable join
                // stay in the text.
                query = ApplyQueryConditions(
                    "SELECT\r\n  schemas.name AS default_schema,\r\n  defaults.name AS default_name,\r\n#if(!is_azure)#\r\n  CAST" +
                    "(CASE WHEN fsdo.object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system,\r\n#endif#\r\n  dfn.def" +
                    "inition AS bound_object_expression\r\nFROM sys.objects AS defaults WITH(NOLOCK)\r\n#if(!is_azure)#\r" +
                    "\nLEFT JOIN sys.filetable_system_defined_objects as fsdo\r\n  ON defaults.parent_object_id = fsdo." +
                    "parent_object_id AND defaults.object_id = fsdo.object_id\r\n#endif#\r\nINNER JOIN sys.schemas AS sc" +
                    "hemas WITH(NOLOCK) ON defaults.schema_id = schemas.schema_id\r\nINNER JOIN sys.sql_modules AS dfn W" +
                    "ITH(NOLOCK) ON defaults.object_id = dfn.object_id\r\nWHERE\r\n  RTRIM(defaults.type) = \'D\' AND defau" +
                    "lts.name = N{0} AND schemas.name = N{1}\r\nORDER BY schemas.name, defaults.name",
                    new KeyValuePair<string, object>[] { GetAzureCondition() });
            }

            // In every variant, {0} and {1} follow an N prefix; they receive the quoted object
            // name and the quoted schema name, in that order.
            return string.Format(query, QuoteString(GetObjectName()), QuoteString(GetSchemaName()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            var model = new SqlDefaultModel(new ObjectModelName(Context.NameConverter), GetLocation());
            string schemaName = reader.GetString(reader.GetOrdinal("default_schema"));
            model.Name = reader.GetString(reader.GetOrdinal("default_name"));
            SetDefaultExpression(model, reader.GetString(reader.GetOrdinal("bound_object_expression")));

            // is_system is read only on servers that got the 2012 query, and ReadValue is given
            // false as the fallback value.
            if (IsServer2012OrLater())
                model.IsSystem = ReadValue<bool>(reader, "is_system", false);

            // The schema name read from the row is passed here rather than stored on the model.
            AddSchemaObject(model, schemaName, null);
        }
    }
}
