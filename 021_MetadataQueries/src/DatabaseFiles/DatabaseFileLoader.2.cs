/*
 * Reads the current database's files into SqlDbFileModel objects, one per result row. GetQuery
 * refuses Azure, then uses a catalog-view query where Is2005 holds and a sysfiles/sysfilegroups
 * query otherwise. Both queries alias their columns to the same names, so Read uses one set of
 * ordinals. Read converts page counts to kibibytes, links the file to its filegroup by name and
 * passes the model to the inherited Read(model, r).
 */
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace DatabaseFiles
{
    using MetadataQueries.Base;
    internal class DatabaseFileLoader : DatabaseChildQuery
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseFileLoader()
             : base("DatabaseFile")
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string version)
        {
            // Azure is checked before the version, so it is rejected even when Is2005 would hold.
            if (IsAzure())
                throw new System.NotSupportedException();

            if (!Is2005())
                return 
@"SELECT 
  DB_NAME() AS database_name,
  COALESCE(CAST(fg.status & 0x10 as BIT), 0) AS is_primary,
  fg.groupname filegroup_name,
  df.file_id as file_id,
  df.name,
  df.filename physical_name,
  CAST(df.status & 0x40 as INT) type,
  df.size,
  df.maxsize max_size,
  df.growth,
  CAST(df.status & 0x100000 as BIT) is_percent_growth
FROM dbo.sysfiles df
  JOIN dbo.sysfilegroups fg
    ON df.groupid = fg.groupid
ORDER BY df.name";
            return
@"SELECT
  db_name() AS database_name,
  COALESCE(f.is_default, 0) AS is_primary,
  f.name AS filegroup_name,
  df.file_id as file_id,
  df.name,
  df.physical_name,
  df.type,
  df.size size,
  df.max_size as max_size,
  df.growth as growth,
  df.is_percent_growth
FROM
  sys.database_files df
LEFT
  JOIN sys.filegroups f ON df.data_space_id = f.data_space_id
ORDER BY
  file_id";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader r)
        {
           var model = new SqlDbFileModel(new ObjectModelName(Context.NameConverter), GetModelContext())
                {
                    IsPrimary = r.GetBoolean(r.GetOrdinal("is_primary")),
                    FileName = r.GetString(r.GetOrdinal("physical_name")),
                    Size = new UnitByte((long) r.GetInt32(r.GetOrdinal("size")) * 8, BinaryPrefixes.KibiByte)
                };

            // Percent growth keeps the raw number, so 10 means 10%. Otherwise growth is a page
            // count and is scaled by 8, as size is.
            if (r.GetBoolean(r.GetOrdinal("is_percent_growth")))
                model.Filegrowth = new UnitByte(r.GetInt64(r.GetOrdinal("growth")), BinaryPrefixes.Percentage);
            else
                model.Filegrowth = new UnitByte(r.GetInt64(r.GetOrdinal("growth")) * 8, BinaryPrefixes.KibiByte);

            long maxSize = r.GetInt64(r.GetOrdinal("max_size"));
            // A max_size of -1 leaves MaxSize unset.
            if(maxSize != -1)
                model.MaxSize = new UnitByte(maxSize * 8, BinaryPrefixes.KibiByte);

            // The 2005+ query uses a LEFT JOIN, so a file with no filegroup yields NULL here and
            // gets no Filegroup reference.
            string filegroup = r.IsDBNull(r.GetOrdinal("filegroup_name")) ? null : r.GetString(r.GetOrdinal("filegroup_name"));
            if (filegroup != null)
                model.AddReference(CreateReference(filegroup, DbObjectType.FileGroup, "Filegroup"));
            // Only the row with file_id 1 is flagged as the initial file.
            model.IsInitial = r.GetInt32(r.GetOrdinal("file_id")) == 1;
            Read(model, r);
        }
    }
}
