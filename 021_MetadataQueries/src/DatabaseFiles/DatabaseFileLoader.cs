/*
 * Loads the data and log files of the current database into SqlDbFileModel objects, one per row.
 * GetQuery chooses the SQL by server. Azure SQL Database is refused with NotSupportedException,
 * SQL Server 2005 and later read sys.database_files, and older servers read dbo.sysfiles. Both
 * queries return the same column names, so one Read handles either. Read converts page counts to
 * sizes, links the file to its filegroup by name and then calls the inherited Read.
 */
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using rZDThAjfZDv27dm4o9E;

namespace DatabaseFiles
{
  internal class DatabaseFileLoader : SqlUserReaderBase
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public DatabaseFileLoader()
      : base("DatabaseFile")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string filter)
    {
      if (this.IsMsSqlAzure())
        throw new System.NotSupportedException();
      if (this.IsSql2005OrLater())
        return "SELECT\r\n  db_name() AS database_name,\r\n  COALESCE(f.is_default, 0) AS is_primary,\r\n  f.name AS filegroup_name,\r\n  df.file_id as file_id,\r\n  df.name,\r\n  df.physical_name,\r\n  df.type,\r\n  df.size size,\r\n  df.max_size as max_size,\r\n  df.growth as growth,\r\n  df.is_percent_growth\r\nFROM\r\n  sys.database_files df\r\nLEFT\r\n  JOIN sys.filegroups f ON df.data_space_id = f.data_space_id\r\nORDER BY\r\n  file_id";
      return "SELECT \r\n  DB_NAME() AS database_name,\r\n  COALESCE(CAST(fg.status & 0x10 as BIT), 0) AS is_primary,\r\n  fg.groupname filegroup_name,\r\n  df.file_id as file_id,\r\n  df.name,\r\n  df.filename physical_name,\r\n  CAST(df.status & 0x40 as INT) type,\r\n  df.size,\r\n  df.maxsize max_size,\r\n  df.growth,\r\n  CAST(df.status & 0x100000 as BIT) is_percent_growth\r\nFROM dbo.sysfiles df\r\n  JOIN dbo.sysfilegroups fg\r\n    ON df.groupid = fg.groupid\r\nORDER BY df.name";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
      SqlDbFileModel model = new SqlDbFileModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(this.Context.NameConverter), this.CreateDatabaseObjectModelConnectionInfo());
      model.IsPrimary = reader.GetBoolean(reader.GetOrdinal("is_primary"));
      model.FileName = reader.GetString(reader.GetOrdinal("physical_name"));
      // Size is counted in 8 KB pages, so it is multiplied by 8 and stored in kibibytes. For
      // example, 1024 pages become 8192 KiB, which is 8 MiB.
      model.Size = new UnitByte((long) reader.GetInt32(reader.GetOrdinal("size")) * 8L, BinaryPrefixes.Kibi);
      // Growth is either a percentage, kept as is (10 stays 10 percent), or a page count converted
      // the same way as Size (128 pages give 1024 KiB).
      if (reader.GetBoolean(reader.GetOrdinal("is_percent_growth")))
        model.Filegrowth = new UnitByte(reader.GetInt64(reader.GetOrdinal("growth")), BinaryPrefixes.Percent);
      else
        model.Filegrowth = new UnitByte(reader.GetInt64(reader.GetOrdinal("growth")) * 8L, BinaryPrefixes.Kibi);
      long maxSize = reader.GetInt64(reader.GetOrdinal("max_size"));
      // A max_size of -1 means the file may grow without limit, so MaxSize stays unset rather than
      // holding a size.
      if (maxSize != -1L)
        model.MaxSize = new UnitByte?(new UnitByte(maxSize * 8L, BinaryPrefixes.Kibi));
      // The filegroup can be NULL, for example for a log file whose data space matches no
      // filegroup in the LEFT JOIN. Such a file gets no filegroup reference.
      string filegroupName = reader.IsDBNull(reader.GetOrdinal("filegroup_name")) ? (string) null : reader.GetString(reader.GetOrdinal("filegroup_name"));
      if (filegroupName != null)
        ((DbObjectModel) model).AddReference(this.CreateReferenceByName(filegroupName, DbObjectType.FileGroup, "Filegroup"));
      // Only the file with id 1, the first file of the database, is marked as initial.
      model.IsInitial = reader.GetInt32(reader.GetOrdinal("file_id")) == 1;
      this.Read(model, reader);
    }
  }
}
