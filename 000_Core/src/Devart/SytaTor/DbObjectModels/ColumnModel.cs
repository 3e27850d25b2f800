namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A column of a table, view or table type: its data type (the "DataType" reference) and whether
  /// a unique index covers it.
  /// </summary>
  public class ColumnModel : DbObjectModel, ITypedObjectModel
  {
    public ColumnModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.Column, name, parent, location)
    {
    }

    public IDbObjectReference DataType
    {
      get { return GetReference("DataType"); }
      set { SetReference("DataType", value); }
    }

    public bool IsUnique { get; set; }

    public bool Nullable { get; set; } = true;

    public string DefaultValue { get; set; }

    public string Collation { get; set; }
  }
}
