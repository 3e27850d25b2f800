using System.Data;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A parameter of a routine: its data type (the "DataType" reference; a table type for a
  /// table-valued parameter or a function's return table) and direction.
  /// </summary>
  public class ParameterModel : DbObjectModel, ITypedObjectModel
  {
    public ParameterModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(DbObjectType.Parameter, name, parent, location)
    {
      Direction = ParameterDirection.Input;
    }

    public IDbObjectReference DataType
    {
      get { return GetReference("DataType"); }
      set { SetReference("DataType", value); }
    }

    public ParameterDirection Direction { get; set; }
  }
}
