
/*
 * Fills spatial-index details into index models that are already in the repository. BeforeFetch
 * fetches the index collection for the given parent type. Read then finds each row's model by
 * schema, parent table and index name, and copies in the tessellation scheme, the bounding box,
 * the four grid levels and cells per object. Rows whose model is not found are skipped.
 */
namespace SpatialIndexQueries
{
	internal class SpatialIndexPropertiesQuery : CollectionQueryBase
	{
		/// <summary>
		/// Combined with the Index flag in BeforeFetch to choose which index collection is
		/// searched.
		/// </summary>
		private readonly Devart.SytaTor.DbObjectType parentType;
		private Devart.SytaTor.Repository.IDescribeModelCollection indexCollection;
		/// <summary>
		/// Search position passed by ref into FindModel, so it persists across rows.
		/// </summary>
		private int indexPosition;

		public SpatialIndexPropertiesQuery(Devart.SytaTor.DbObjectType parentType)
			: base("SpatialIndexProperties")
		{
			this.parentType = parentType;
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// Must run before Read; until then indexCollection is null.
			indexCollection = Context.GetCollection(this, this.parentType | Devart.SytaTor.DbObjectType.Index);
		}

		public override string GetQuery(string filter)
		{
			// Bounding-box values are COALESCEd to 0 and cast to float(53), which is double
			// precision, so the GetValueOrDefault<double> calls in Read match the column type.
			return @"SELECT
    s.name AS schema_name
  , t.name AS parent_name
  , si.name
  , si.tessellation_scheme
  , CAST(COALESCE(sit.bounding_box_xmax,0) AS float(53)) AS boundingbox_xmax
  , CAST(COALESCE(sit.bounding_box_xmin,0) AS float(53)) AS boundingbox_xmin
  , CAST(COALESCE(sit.bounding_box_ymax,0) AS float(53)) AS boundingbox_ymax
  , CAST(COALESCE(sit.bounding_box_ymin,0) AS float(53)) AS boundingbox_ymin
  , sit.level_1_grid_desc AS grid_level1
  , sit.level_2_grid_desc AS grid_level2
  , sit.level_3_grid_desc AS grid_level3
  , sit.level_4_grid_desc AS grid_level4
  , sit.cells_per_object
FROM sys.spatial_indexes AS si WITH (NOLOCK)
JOIN sys.spatial_index_tessellations AS sit WITH (NOLOCK) ON si.object_id = sit.object_id AND si.index_id = sit.index_id
JOIN sys.tables AS t WITH (NOLOCK) ON si.object_id = t.object_id
JOIN sys.schemas s WITH(NOLOCK) ON t.schema_id = s.schema_id
ORDER BY
  schema_name, parent_name, si.name";
		}

		public override void Read(System.Data.IDataReader reader)
		{
			string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
			string parentName = reader.GetString(reader.GetOrdinal("parent_name"));
			string indexName = reader.GetString(reader.GetOrdinal("name"));
			Devart.SytaTor.DbObjectModels.SqlServer.SqlSpatialIndexModel model = DataReaderHelper.FindModel(indexCollection, schemaName, parentName, indexName, ref indexPosition) as Devart.SytaTor.DbObjectModels.SqlServer.SqlSpatialIndexModel;
			// The model is null when no index matches, or when the match is not a spatial index
			// model, since the as cast then yields null; such rows are ignored.
			if (model != null)
			{
				model.TesselationScheme = reader.GetString(reader.GetOrdinal("tessellation_scheme"));
				model.XMax = DataReaderHelper.GetValueOrDefault<double>(reader, "boundingbox_xmax", 0.0);
				model.XMin = DataReaderHelper.GetValueOrDefault<double>(reader, "boundingbox_xmin", 0.0);
				model.YMax = DataReaderHelper.GetValueOrDefault<double>(reader, "boundingbox_ymax", 0.0);
				model.YMin = DataReaderHelper.GetValueOrDefault<double>(reader, "boundingbox_ymin", 0.0);
				// The dictionary is created only if absent, with room for four levels.
				if (model.TesselationGrid == null)
				{
					model.TesselationGrid = new System.Collections.Generic.Dictionary<string, string>(4);
				}
				// The indexer assignment overwrites an existing key instead of throwing, so
				// reading the same model twice is harmless. Null grid descriptions are stored as
				// null values.
				model.TesselationGrid["LEVEL_1"] = reader.IsDBNull(reader.GetOrdinal("grid_level1")) ? null : reader.GetString(reader.GetOrdinal("grid_level1"));
				model.TesselationGrid["LEVEL_2"] = reader.IsDBNull(reader.GetOrdinal("grid_level2")) ? null : reader.GetString(reader.GetOrdinal("grid_level2"));
				model.TesselationGrid["LEVEL_3"] = reader.IsDBNull(reader.GetOrdinal("grid_level3")) ? null : reader.GetString(reader.GetOrdinal("grid_level3"));
				model.TesselationGrid["LEVEL_4"] = reader.IsDBNull(reader.GetOrdinal("grid_level4")) ? null : reader.GetString(reader.GetOrdinal("grid_level4"));
				model.CellsPerObject = reader.GetInt32(reader.GetOrdinal("cells_per_object"));
			}
		}
	}
}
