/*
 * Event argument types for the PostgreSQL provider: server notices, a single error, and the
 * catalog, schema, table and column names of a schema request.
 */
#region Using Directives

using System;
using System.Data.Common;
using Devart.Common;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;

#endregion

namespace Devart.Data.PostgreSql
{
  internal class PgSqlInfoMessageEventArgs : EventArgs
  {
    private Notice errors = new Notice();

    /// <summary>
    /// Copies each notice into this object's own collection rather than keeping the caller's, so
    /// later changes to the passed collection are not seen here.
    /// </summary>
    internal PgSqlInfoMessageEventArgs(Notice errors)
    {
      foreach (PgError error in errors)
        Errors.Add(error);
    }

    /// <summary>
    /// Text of the first notice, or an empty string when there are none.
    /// </summary>
    public string Message
    {
      get
      {
        if (errors.Count > 0)
          return errors[0].ToString();
        else
          return "";
      }
    }

    public Notice Errors
    {
      get { return errors; }
    }
  }

  #region PgSqlErrorEventArgs2
  sealed internal class PgSqlErrorEventArgs2 : EventArgs
  {
    private PgError error;

    internal PgSqlErrorEventArgs2(PgError error)
    {
      this.error = error;
    }

    public PgError GetError()
    {
      return error;
    }
  }
  #endregion

  internal class PgSqlSchemaEventArgs : EventArgs
  {
    private readonly string catalog;
    private readonly string schema;
    private readonly string[] tableNames;
    private readonly string[] columnNames;

    /// <summary>
    /// The arrays are stored and later returned as passed, not copied, so changes made through
    /// either reference are visible to both.
    /// </summary>
    internal PgSqlSchemaEventArgs(string catalog, string schema, string[] tableNames,  
      string[] columnNames)
    {
      this.catalog = catalog;
      this.schema = schema;
      this.tableNames = tableNames;
      this.columnNames = columnNames;
    }

    public string GetCatalog()
    {
      return this.catalog;
    }

    public string GetSchema()
    {
      return this.schema;
    }

    public string[] GetTableNames()
    {
      return this.tableNames;
    }

    public string[] GetColumnNames()
    {
      return this.columnNames;
    }
  }
}
