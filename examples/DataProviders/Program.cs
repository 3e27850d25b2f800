// The data providers' example: what an ADO.NET caller does. It reaches a provider by its invariant name through
// DbProviderFactories (App.config registers the providers' factories of Studio.exe, as their installer does), opens a
// connection, lists the tables, runs a statement with one parameter and prints the rows or the count written.
//   DataProviders.exe [/standin:"<stand-in exe> <port>"] <invariant name> <connection string> <statement> <name>=<value>
// /standin runs a stand-in service of stubs/ (under mono) while the example runs.
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;

static class Program
{
  static int Main(string[] args)
  {
    Process standIn = null;
    if (args[0].StartsWith("/standin:"))
    {
      standIn = Process.Start(new ProcessStartInfo("mono", args[0].Substring(9)) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
      Console.WriteLine(standIn.StandardOutput.ReadLine());
      args = args.Skip(1).ToArray();
    }
    try
    {
      DbProviderFactory factory = DbProviderFactories.GetFactory(args[0]);
      using (DbConnection connection = factory.CreateConnection())
      {
        connection.ConnectionString = args[1];
        connection.Open();
        try
        {
          DataTable tables = connection.GetSchema("Tables");
          DataColumn name = tables.Columns.Contains("TABLE_NAME") ? tables.Columns["TABLE_NAME"] : tables.Columns.Contains("Name") ? tables.Columns["Name"] : tables.Columns[0];
          Console.WriteLine("Tables: " + string.Join(", ", tables.Rows.Cast<DataRow>().Select(row => row[name])));
        }
        catch (Exception e) when (e is NotSupportedException || e is ArgumentException)
        {
          Console.WriteLine("Tables: not listed (" + e.Message + ")");
        }
        using (DbCommand command = connection.CreateCommand())
        {
          command.CommandText = args[2];
          DbParameter parameter = command.CreateParameter();
          parameter.ParameterName = args[3].Substring(0, args[3].IndexOf('='));
          string value = args[3].Substring(args[3].IndexOf('=') + 1);
          parameter.Value = int.TryParse(value, out int number) ? (object)number : value;
          command.Parameters.Add(parameter);
          using (DbDataReader reader = command.ExecuteReader())
          {
            if (reader.FieldCount == 0)
              Console.WriteLine("Rows written: " + reader.RecordsAffected);
            else
            {
              Console.WriteLine(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(reader.GetName)));
              while (reader.Read())
                Console.WriteLine(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
            }
          }
        }
      }
      return 0;
    }
    catch (Exception e)
    {
      Console.WriteLine(e.GetType().FullName + ": " + e.Message);
      return 1;
    }
    finally
    {
      if (standIn != null)
      {
        standIn.StandardInput.Close();
        standIn.WaitForExit();
      }
    }
  }
}
