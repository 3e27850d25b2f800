namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A parameter of a SQL Server routine.
  /// </summary>
  public class SqlParameterModel : ParameterModel
  {
    public SqlParameterModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }
  }
}
