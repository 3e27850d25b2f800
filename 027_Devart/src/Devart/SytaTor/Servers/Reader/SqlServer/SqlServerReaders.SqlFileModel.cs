/*
 * Reads the data and log files of the current database into SqlDbFileModel objects and converts
 * their page counts into byte units. It is not supported on Azure, and it queries sysfiles or
 * sys.database_files depending on the metadata provider. Each file also gets a reference to its
 * filegroup when it has one.
 */
using System;
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.Servers.Reader.SqlServer
{
  partial class SqlServerReaders
  {
    internal class DbFileModelReader : ModelReaderBaseEmpty
    {
      public DbFileModelReader() : base("DatabaseFile")
      {
      }

      /// <summary>
      /// The legacy query derives is_primary, type and is_percent_growth from status bitmasks. The
      /// newer query LEFT JOINs filegroups, so a file with no filegroup gets a NULL filegroup_name
      /// and is_primary is coalesced to 0.
      /// </summary>
      public override string GetQuery(string objectName)
      {
        if (IsAzureServerType)
          throw new NotSupportedException();

        if (!SqlServerMetadataProvider2008)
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
FROM dbo.sysfiles df WITH (NOLOCK)
  JOIN dbo.sysfilegroups fg WITH (NOLOCK)
    ON df.groupid = fg.groupid
ORDER BY df.name";
        else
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
  sys.database_files df WITH (NOLOCK)
LEFT
  JOIN sys.filegroups f WITH (NOLOCK) ON df.data_space_id = f.data_space_id
ORDER BY
  file_id";
      }

      public override void Read(IDataReader reader)
      {
        // Size is a count of 8 KB pages. It is cast to long before multiplying so that large files
        // do not overflow an int; for example, 1024 pages becomes 8192 KB.
        var model = new SqlDbFileModel(new ObjectModelName(Context.NameConverter), CreateObjectReference())
                              {
                                IsPrimary = reader.GetBoolean(reader.GetOrdinal("is_primary")),
                                FileName = reader.GetString(reader.GetOrdinal("physical_name")),
                                Size = new UnitByte((long) reader.GetInt32(reader.GetOrdinal("size")) * 8, BinaryPrefixes.Kilobyte)
                              };
        // Percent growth is kept as a bare number with no unit prefix. Page growth is converted to
        // KB in the same way as size.
        if (reader.GetBoolean(reader.GetOrdinal("is_percent_growth")))
          model.Filegrowth = new UnitByte(reader.GetInt64(reader.GetOrdinal("growth")), BinaryPrefixes.None);
        else
          model.Filegrowth = new UnitByte(reader.GetInt64(reader.GetOrdinal("growth")) * 8, BinaryPrefixes.Kilobyte);
        var size = reader.GetInt64(reader.GetOrdinal("max_size"));
        // A max_size of -1 leaves MaxSize unset.
        if(size != -1)
          model.MaxSize = new UnitByte(size * (long)8, BinaryPrefixes.Kilobyte);
        var fileGroupOrdinal = reader.GetOrdinal("filegroup_name");
        // When filegroup_name is NULL, no Filegroup reference is added.
        var fileGroup = reader.IsDBNull(fileGroupOrdinal) ? null : reader.GetString(fileGroupOrdinal);
        if (fileGroup != null)
          model.AddReference(CreateReference(fileGroup, DbObjectType.FileGroup, "Filegroup"));
        // Only the file with file_id 1 is marked as the initial file.
        model.IsInitial = reader.GetInt32(reader.GetOrdinal("file_id")) == 1;
        // The shared Read overload fills the remaining common fields.
        Read(model, reader);
      }
    }
  }
}
