namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A parameter of a SQL Server routine.
  /// </summary>
  public class SqlParameterModel : ParameterModel
  {
    /// <summary>A parameter that a script reader names later (its Name is set from the script).</summary>
    public SqlParameterModel(ILocation location)
      : this(string.Empty, null, location)
    {
    }

    public SqlParameterModel(string name, IDbObjectReference parent = null, ILocation location = null)
      : base(name, parent, location)
    {
    }

    public string Default { get; set; }

    public bool IsReadOnly { get; set; }

    public bool IsVarying { get; set; }
  }
}
