using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
	class FunctionIndexConstraintsReader : g9Hk
	{
		public FunctionIndexConstraintsReader(string t, string sts)
			: base(DbObjectType.TableValuedFunction, t, sts, "FunctionIndexConstraints", false, false)
		{
		}
		public override string GetQuery(string p)
		{
			string commandText = IsAzure()
				? @"
SELECT
    s.name AS schema_name
  , o.name AS parent_name
  , i.name
  , RTRIM(k.type) AS type
  , CAST(COALESCE(k.is_system_named, 0) AS BIT) AS is_system_named
  , i.is_disabled
  , i.is_unique
  , i.is_unique_constraint
  , i.is_padded
  , i.fill_factor
  , i.ignore_dup_key
  , st.no_recompute AS is_statistic_no_recompute
  , i.allow_row_locks
  , i.allow_page_locks
  , i.type AS index_type
  , null AS is_system
#if(is_2008)#
  , i.filter_definition
#else#
  , null AS filter_definition
#endif#
FROM sys.objects AS t WITH (NOLOCK)
INNER JOIN sys.indexes AS i WITH (NOLOCK)
  ON (i.index_id > '0'
  AND i.is_hypothetical = 0)
  AND (i.object_id = t.object_id)
LEFT JOIN sys.objects AS o WITH (NOLOCK)
  ON i.object_id = o.object_id
LEFT JOIN sys.schemas AS s WITH (NOLOCK)
  ON o.schema_id = s.schema_id
LEFT JOIN sys.stats AS st WITH (NOLOCK)
  ON st.stats_id = i.index_id
  AND st.object_id = i.object_id
LEFT JOIN sys.key_constraints AS k WITH (NOLOCK)
  ON k.parent_object_id = i.object_id
  AND k.unique_index_id = i.index_id
WHERE o.type IN ('FN', 'IF', 'TF', 'AF', 'FS', 'FT')
    AND i.index_id > 0
    AND i.is_hypothetical = 0
    AND o.name = N{0}
    AND s.name = N{1}
ORDER BY schema_name, parent_name, i.name"
				: @"SELECT
    s.name AS schema_name
  , o.name AS parent_name
  , i.name
  , RTRIM(k.type) AS type
  , CAST(COALESCE(k.is_system_named, 0) AS BIT) AS is_system_named
  , i.is_disabled
  , i.is_unique
  , i.is_unique_constraint
  , i.is_padded
  , i.fill_factor
  , i.ignore_dup_key
  , st.no_recompute AS is_statistic_no_recompute
  , i.allow_row_locks
  , i.allow_page_locks
  , i.type AS index_type
#if(is_2008)#
  , i.filter_definition
#else#
  , null AS filter_definition
#endif#
#if(is_2012)#
  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system
#else#
  , null AS is_system
#endif#
FROM sys.objects AS t WITH (NOLOCK)
INNER JOIN sys.indexes AS i WITH (NOLOCK)
  ON (i.index_id > '0'
  AND i.is_hypothetical = 0)
  AND (i.object_id = t.object_id)
LEFT JOIN sys.objects AS o WITH (NOLOCK)
  ON i.object_id = o.object_id
LEFT JOIN sys.schemas AS s WITH (NOLOCK)
  ON o.schema_id = s.schema_id
LEFT JOIN sys.stats AS st WITH (NOLOCK)
  ON st.stats_id = i.index_id
  AND st.object_id = i.object_id
LEFT JOIN sys.key_constraints AS k WITH (NOLOCK)
  ON k.parent_object_id = i.object_id
  AND k.unique_index_id = i.index_id
#if(is_2012)#
LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK)
  ON fsd.parent_object_id = k.parent_object_id
  AND fsd.object_id = k.object_id
#endif#
WHERE o.type IN ('FN', 'IF', 'TF', 'AF', 'FS', 'FT') AND o.name = N{0} AND s.name = N{1}
AND i.index_id > 0
AND i.is_hypothetical = 0
ORDER BY schema_name, parent_name, i.name";

			return String.Format(LocalizeQuery(commandText,
				new KeyValuePair<string, object>("is_2012", IsVersion2012()),
				new KeyValuePair<string, object>("is_2008", IsVersion2008())),
			Name.Quote().SqlValue,
			ObjectSchema.Quote().SqlValue);
		}
		protected override IDbObjectModel CreateParentModel(string n, string sc = null)
		{
			var m = base.CreateParentModel(n, sc);
			return((SqlParameterModel)m.Members.GetMembersOfType(DbObjectType.Parameter)[0]).DataType.Object;
		}
	}
}
