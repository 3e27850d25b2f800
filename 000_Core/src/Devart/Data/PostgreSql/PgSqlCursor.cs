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

    public override string ToString()
    {
      return name;
    }
  }
}
