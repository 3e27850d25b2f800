using System.Collections.Generic;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>The idle physical connections of one connection string, and the options they were opened with.</summary>
  internal sealed class MySqlPoolGroup
  {
    private readonly MySqlOptions options;
    private readonly Stack<MySqlConnectionImpl> idle = new Stack<MySqlConnectionImpl>();

    public MySqlPoolGroup(MySqlOptions options)
    {
      this.options = options;
    }

    public DbConnectionOptions GetOptions()
    {
      return options;
    }

    public MySqlConnectionImpl Take()
    {
      lock (idle)
      {
        return idle.Count > 0 ? idle.Pop() : null;
      }
    }

    public void Return(MySqlConnectionImpl connection)
    {
      lock (idle)
      {
        idle.Push(connection);
      }
    }

    public void Clear()
    {
      List<MySqlConnectionImpl> closing;
      lock (idle)
      {
        closing = new List<MySqlConnectionImpl>(idle);
        idle.Clear();
      }
      foreach (MySqlConnectionImpl connection in closing)
        connection.Dispose();
    }
  }
}
