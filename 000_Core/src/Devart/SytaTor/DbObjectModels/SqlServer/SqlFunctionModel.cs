namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A SQL Server function or aggregate.</summary>
  public class SqlFunctionModel : DbObjectModel, ISourceObject, IStoredRoutine, ISqlAnsiSettingsProvider, IClrObjectModel
  {
    public SqlFunctionModel(ObjectModelName name, DbObjectType type, ILocation location)
      : base(type, name, null, location)
    {
    }

    public IDbObjectReference Assembly { get; set; }

    public System.Collections.Generic.IList<string> EntityName { get; set; }

    public string ExecuteAs { get; set; }

    public bool IsEncrypted { get; set; }

    public bool AnsiNulls { get; set; }

    public bool IsSchemaBound { get; set; }

    public bool CalledOnNullInput { get; set; }

    public bool ReturnsNullOnNullInput { get; set; }

    public bool IsNativeCompilation { get; set; }
  }
}
