using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
	class FullTextIndexColumnsReader : j9HL
	{
		readonly DbObjectType parentType;

		public FullTextIndexColumnsReader(DbObjectType p, string t, string st)
			: base(p | DbObjectType.Index, "FulltextIndexColumns_" + p, t, st)
		{
			parentType = p;
		}
		public override string GetQuery(string p)
		{
			if (IsAzure())
				throw new NotSupportedException();
			return String.Format(IsVersion2000()
				? @"SELECT
  USER_NAME(tbl.uid) AS schema_name,
  tbl.name AS parent_name,
  cols.name AS column_name,
  cols.[language],
  type_cols.name AS type_column_name
FROM sysindexes AS si WITH (NOLOCK)
JOIN sysobjects AS tbl WITH (NOLOCK) ON si.id = tbl.id
JOIN dbo.syscolumns AS cols WITH (NOLOCK)
    ON COLUMNPROPERTY(si.id, cols.name, 'IsFulltextIndexed') <> 0 AND cols.id = si.id
LEFT JOIN dbo.syscolumns AS type_cols WITH (NOLOCK)
    ON COLUMNPROPERTY(si.id, type_cols.name, 'IsTypeForFullTextBlob') <> 0 AND type_cols.id = si.id
WHERE
  INDEXPROPERTY(si.id, si.name, 'IsFulltextKey') <> 0
  AND tbl.type = {0}
  AND tbl.name = N{1}
  AND USER_NAME(tbl.uid) = N{2}
ORDER BY schema_name, tbl.name"
				: LocalizeQuery(@"SELECT
  SCHEMA_NAME(objects.schema_id) AS schema_name,
  objects.name AS parent_name,
  fullTextColumns.[name] AS column_name,
  index_columns.language_id AS language,
#if(is_2012)#
  index_columns.statistical_semantics,
#endif#
  columns.[name] AS type_column_name
FROM sys.fulltext_index_columns AS index_columns WITH (NOLOCK)
JOIN sys.columns AS fullTextColumns WITH (NOLOCK)
  ON index_columns.column_id = fullTextColumns.column_id AND index_columns.[object_id] = fullTextColumns.[object_id]
JOIN sys.objects AS objects WITH (NOLOCK)
  ON fullTextColumns.[object_id] = objects.[object_id]
LEFT JOIN sys.columns AS columns WITH (NOLOCK)
  ON columns.column_id = index_columns.type_column_id
  AND columns.[object_id] = fullTextColumns.[object_id]
JOIN sys.schemas AS schemas WITH (NOLOCK) ON schemas.schema_id = objects.schema_id
WHERE
#if(is_backup)#
  RTRIM(objects.type) IN ({0})
#else#
  objects.type IN ({0})
#endif#
  AND objects.name = N{1}
  AND SCHEMA_NAME(objects.schema_id) = N{2}
ORDER BY schemas.name, objects.name",
				new KeyValuePair<string, object>("is_backup", IsBackupReader()),
				new KeyValuePair<string, object>("is_2012", IsVersion2012())),
				parentType.ToCharablePhysicalName(),
				Name.Quote().SqlValue,
				ObjectSchema.Quote().SqlValue);
		}
		public override void Read(IDataReader r)
		{
			var s = r.GetString(r.GetOrdinal("schema_name"));
			var t = r.GetString(r.GetOrdinal("parent_name"));
			var pn = t;

			var p = GetReadObject(pn, t, s) ?? CreateParentModel(pn, s);
			var i = (SqlFullTextIndexModel)p;

			var col = r.GetString(r.GetOrdinal("column_name"));
			var tcn = r.IsDBNull(r.GetOrdinal("type_column_name")) ? null : r.GetString(r.GetOrdinal("type_column_name"));
			var L = System.Convert.ToString(r.GetValue(r.GetOrdinal("language")), System.Globalization.CultureInfo.InvariantCulture);
			bool ss = false;
			if (IsVersion2012())
				ss = System.Convert.ToInt32(r.GetValue(r.GetOrdinal("statistical_semantics"))) != 0;

			IDbObjectReference cf = CreateReference(p, col, DbObjectType.Column, "TargetColumns");
			IDbObjectReference tct = null;
			if (!String.IsNullOrEmpty(tcn))
				tct = CreateReference(p, tcn, DbObjectType.Column, "TargetTypeColumns");

			var fcd = new FullTextIndexColumnDetails(cf, tct, L, ss);
			i.ColumnsDetails.Add(fcd);
		}
	}
}
