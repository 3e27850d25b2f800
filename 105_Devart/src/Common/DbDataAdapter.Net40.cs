/*
 * Gives a data adapter base class that fills a table from a reader it is handed, or fetches and
 * fills one page of rows through its select command. It also clears every column's length limit
 * after schema fills, and supplies static helpers for derived adapters. One helper decides how a
 * missing column is handled from a MissingSchemaAction. Another makes a list of column labels
 * unique: it gives blank labels a "Column" name and adds number suffixes to repeated names,
 * comparing without regard to case.
 */
using System.Reflection;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System;
using Devart.SSIS.Common;

namespace Devart.Common
{
  internal abstract class DataAdapterCore : System.Data.Common.DbDataAdapter
  {
    /// <summary>
    /// Casts the plain reader to DbDataReader so it can go through the overridable FillTable; a
    /// reader that is not a DbDataReader throws InvalidCastException here.
    /// </summary>
    internal int FillFromDataReader(DataTable dataTable, IDataReader dataReader)
    {
      return FillTable(dataTable, (DbDataReader)dataReader);
    }
    // A special version of the DataAdapter.Fill function that requires the developer
    // to pass in a DataReader with the Fill call
    protected virtual int FillTable(DataTable dataTable, DbDataReader dataReader)
    {
      return Fill(dataTable, (IDataReader)dataReader);
    }

    /// <summary>
    /// If the connection starts closed, it is opened here and the reader is given
    /// CommandBehavior.CloseConnection, so the reader's Close in the finally block also closes it.
    /// A connection that was already open is left open. With no connection the default behavior is
    /// used.
    /// </summary>
    public int FillPage(DataTable dataTable, int startRecord, int maxRecords)
    {
      CommandBehavior behavior = CommandBehavior.Default;
      // The cast is needed for the ExecuteReader overload that takes startRecord and maxRecords; a
      // select command of any other type throws InvalidCastException.
      var cmd = (DbCommandBase)SelectCommand;

      if (cmd.Connection != null && cmd.Connection.State == ConnectionState.Closed)
      {
        cmd.Connection.Open();
        behavior = CommandBehavior.CloseConnection;
      }

      DbDataReader reader;
      try
      {
        reader = cmd.ExecuteReader(behavior, startRecord, maxRecords);
      }
      catch
      {
        // A connection opened above is closed again when the select fails, as no reader holds it.
        if (behavior == CommandBehavior.CloseConnection)
          cmd.Connection.Close();
        throw;
      }

      try
      {
        return FillTable(dataTable, reader);
      }
      finally
      {
        // Runs whether FillTable succeeds or throws, so the reader and any connection opened above
        // are released.
        reader.Close();
      }
    }

    protected override DataTable[] FillSchema(DataSet dataSet, SchemaType schemaType, string srcTable, IDataReader dataReader)
    {
      var tables = base.FillSchema(dataSet, schemaType, srcTable, dataReader);
      // A MaxLength of -1 means no limit, so values longer than the lengths the reader reports
      // still fit in the filled columns.
      UnlimitMaxLengths(tables);
      return tables;
    }

    protected override DataTable FillSchema(DataTable dataTable, SchemaType schemaType, IDataReader dataReader)
    {
      var table = base.FillSchema(dataTable, schemaType, dataReader);
      UnlimitMaxLengths(dataTable);
      return table;
    }
    
    /// <summary>
    /// Resets MaxLength to -1 on every column of every given table; with no tables passed, nothing
    /// happens.
    /// </summary>
    protected virtual void UnlimitMaxLengths(params DataTable[] tables)
    {
      foreach (DataTable table in tables)
        foreach (DataColumn column in table.Columns)
          column.MaxLength = -1;
    }

    /// <summary>
    /// Returns true when the column should be skipped (Ignore) and false when it should be added
    /// (Add, AddWithKey or any other value); Error throws InvalidOperationException naming the
    /// column and table.
    /// </summary>
    protected static bool HandleMissingColumn(string columnName, string tableName, MissingSchemaAction action)
    {
      switch (action)
      {
        case MissingSchemaAction.Add:
        case MissingSchemaAction.AddWithKey:
          return false;

        case MissingSchemaAction.Error:
          throw new InvalidOperationException(String.Format("Missing the DataColumn {0} in the DataTable {1}.", columnName, tableName));

        case MissingSchemaAction.Ignore:
          return true;

        default:
          return false;
      }
    }

    protected static string[] MakeUniqueColumnNames(ICollection<string> columns)
    {
      return MakeUniqueColumnNamesKeepFirst(columns, true);
    }

    /// <summary>
    /// With first true, a repeated label is renamed from the earlier spelling; with false, from its
    /// own spelling. For example, ["ID","Name","id",""] with first true gives
    /// ["ID","Name","ID1","Column1"]. "id" at index 2 matches "ID" and tries "ID", which is taken,
    /// and then "ID1". The blank label at index 3 starts at "Column1".
    /// </summary>
    protected static string[] MakeUniqueColumnNamesKeepFirst(ICollection<string> columns, bool first)
    {
      int colCount = columns.Count;
      // A working copy of the names; each new name is appended to it, so later renames also avoid
      // names already handed out.
      var reader = new List<string>(columns);

      var correctedLabel = new string[colCount];
      var renameColumn = new List<KeyValuePair<string, int>>(colCount / 2);
      for (int i = 0; i < colCount; i++)
      {
        string label = reader[i];
        correctedLabel[i] = label;

        if (ArgumentGuard.IsNullOrEmpty(label))
        {
          renameColumn.Add(new KeyValuePair<string, int>(label, i));
          continue;
        }

        // Only the next match is recorded before the break. A third copy is caught when the outer
        // loop reaches the second copy, so ["A","a","A"] marks indexes 1 and 2.
        for (int j = i + 1; j < colCount; j++)
        {
          if (String.Compare(label, reader[j], StringComparison.InvariantCultureIgnoreCase) == 0)
          {
            string sameName = first ? label : reader[j];
            renameColumn.Add(new KeyValuePair<string, int>(sameName, j));
            break;
          }
        }
      }

      foreach (KeyValuePair<string, int> kvp in renameColumn)
      {
        string sameCatch = kvp.Key;
        string columnName = sameCatch;

        int i = 1;

        if (ArgumentGuard.IsNullOrEmpty(sameCatch))
        {
          sameCatch = "Column";
          columnName = "Column1";
          i = 2;
        }

        int ordinal = kvp.Value;

        while (Contains(reader, columnName))
          columnName = sameCatch + i++;

        correctedLabel[ordinal] = columnName;
        reader.Add(columnName);
      }
      return correctedLabel;
    }

    /// <summary>
    /// Linear search that ignores case under the invariant culture, matching the comparison used to
    /// find the repeated names.
    /// </summary>
    private static bool Contains(ICollection<string> reader, string columnName)
    {
      foreach (string r in reader)
      {
        if (String.Compare(columnName, r, StringComparison.InvariantCultureIgnoreCase) == 0)
          return true;
      }
      return false;
    }
  }
}
