/*
 * Runs one parameterized INSERT, UPDATE or DELETE per buffered row against a table and records an
 * outcome for each row. PrepareInsert resolves the table metadata, maps each position in Columns
 * to a table column and picks the key columns, either from KeyFields or from the primary columns.
 * SetParameterValue filters incoming values by mode and by column capabilities, then buffers them
 * in PendingValues. ExecuteRow and CloseCommand hand the buffer to ExecuteCommands, which builds
 * the SQL, executes it, appends to results and empties the buffer. CloseCommand also turns any
 * failed rows into a BulkLoadException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data
{
  internal class TableLoader : Devart.Data.BulkLoader
  {
    /// <summary>
    /// Maps a position in Columns to the table column metadata; it is built in PrepareInsert and
    /// read by SetParameterValue.
    /// </summary>
    internal Dictionary<int, ColumnMetadata> ColumnsByOrdinal;
    /// <summary>
    /// Key columns: those named in KeyFields when any are given, otherwise the primary columns.
    /// They form the WHERE clause and are kept out of SET.
    /// </summary>
    internal ColumnMetadata[] WritableColumns;
    internal IDataCommand Schema;
    /// <summary>
    /// Values for the current row, keyed by column, so setting the same column twice keeps only the
    /// last value.
    /// </summary>
    internal Dictionary<ColumnMetadata, Object> PendingValues;

    private string[] keyFields;

    public TableLoader()
        : this(String.Empty)
    {
    }

    public TableLoader(string tableName)
        : this(tableName, null)
    {
    }

    public TableLoader(string tableName, DataConnection connection)
        : base(tableName, connection)
    {
      BatchSize = 1;
      PendingValues = new Dictionary<ColumnMetadata, Object>();
    }

    public DataConnection Connection
    {
      get { return (DataConnection)base.Connection; }
      set
      {
        EnsureNotRunning("Connection");
        base.Connection = value;
      }
    }

    public string TableName
    {
      get { return base.TableName; }
      set
      {
        EnsureNotRunning("TableName");
        base.TableName = value;
      }
    }

    public string[] KeyFields
    {
      get { return keyFields; }
      set
      {
        EnsureNotRunning("KeyFields");
        if (keyFields != value)
          keyFields = value;
      }
    }

    /// <summary>
    /// Returns at once when ReadOnly is already set, so a second call does nothing until
    /// CloseCommand clears the flag.
    /// </summary>
    public override void PrepareInsert()
    {
      if (ReadOnly)
        return;
      CheckConnection();
      InitColumnOptions();
      Schema = Connection.OpenConnection().GetInnerConnection();
      targetTable = Schema.Parameters.GetColumn(TableName);
      ValidateTableForMode(targetTable, Mode);
      // When no columns were supplied, LoadSchema provides them; otherwise the supplied columns
      // are validated.
      if (Columns.Count == 0)
        LoadSchema();
      else
        ValidateColumns();

      ColumnsByOrdinal = new Dictionary<int, ColumnMetadata>(Columns.Count);
      for (int i = 0; i < Columns.Count; i++)
        ColumnsByOrdinal.Add(i, targetTable.GetTable(Columns[i].ParameterName));

      // If no KeyFields name matches a table field, WritableColumns ends up empty, and the check
      // below rejects that for update and delete.
      if ((keyFields != null) && (keyFields.Length > 0))
        WritableColumns = targetTable.Fields.Where(IsKeyField).ToArray();
      else
        WritableColumns = targetTable.Fields.Where(delegate(ColumnMetadata column) { return column.Primary; }).ToArray();

      // Update and delete need every key column among Columns; for example, key {Id} with Columns
      // {Name} throws.
      if (Mode == LoaderMode.Update || Mode == LoaderMode.Delete)
        if (WritableColumns.Count() == 0 || WritableColumns.Any(delegate(ColumnMetadata column) { return !Columns.ContainsName(column.Name); }))
          throw new InvalidOperationException("Key fields is required to update, and delete operations.");
      results = new List<ParameterValue>();

      // ReadOnly marks the loader as prepared; CloseCommand reads it and resets it.
      ReadOnly = true;
      executed = true;
    }

    /// <summary>
    /// Drops the value silently in three cases: null or DBNull for a non-nullable column, unless
    /// inserting into a Required column; an insert into a non-Createable column; an update of a
    /// column that is not a key, not RequiredDMLKey and not Updateable.
    /// </summary>
    public override void SetParameterValue(int index, Object value)
    {
      CheckPrepared();
      if (index < 0 || index >= Columns.Count)
        throw new IndexOutOfRangeException(string.Format(ResourceMessages.GetString("DbLoader_ColunmWithIndexDoesNotExist"), index.ToString()));

      // Example: a non-nullable Required column given null in Insert mode is kept and reaches the
      // database; the same value in Update mode is dropped.
      if (!(ColumnsByOrdinal[index].Nullable))
        if (value == null || value == System.DBNull.Value)
          if (Mode != LoaderMode.Insert || !ColumnsByOrdinal[index].Required)
            return;

      if (Mode == LoaderMode.Insert && !(ColumnsByOrdinal[index].Createable))
        return;

      if (Mode == LoaderMode.Update && !WritableColumns.Contains(ColumnsByOrdinal[index]) && !ColumnsByOrdinal[index].RequiredDMLKey && !(ColumnsByOrdinal[index].Updateable))
        return;

      if (PendingValues.ContainsKey(ColumnsByOrdinal[index]))
        PendingValues[ColumnsByOrdinal[index]] = value;
      else
       PendingValues.Add(ColumnsByOrdinal[index], value);
    }

    public override void ExecuteRow()
    {
      CheckPrepared();
      ExecuteCommands();
    }

    public override void CloseCommand()
    {
      // The flag is cleared before any work, so if the flush below throws, a repeated call returns
      // at once.
      if (!ReadOnly)
        return;
      ReadOnly = false;

      try
      {
        ExecuteCommands();
        // Example: 10 results with 2 failures throws BulkLoadException(8, failed).
        ParameterValue[] failed = results.Where(delegate(ParameterValue result) { return !(result.IsNullable); }).ToArray();

        if (failed.Length > 0)
          throw new BulkLoadException(results.Count - failed.Length, failed);
      }
      catch (Exception ex)
      {
        // BulkLoadException passes through unchanged; any other error is wrapped.
        if (ex is BulkLoadException)
          throw;
        throw new Exception(ResourceMessages.GetString("SqlShimLoader_CloseFailed"), ex);
      }
    }

    protected virtual void ExecuteCommands()
    {

      // An empty buffer runs no command and adds no result.
      if (PendingValues.Count > 0)
      {
        StringBuilder sql = new StringBuilder();
        string error = null;
        ColumnMetadata keyColumn = null;
        bool returnKey = false;

        // Only a single-column key is returned with RETURNING or copied into the result; a
        // composite key leaves keyColumn null.
        if (WritableColumns.Length == 1)
        {
          keyColumn = WritableColumns.First();
          if (SupportsReturningKey && Mode == LoaderMode.Insert)
            returnKey = true;
        }

        var values = null as IEnumerable<KeyValuePair<ColumnMetadata, Object>>;
        IEnumerable<KeyValuePair<ColumnMetadata, Object>> keyValues = null;

        switch (Mode)
        {
          case LoaderMode.Insert:
            values = PendingValues;
            // Placeholders @p0..@pN follow the dictionary's enumeration order, and the parameter
            // loop below uses that same order.
            sql.Append(string.Format("INSERT INTO {0}({1}) VALUES ({2})", QuoteColumnName(targetTable.Name), 
              string.Join(", ", values.Select(delegate(KeyValuePair<ColumnMetadata, Object> pair) { return QuoteColumnName(pair.Key.Name); }).ToArray()), 
              string.Join(",", values.Select(delegate(KeyValuePair<ColumnMetadata, Object> pair, int position) { return string.Format("@p{0}", position); }).ToArray())
            ));

            if (returnKey)
              sql.Append(string.Concat(" RETURNING ", QuoteColumnName(keyColumn.Name)));
            
            break;

          case LoaderMode.Update:
            // SET leaves out key columns and RequiredDMLKey columns; those go to the WHERE clause
            // instead.
            values = PendingValues.Where(IsUpdatableValue);
            if (values.Count() == 0)
              error = string.Format("There are no columns to update for the '{0}' table - all the specified columns are non-updatable columns.", targetTable.Name);
            else {
              sql.Append(string.Format("UPDATE {0} SET {1}", QuoteColumnName(targetTable.Name), 
                string.Join(", ", values.Select(delegate(KeyValuePair<ColumnMetadata, Object> pair, int position) { return string.Format("{0} = {1}", QuoteColumnName(pair.Key.Name), string.Format("@p{0}", position)); }).ToArray())
              ));

              keyValues = PendingValues.Where(IsKeyValue);
              // WHERE placeholders are numbered after the SET ones: with 2 SET values and 1 key,
              // the key is @p2. This matches parameterIndex continuing from the values loop.
              if (keyValues.Count() > 0)
                sql.Append(" WHERE " + string.Join(" AND ",
                  keyValues.Select(delegate(KeyValuePair<ColumnMetadata, Object> pair, int position) { return string.Format("{0} = {1}", QuoteColumnName(pair.Key.Name), string.Format("@p{0}", values.Count() + position)); }).ToArray()
                ));
              else
                error = string.Format("Key cannot be NULL for {0} operation.", Mode);
            }
            break;
          case LoaderMode.Delete:
            // values stays null for delete, so only key parameters are added, and they start at
            // p0.
            keyValues = PendingValues.Where(IsKeyValue);
            if (keyValues.Count() > 0)
              sql.Append(string.Format("DELETE FROM {0} WHERE {1}", QuoteColumnName(targetTable.Name),
                string.Join(" AND ", keyValues.Select(delegate(KeyValuePair<ColumnMetadata, Object> pair, int position) { return string.Format("{0} = {1}", QuoteColumnName(pair.Key.Name), string.Format("@p{0}", position)); }).ToArray())
              ));
            else
              error = string.Format("Key cannot be NULL for {0} operation.", Mode);
            break;

          default:
            throw new NotSupportedException(string.Format("Component doesn't support '{0}' operation.", Mode.ToString()));
        }

        // A row that could not be built is recorded as failed without touching the database.
        if (!string.IsNullOrEmpty(error))
        {
          results.Add(new ParameterValue() { IsNullable = false, Name = error });
        }
        else
        {
          using (DbCommand command = (DbCommand)Connection.CreateCommand())
          {
            command.CommandText = sql.ToString();

            int parameterIndex = 0;
            if (values != null)
            {
              foreach (KeyValuePair<ColumnMetadata, Object> kvp in values)
              {
                DbParameter parameter = command.CreateParameter();
                // The name has no "@", while the SQL text uses "@p" placeholders.
                parameter.ParameterName = string.Format("p{0}", parameterIndex++);
                parameter.DbType = kvp.Key.DbType;
                parameter.Value = kvp.Value;
                command.Parameters.Add(parameter);
              }
            }

            if (keyValues != null)
            {
              foreach (KeyValuePair<ColumnMetadata, Object> kvp in keyValues)
              {
                DbParameter keyParameter = command.CreateParameter();
                keyParameter.ParameterName = string.Format("p{0}", parameterIndex++);
                keyParameter.DbType = kvp.Key.DbType;
                keyParameter.Value = kvp.Value;
                command.Parameters.Add(keyParameter);
              }
            }

            ParameterValue result = new ParameterValue();
            result.Value = null;
            try
            {
              if (returnKey)
              {
                result.Value = command.ExecuteScalar();
                result.IsNullable = true;
              }
              else
              {
                int affected = command.ExecuteNonQuery();

                // Zero affected rows counts as a failure for update but not for delete.
                if (affected > 0 || Mode == LoaderMode.Delete)
                  result.IsNullable = true;
                else
                {
                  result.IsNullable = false;
                  result.Name = string.Format("Not found row for {0}.", Mode);
                }
              }
            }
            catch (Exception ex)
            {
              // A fatal SqlShimException aborts the run; any other exception is recorded as this
              // row's failure.
              if (ex is SqlShimException && ((SqlShimException)ex).IsFatal)
                throw ex;

              result.IsNullable = false;
              result.Name = ex.Message;
            }          

            // When nothing was returned, the result carries the key value buffered for this row,
            // if there is one.
            if (result.Value == null && keyColumn != null && PendingValues.ContainsKey(keyColumn))
              result.Value = PendingValues[keyColumn];
            results.Add(result);
          }
        }

        // The buffer is reset even when the row failed, so each row starts empty.
        PendingValues = new Dictionary<ColumnMetadata, object>();
      }
    }

    /// <summary>
    /// Overriding this to false drops RETURNING, and inserts then run through ExecuteNonQuery.
    /// </summary>
    protected virtual bool SupportsReturningKey { get { return true; } }

    private bool IsKeyField(ColumnMetadata column)
    {
      return keyFields.Contains(column.Name);
    }

    /// <summary>
    /// For non-key columns, this and IsKeyValue give opposite answers on RequiredDMLKey: such
    /// columns go to WHERE, and all others go to SET.
    /// </summary>
    private bool IsUpdatableValue(KeyValuePair<ColumnMetadata, Object> pair)
    {
      if (!WritableColumns.Contains(pair.Key))
        return !pair.Key.RequiredDMLKey;
      return false;
    }

    private bool IsKeyValue(KeyValuePair<ColumnMetadata, Object> pair)
    {
      if (!WritableColumns.Contains(pair.Key))
        return pair.Key.RequiredDMLKey;
      return true;
    }

  }
}
