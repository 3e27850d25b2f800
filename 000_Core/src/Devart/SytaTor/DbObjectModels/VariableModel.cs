namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A variable declared in a script or a routine body; its data type is the "DataType" reference.
  /// </summary>
  public class VariableModel : DbObjectModel, ITypedObjectModel
  {
    public VariableModel(string name, ILocation location = null)
      : base(DbObjectType.Variable, name, null, location)
    {
    }

    public IDbObjectReference DataType
    {
      get { return GetReference("DataType"); }
      set { SetReference("DataType", value); }
    }

    /// <summary>The value the variable is declared with.</summary>
    public string Value { get; set; }
  }
}
