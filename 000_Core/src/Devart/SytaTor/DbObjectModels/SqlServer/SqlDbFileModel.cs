namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A data or log file of a database (a relative name lies in the server's data folder).
  /// </summary>
  public class SqlDbFileModel : DbObjectModel
  {
    /// <summary>A model that a script reader names later (its Name is set from the script).</summary>
    public SqlDbFileModel(ObjectModelName name, ILocation location)
      : this(name, null, location)
    {
    }

    public SqlDbFileModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.DatabaseFile, name, parent, location)
    {
    }

    public string FileName { get; set; }

    public UnitByte Filegrowth { get; set; }

    public bool IsPrimary { get; set; }

    /// <summary>The database's first data file (file_id 1).</summary>
    public bool IsInitial { get; set; }

    public UnitByte? MaxSize { get; set; }

    public UnitByte Size { get; set; }
  }
}
