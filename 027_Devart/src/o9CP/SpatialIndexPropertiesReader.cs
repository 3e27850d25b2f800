/*
 * Fills spatial-index settings into index models held in the context's collection for one table
 * and schema. BeforeFetch takes that collection, GetQuery asks for the tessellation rows of the
 * named table, and Read matches each row to a model by schema, table and index name and copies the
 * settings onto it. Read creates no models and uses the collection field set in BeforeFetch, so
 * BeforeFetch must run first.
 */
namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels.SqlServer;
    using Devart.SytaTor.Repository;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// A reader for spatial index properties
    /// </summary>
    internal class SpatialIndexPropertiesReader : M9Ni
    {
        /// <summary>
        /// Combined with DbObjectType.Index in BeforeFetch to choose the collection that holds the
        /// indexes; for example, a table type gives Table | Index.
        /// </summary>
        private readonly DbObjectType parentType;

        private IDescribeModelCollection indexes;
        /// <summary>
        /// Kept across Read calls and passed by ref to y9SL.v9S0, so whatever value that call
        /// leaves here carries from one row to the next; it starts at 0.
        /// </summary>
        private int lastIndex;
        private string objectName;
        private string objectSchema;

        public SpatialIndexPropertiesReader(DbObjectType objectType, string objectName, string schema)
            : base("SpatialIndexProperties")
        {
            this.parentType = objectType;
            this.objectName = objectName;
            this.objectSchema = schema;
        }

        /// <summary>
        /// Fetch the index collection before reading
        /// </summary>
        public override void BeforeFetch()
        {
            base.BeforeFetch();
            this.indexes = this.Context.GetCollection(this, this.parentType | DbObjectType.Index);
        }

        /// <summary>
        /// Request Spatial Index properties for a given object
        /// </summary>
        /// <param name="connType">Connection type</param>
        public override string GetQuery(string connType)
        {
            // The COALESCE casts turn a missing bounding-box bound into 0 and return each bound as
            // float(53), which reads as a .NET double. The ORDER BY sorts rows by the same schema,
            // table and index names that Read uses for the lookup.
            return string.Format(@"SELECT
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
WHERE t.name = N{0} AND s.name = N{1}
ORDER BY
  schema_name, parent_name, si.name", K9N2(this.objectName), K9N2(this.objectSchema));
        }

        public override void Read(IDataReader reader)
        {
            string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
            string parentName = reader.GetString(reader.GetOrdinal("parent_name"));
            string name = reader.GetString(reader.GetOrdinal("name"));
            // The as cast yields null when no model is found or the found model is not a spatial
            // index, and such a row is skipped.
            var model = y9SL.v9S0(this.indexes, schemaName, parentName, name, ref this.lastIndex) as SqlSpatialIndexModel;

            if(model != null)
            {
                model.TesselationScheme = reader.GetString(reader.GetOrdinal("tessellation_scheme"));
                model.XMax = y9SL.j9Sj(reader, "boundingbox_xmax", 0.0);
                model.XMin = y9SL.j9Sj(reader, "boundingbox_xmin", 0.0);
                model.YMax = y9SL.j9Sj(reader, "boundingbox_ymax", 0.0);
                model.YMin = y9SL.j9Sj(reader, "boundingbox_ymin", 0.0);
                // The grid map is created only when absent, with room for the four levels. On a
                // repeated row the indexer overwrites LEVEL_1 to LEVEL_4 rather than adding
                // duplicates, and a NULL grid column is stored as a null value.
                if (model.TesselationGrid == null)
                    model.TesselationGrid = new Dictionary<string, string>(4);
                model.TesselationGrid["LEVEL_1"] = reader.IsDBNull(reader.GetOrdinal("grid_level1")) ? null : reader.GetString(reader.GetOrdinal("grid_level1"));
                model.TesselationGrid["LEVEL_2"] = reader.IsDBNull(reader.GetOrdinal("grid_level2")) ? null : reader.GetString(reader.GetOrdinal("grid_level2"));
                model.TesselationGrid["LEVEL_3"] = reader.IsDBNull(reader.GetOrdinal("grid_level3")) ? null : reader.GetString(reader.GetOrdinal("grid_level3"));
                model.TesselationGrid["LEVEL_4"] = reader.IsDBNull(reader.GetOrdinal("grid_level4")) ? null : reader.GetString(reader.GetOrdinal("grid_level4"));
                model.CellsPerObject = reader.GetInt32(reader.GetOrdinal("cells_per_object"));
            }
        }
    }
}
