using Devart.Shell;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>A user-defined function of a SQL Server database: scalar, table-valued or (CLR) aggregate.</summary>
  public class SqlFunction : SqlSourceObject
  {
    public SqlFunction(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
      : base(container, name, database, schema, connectionSupport, serverInformation)
    {
      ObjectType = "Function";
    }

    public FunctionCategory FunctionCategory { get; set; }

    /// <summary>An aggregate runs only over the rows of a query; scalar and table-valued functions can be run on their own.</summary>
    public bool CanExecute()
    {
      return FunctionCategory != FunctionCategory.Aggregate;
    }

    /// <summary>An aggregate is dropped as an AGGREGATE, any other function as a FUNCTION.</summary>
    protected override string Keyword
    {
      get { return FunctionCategory == FunctionCategory.Aggregate ? "AGGREGATE" : "FUNCTION"; }
    }
  }
}
