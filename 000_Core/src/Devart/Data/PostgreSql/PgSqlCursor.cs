using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>A server cursor (refcursor) that a result row names: its rows are fetched on the connection.</summary>
  internal class PgSqlCursor
  {
    private readonly string name;
    private readonly PgSqlConnection connection;

    public PgSqlCursor(string name, PgSqlConnection connection)
    {
      this.name = name;
      this.connection = connection;
    }

    public string Name
    {
      get { return name; }
    }

    private bool keepConnectionOpen;
    private int fetchSize;

    public void SetKeepConnectionOpen(bool value)
    {
      keepConnectionOpen = value;
    }

    public void SetFetchSize(int value)
    {
      fetchSize = value;
    }

    /// <summary>Reads the rows the cursor holds (FETCH ALL of it on its connection).</summary>
    public PgSqlDataReader ExecuteReader(System.Data.CommandBehavior behavior)
    {
      PgSqlCommand command = new PgSqlCommand(string.Format("FETCH ALL FROM \"{0}\"", name.Replace("\"", "\"\"")), connection);
      command.SetKeepConnectionOpen(keepConnectionOpen);
      command.SetFetchSize(fetchSize);
      return (PgSqlDataReader)command.ExecuteReader(behavior);
    }

    public override string ToString()
    {
      return name;
    }
  }
}
