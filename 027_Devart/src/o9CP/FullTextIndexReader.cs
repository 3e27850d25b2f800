using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
	class FullTextIndexReader : j9HL
	{
		public FullTextIndexReader(DbObjectType t, string n, string st)
			: base(t, t + "FulltextIndex", n, st)
		{
		}
		public override string GetQuery(string p)
		{
			if (IsAzure())
				throw new NotSupportedException();
			return String.Format(IsVersion2000()
				? @"SELECT
  USER_NAME(tbl.uid) AS schema_name,
  tbl.name AS parent_name,
  CAST(OBJECTPROPERTY(tbl.id,'TableHasActiveFulltextIndex') AS bit) AS is_enabled,
  cat.name AS fulltext_catalog,
  OBJECTPROPERTY(tbl.id, 'TableFullTextPopulateStatus') AS population_type,
  COALESCE(OBJECTPROPERTY(tbl.id,'TableFullTextBackgroundUpdateIndexOn'), 0) + COALESCE(OBJECTPROPERTY(tbl.id,'TableFullTextChangeTrackingOn'), 0) AS [change_tracking_state],
  si.name AS index_name
FROM
  dbo.sysobjects AS tbl WITH (NOLOCK)
  INNER JOIN sysfulltextcatalogs AS cat WITH (NOLOCK) ON (cat.ftcatid = OBJECTPROPERTY(tbl.id, 'TableFullTextCatalogId')) AND (1=CAST(OBJECTPROPERTY(tbl.id, 'TableFullTextCatalogId') AS bit))
  INNER JOIN sysindexes AS si WITH (NOLOCK) ON si.id = tbl.id and INDEXPROPERTY(tbl.id, si.name, 'IsFulltextKey') <> 0
WHERE tbl.type = {0} AND tbl.name = N{1} AND USER_NAME(tbl.uid) = N{2}
ORDER BY USER_NAME(tbl.uid), tbl.name"
				: LocalizeQuery(@"SELECT
  o.name AS parent_name
, SCHEMA_NAME(o.schema_id) AS schema_name
, i.name AS index_name
, fi.is_enabled AS is_enabled
, fi.change_tracking_state AS change_tracking_state
, fi.crawl_type AS population_type
, fc.name AS fulltext_catalog
#if(is_2008)#
, COALESCE(fi.stoplist_id, -1) AS stoplist_value
, fs.name AS stoplist_name
#if(is_2012)#
, rspl.name AS property_list
#endif#
, ds.name AS file_group
#endif#
FROM sys.fulltext_indexes fi WITH (NOLOCK)
JOIN sys.objects o WITH (NOLOCK) ON fi.object_id = o.object_id
JOIN sys.indexes i WITH (NOLOCK) ON o.object_id = i.object_id AND fi.unique_index_id = i.index_id
JOIN sys.fulltext_catalogs fc WITH (NOLOCK) ON fi.fulltext_catalog_id = fc.fulltext_catalog_id
#if(is_2008)#
LEFT JOIN sys.fulltext_stoplists fs WITH (NOLOCK) ON fi.stoplist_id <> 0 AND fi.stoplist_id = fs.stoplist_id
#if(is_2012)#
LEFT JOIN sys.registered_search_property_lists rspl WITH (NOLOCK) ON fi.property_list_id = rspl.property_list_id
#endif#
JOIN sys.data_spaces ds WITH (NOLOCK) ON fi.data_space_id = ds.data_space_id
#endif#
WHERE
#if(is_backup)#
  RTRIM(o.type) IN ({0})
#else#
  o.type IN ({0})
#endif#
  AND o.name = N{1} AND SCHEMA_NAME(o.schema_id) = N{2}
ORDER BY schema_name, o.name",
				new KeyValuePair<string, object>("is_backup", IsBackupReader()),
				new KeyValuePair<string, object>("is_2012", IsVersion2012()),
				new KeyValuePair<string, object>("is_2008", IsVersion2008())),
				ObjectType.ToCharablePhysicalName(),
				Name.Quote().SqlValue,
				ObjectSchema.Quote().SqlValue);
		}
		public override void Read(IDataReader r)
		{
			var i = new SqlFullTextIndexModel(new ObjectModelName(Context.NameConverter), GetUpper());
			var index = r.GetString(r.GetOrdinal("index_name"));
			var sc = r.GetString(r.GetOrdinal("schema_name"));
			var s = i.Name = r.GetString(r.GetOrdinal("parent_name"));
			var catalog = r.GetString(r.GetOrdinal("fulltext_catalog"));
			i.IndexState = r.GetBoolean(r.GetOrdinal("is_enabled"))
				? IndexState.Enabled
				: IndexState.Disabled;
			ReadChangeTrackingState(r, i);
			ReadPopulationType(r, i);
			i.AddReference(CreateReference(index, DbObjectType.Index, "Index_PrimaryIndex", GetUpper()));
			i.AddReference(CreateReference(catalog, DbObjectType.FulltextCatalog, "FullTextCatalog", GetUpper()));

			if (IsVersion2008OrLater())
			{
				if (IsVersion2012())
				{
					var pl = r.GetValueOrNull<string>("property_list", null);
					if (!String.IsNullOrEmpty(pl))
						i.SearchPropertyList = CreateReference(pl, DbObjectType.SearchPropertyList, "SearchPropertyList");
				}
				var file_group = r.GetString(r.GetOrdinal("file_group"));
				i.AddReference(CreateReference(file_group, DbObjectType.FileGroup, "Filegroup", GetUpper()));
				ReadStoplist(r, i);
			}

			AttachModel(i, sc, s);
		}
		void ReadPopulationType(IDataReader r, SqlFullTextIndexModel i)
		{
			var type = Convert.ToString(r.GetValue(r.GetOrdinal("population_type")));
			switch (type)
			{
				case "F":
					i.CrawlType = PopulationType.FullPopulation;
					break;
				case "I":
					i.CrawlType = PopulationType.IncrementalPopulation;
					break;
				case "U":
					i.CrawlType = PopulationType.UpdatePopulation;
					break;
				case "P":
					i.CrawlType = PopulationType.Paused;
					break;
			}
		}
		void ReadChangeTrackingState(IDataReader r, SqlFullTextIndexModel i)
		{
			var state = Convert.ToString(r.GetValue(r.GetOrdinal("change_tracking_state"))).Trim();
			switch (state)
			{
				case "M":
				case "1":
					i.ChangeTrackingState = ChangeTracking.Manual;
					break;
				case "A":
				case "2":
					i.ChangeTrackingState = ChangeTracking.Automatic;
					break;
				case "O":
				case "0":
					i.ChangeTrackingState = ChangeTracking.Off;
					break;
			}
		}
		void ReadStoplist(IDataReader r, SqlFullTextIndexModel i)
		{
			var value = r.GetInt32(r.GetOrdinal("stoplist_value"));
			switch (value)
			{
				case -1:
					i.StoplistState = StoplistLocation.None;
					return;
				case 0:
					i.StoplistState = StoplistLocation.System;
					return;
				default:
					i.StoplistState = StoplistLocation.User;
					break;
			}
			var stoplist = r.GetValueOrNull<string>("stoplist_name", null);
			if (!String.IsNullOrEmpty(stoplist))
				i.Stoplist = CreateReference(stoplist, DbObjectType.FulltextStoplist, "Stoplist");
		}
	}
}
