// Stand-in for the vendor's SQL Server data provider (Devart.Data.SqlServer), which no registry serves: SqlError.
namespace Devart.Data.SqlServer
{
  /// <summary>
  /// One message of SQL Server (an error, or an informational message when its class is 10 or less), as the
  /// studio's executors read it: where it stands in the batch and how severe it is. Made from the framework's
  /// SQL client message that the connection received.
  /// </summary>
  public sealed class SqlError
  {
    public SqlError(System.Data.SqlClient.SqlError error)
    {
      Class = error.Class;
      LineNumber = error.LineNumber;
      Message = error.Message;
      Number = error.Number;
      Procedure = error.Procedure;
      Server = error.Server;
      Source = error.Source;
      State = error.State;
    }

    /// <summary>The severity: above 10 an error, 20 and above ends the connection.</summary>
    public byte Class { get; private set; }

    public int LineNumber { get; private set; }

    public string Message { get; private set; }

    public int Number { get; private set; }

    public string Procedure { get; private set; }

    public string Server { get; private set; }

    public string Source { get; private set; }

    public byte State { get; private set; }

    public override string ToString()
    {
      return Message;
    }
  }
}
