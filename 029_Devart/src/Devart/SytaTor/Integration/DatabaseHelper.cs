/*
 * Opens a connection with the given string, looks up the named database's state in sys.databases
 * and converts it to DatabaseState. The compare view model's validation workers call it and show
 * any exception's message as a warning.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Devart.SytaTor.Integration.Interfaces;

namespace Devart.SytaTor.Integration
{
  internal class DatabaseHelper
  {
    /// <summary>
    /// Reads the state column from sys.databases. With no matching row ExecuteScalar returns null,
    /// which is reported as an error instead of being turned into state 0 (Online).
    /// </summary>
    public static DatabaseState GetDatabaseState(string connectionString, string database)
    {
      SqlConnection con = new SqlConnection(connectionString);

      if (string.IsNullOrEmpty(database))
      {
        throw new ArgumentException("Database name is not specified");
      }

      try
      {
        con.Open();

        if (con.State != ConnectionState.Open)
        {
          throw new InvalidOperationException("Cannot open connection.");
        }

        SqlCommand command = con.CreateCommand();

        command.CommandText = "SELECT state FROM sys.databases WHERE name = @database";
        command.Parameters.Add(new SqlParameter("@database", database));

        object state = command.ExecuteScalar();

        if (state == null || state == DBNull.Value)
        {
          throw new InvalidOperationException("Database does not exist.");
        }

        return (DatabaseState)Convert.ToInt32(state);
      }
      catch (SqlException)
      {
        // SQL errors, including a failed Open, are replaced with one generic message. The
        // InvalidOperationExceptions thrown inside the try are not SqlException, so they pass
        // through unchanged.
        throw new InvalidOperationException("Cannot obtain database status.");
      }
      finally
      {
        // Closes the connection on every exit path.
        if (con != null)
        {
          con.Close();
        }
      }
    }
  }
}
