namespace FullTextIndexes
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.SqlServer;

	internal class FullTextIndexQuery : ExtendedPropertyReaderBase
	{
		public FullTextIndexQuery(DbObjectType type)
			: base(type, type.ToString() + "FulltextIndex")
		{
		}

		public override string GetQuery(string filter)
		{
			if (this.IsCommandForBackup())
				throw new NotSupportedException();

			return string.Format(
				this.IsSqlServer2005OrNewer()
					? this.PrepareQuery(
@"SELECT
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
ORDER BY schema_name, o.name",
						new[] { this.GetIs2008Parameter(), this.GetIs2012Parameter(), this.GetIsBackupParameter() })
					: @"SELECT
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
WHERE tbl.type = {0}
ORDER BY USER_NAME(tbl.uid), tbl.name",
				CollectionQueryBase.ToTypeString(this.ParentType));
		}

		public override void Read(IDataReader reader)
		{
			SqlFullTextIndexModel indexInfo = new SqlFullTextIndexModel(new ObjectModelName(this.Context.NameConverter), this.GetNamespace());
			string name = reader.GetString(reader.GetOrdinal("index_name"));
			string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
			string parentName = indexInfo.Name = reader.GetString(reader.GetOrdinal("parent_name"));
			string catalogName = reader.GetString(reader.GetOrdinal("fulltext_catalog"));
			indexInfo.IsDisabled = !reader.GetBoolean(reader.GetOrdinal("is_enabled"));
			FillCheckTrackingState(reader, indexInfo);
			FillPopulationType(reader, indexInfo);
			indexInfo.AddReference(this.CreateReferenceInType(name, DbObjectType.Index, "Index_PrimaryIndex", this.GetNamespace()));
			indexInfo.AddReference(this.CreateReferenceInType(catalogName, DbObjectType.FulltextCatalog, "FullTextCatalog", this.GetNamespace()));

			if (IsSqlServer2008OrNewer())
			{
				if (this.Is2012OrNewer())
				{
					var searchPropertyList = DataReaderHelper.GetValueOrDefault<string>(reader, "property_list", null);
					if (!string.IsNullOrEmpty(searchPropertyList))
						indexInfo.SearchPropertyList = this.CreateReference(searchPropertyList, DbObjectType.SearchPropertyList, "SearchPropertyList");
				}

				string fileGroup = reader.GetString(reader.GetOrdinal("file_group"));
				indexInfo.AddReference(this.CreateReferenceInType(fileGroup, DbObjectType.FileGroup, "Filegroup", this.GetNamespace()));
				FillStoplistState(reader, indexInfo);
			}

			FillDescribeModel(indexInfo, schemaName, parentName);
		}

		private void FillPopulationType(IDataReader reader, SqlFullTextIndexModel indexInfo)
		{
			string populationType = Convert.ToString(reader.GetValue(reader.GetOrdinal("population_type")));
			switch (populationType)
			{
				case "F":
					indexInfo.CrawlType = PopulationType.Full;
					break;
				case "I":
					indexInfo.CrawlType = PopulationType.Incremental;
					break;
				case "U":
					indexInfo.CrawlType = PopulationType.Update;
					break;
				case "P":
					indexInfo.CrawlType = PopulationType.Paused;
					break;
			}
		}

		private void FillCheckTrackingState(IDataReader reader, SqlFullTextIndexModel info)
		{
			string QueryName = Convert.ToString(reader.GetValue(reader.GetOrdinal("change_tracking_state"))).Trim();
			switch (QueryName)
			{
				case "M":
				case "1":
					info.ChangeTrackingState = ChangeTracking.Manual;
					break;
				case "A":
				case "2":
					info.ChangeTrackingState = ChangeTracking.Auto;
					break;
				case "O":
				case "0":
					info.ChangeTrackingState = ChangeTracking.Off;
					break;
			}
		}

		private void FillStoplistState(IDataReader reader, SqlFullTextIndexModel info)
		{
			int stoplistState = reader.GetInt32(reader.GetOrdinal("stoplist_value"));
			switch (stoplistState)
			{
				case -1:
					info.StoplistState = StoplistLocation.Off;
					break;
				case 0:
					info.StoplistState = StoplistLocation.System;
					break;
				default:
					info.StoplistState = StoplistLocation.Custom;
					string listName = DataReaderHelper.GetValueOrDefault<string>(reader, "stoplist_name", null);
					if (!string.IsNullOrEmpty(listName))
						info.Stoplist = this.CreateReference(listName, DbObjectType.FulltextStoplist, "Stoplist");
					break;
			}
		}
	}
}
