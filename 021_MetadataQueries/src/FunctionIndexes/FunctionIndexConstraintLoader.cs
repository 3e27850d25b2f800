/*
 * Loads indexes and key constraints defined on table-valued functions, one row per index, sorted
 * by schema, function and index name. GetQuery chooses between two SQL templates. Azure SQL
 * Database gets a version with is_system fixed to NULL. Other servers get a version that, under
 * the 2012 condition, computes is_system from a join on file table system objects. Both templates
 * contain #if/#else/#endif blocks that PreprocessQuery resolves using the 2008 and 2012
 * conditions. ResolveDataType is overridden so that a resolved type is replaced by the data type
 * of its first parameter member.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using rrMjAlXUIE1f7E3VokF;

namespace FunctionIndexes
{
  internal class FunctionIndexConstraintLoader : TableValuedLoaderBase
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FunctionIndexConstraintLoader()
      : base(DbObjectType.TableValuedFunction, "FunctionIndexConstraints", false, false)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string filter)
    {
      // In both templates, filter_definition is read from sys.indexes only under the 2008
      // condition and is NULL otherwise. The LEFT JOIN on sys.key_constraints leaves type NULL for
      // a plain index that backs no primary key or unique constraint, and COALESCE then turns the
      // missing is_system_named into 0.
      string format = !this.IsMsSqlAzure() ? "SELECT\r\n    s.name AS schema_name\r\n  , o.name AS parent_name\r\n  , i.name\r\n  , RTRIM(k.type) AS type\r\n  , CAST(COALESCE(k.is_system_named, 0) AS BIT) AS is_system_named\r\n  , i.is_disabled\r\n  , i.is_unique\r\n  , i.is_unique_constraint\r\n  , i.is_padded\r\n  , i.fill_factor\r\n  , i.ignore_dup_key\r\n  , st.no_recompute AS is_statistic_no_recompute\r\n  , i.allow_row_locks\r\n  , i.allow_page_locks\r\n  , i.type AS index_type\r\n#if(is_2008)#\r\n  , i.filter_definition\r\n#else#\r\n  , null AS filter_definition\r\n#endif#\r\n#if(is_2012)#\r\n  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system\r\n#else#\r\n  , null AS is_system\r\n#endif#\r\nFROM sys.objects AS t WITH (NOLOCK)\r\nINNER JOIN sys.indexes AS i WITH (NOLOCK)\r\n  ON (i.index_id > '0'\r\n  AND i.is_hypothetical = 0)\r\n  AND (i.object_id = t.object_id)\r\nLEFT JOIN sys.objects AS o WITH (NOLOCK)\r\n  ON i.object_id = o.object_id\r\nLEFT JOIN sys.schemas AS s WITH (NOLOCK)\r\n  ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.stats AS st WITH (NOLOCK)\r\n  ON st.stats_id = i.index_id\r\n  AND st.object_id = i.object_id\r\nLEFT JOIN sys.key_constraints AS k WITH (NOLOCK)\r\n  ON k.parent_object_id = i.object_id\r\n  AND k.unique_index_id = i.index_id\r\n#if(is_2012)#\r\nLEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK)\r\n  ON fsd.parent_object_id = k.parent_object_id\r\n  AND fsd.object_id = k.object_id\r\n#endif#\r\nWHERE o.type IN ('FN', 'IF', 'TF', 'AF', 'FS', 'FT')\r\nAND i.index_id > 0\r\nAND i.is_hypothetical = 0\r\nORDER BY schema_name, parent_name, i.name" : "\r\nSELECT\r\n    s.name AS schema_name\r\n  , o.name AS parent_name\r\n  , i.name\r\n  , RTRIM(k.type) AS type\r\n  , CAST(COALESCE(k.is_system_named, 0) AS BIT) AS is_system_named\r\n  , i.is_disabled\r\n  , i.is_unique\r\n  , i.is_unique_constraint\r\n  , i.is_padded\r\n  , i.fill_factor\r\n  , i.ignore_dup_key\r\n  , st.no_recompute AS is_statistic_no_recompute\r\n  , i.allow_row_locks\r\n  , i.allow_page_locks\r\n  , i.type AS index_type\r\n  , null AS is_system\r\n#if(is_2008)#\r\n  , i.filter_definition\r\n#else#\r\n  , null AS filter_definition\r\n#endif#\r\nFROM sys.objects AS t WITH (NOLOCK)\r\nINNER JOIN sys.indexes AS i WITH (NOLOCK)\r\n  ON (i.index_id > '0'\r\n  AND i.is_hypothetical = 0)\r\n  AND (i.object_id = t.object_id)\r\nLEFT JOIN sys.objects AS o WITH (NOLOCK)\r\n  ON i.object_id = o.object_id\r\nLEFT JOIN sys.schemas AS s WITH (NOLOCK)\r\n  ON o.schema_id = s.schema_id\r\nLEFT JOIN sys.stats AS st WITH (NOLOCK)\r\n  ON st.stats_id = i.index_id\r\n  AND st.object_id = i.object_id\r\nLEFT JOIN sys.key_constraints AS k WITH (NOLOCK)\r\n  ON k.parent_object_id = i.object_id\r\n  AND k.unique_index_id = i.index_id\r\nWHERE o.type IN ('FN', 'IF', 'TF', 'AF', 'FS', 'FT')\r\nAND i.index_id > 0\r\nAND i.is_hypothetical = 0\r\nORDER BY schema_name, parent_name, i.name";
      // The same condition array is passed for both templates. The Azure template has no is_2012
      // block, so that condition finds nothing to resolve in it.
      return this.PreprocessQuery(format, new KeyValuePair<string, object>[] { this.GetIs2008Condition(), this.GetIs2012Condition() });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IDbObjectModel ResolveDataType(string name, string schemaName = null)
    {
      // The base result is expected to contain at least one Parameter member, and the data type
      // model of the first one is returned; with no Parameter member, the [0] lookup fails.
      return ((ParameterModel) (SqlParameterModel) base.ResolveDataType(name, schemaName).Members.GetMembersOfType(DbObjectType.Parameter)[0]).DataType.Object;
    }
  }
}
