namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>
  /// A SQL Server stored procedure (the test manager reads each test as one).
  /// </summary>
  public class SqlProcedureModel : DbObjectModel, ISourceObject, IStoredRoutine, ISqlAnsiSettingsProvider, IClrObjectModel
  {
    public SqlProcedureModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Procedure, name, location: location)
    {
    }

    public bool ForReplication { get; set; }

    public bool IsNativeCompilation { get; set; }

    public bool IsSchemaBound { get; set; }

    public int Number { get; set; }

    public bool Recompile { get; set; }

    public string ExecuteAs { get; set; }

    public bool IsEncrypted { get; set; }

    public bool AnsiNulls { get; set; }

    public IDbObjectReference Assembly { get; set; }

    public System.Collections.Generic.IList<string> EntityName { get; set; }
  }
}
