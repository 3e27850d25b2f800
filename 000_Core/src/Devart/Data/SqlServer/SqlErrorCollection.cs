// Stand-in for the vendor's SQL Server data provider (Devart.Data.SqlServer), which no registry serves: SqlErrorCollection.
using System.Collections;
using System.Collections.Generic;

namespace Devart.Data.SqlServer
{
  /// <summary>The messages SQL Server sent with one error or informational message, in the order sent.</summary>
  public sealed class SqlErrorCollection : IEnumerable<SqlError>
  {
    private readonly List<SqlError> errors = new List<SqlError>();

    public SqlErrorCollection(System.Data.SqlClient.SqlErrorCollection errors)
    {
      if (errors != null)
        foreach (System.Data.SqlClient.SqlError error in errors)
          this.errors.Add(new SqlError(error));
    }

    public int Count
    {
      get { return errors.Count; }
    }

    public SqlError this[int index]
    {
      get { return errors[index]; }
    }

    public void RemoveAt(int index)
    {
      errors.RemoveAt(index);
    }

    public IEnumerator<SqlError> GetEnumerator()
    {
      return errors.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return errors.GetEnumerator();
    }
  }
}
