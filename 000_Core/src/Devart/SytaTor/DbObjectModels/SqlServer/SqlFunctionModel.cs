namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A SQL Server function or aggregate.</summary>
  public class SqlFunctionModel : DbObjectModel, ISourceObject, IStoredRoutine, ISqlAnsiSettingsProvider, IClrObjectModel, IAnsiQuotesSettingProvider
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

    public bool AnsiQuotes { get; set; }

    public SqlFunctionType FunctionType { get; set; }

    public System.DateTime CreateDate { get; set; }

    public System.DateTime ModifyDate { get; set; }

    /// <summary>The kind of a function by its sys.objects type code (FN, IF, TF; CLR: FS, FT, AF).</summary>
    public static SqlFunctionType GetTypeFromString(string code)
    {
      switch (code.Trim().ToUpperInvariant())
      {
        case "IF": return SqlFunctionType.InlineTable;
        case "TF": return SqlFunctionType.Table;
        case "FS": return SqlFunctionType.ClrScalar;
        case "FT": return SqlFunctionType.ClrTable;
        case "AF": return SqlFunctionType.Aggregate;
        default: return SqlFunctionType.Scalar;
      }
    }
  }
}
