/*
 * Loads rows into one table one row at a time. Initialize resolves the table's schema, maps loader
 * column positions to field metadata and picks the key columns. AddValue filters each value and
 * buffers the survivors in pendingValues. Each ExecutePending call, made from Flush or Close,
 * turns the buffer into one parameterized INSERT, UPDATE or DELETE, runs it, appends a BatchResult
 * to rowResults and starts a new buffer. Close runs the last pending row and throws a
 * BatchResultException if any recorded row failed. Initialize must run before AddValue or Flush,
 * which require the loader to be open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1334925;

namespace Devart.Data
{
  internal class DbLoader : DbLoaderBase
  {
    /// <summary>
    /// Maps a loader column position to the table field found by that column's name. It is built
    /// once in Initialize and used by AddValue for every value.
    /// </summary>
    internal Dictionary<int, ColumnMetadata> columnsByIndex;
    internal ColumnMetadata[] keyColumns;
    internal IDataCommand dbMetadata;
    /// <summary>
    /// Values for the current row, keyed by field. Setting the same column twice keeps only the
    /// last value.
    /// </summary>
    internal Dictionary<ColumnMetadata, object> pendingValues;

    private string[] keyFields;

    #region Constructors
    public DbLoader()
      : this(string.Empty)
    {
    }

    public DbLoader(string connectionString)
      : this(connectionString, null)
    { }

    public DbLoader(string connectionString, SqlShimConnection connection)
      : base(connectionString, connection)
    {
      SetPackageSize(1);
      pendingValues = new Dictionary<ColumnMetadata, object>();
    }
    #endregion

    #region Properties

    public new SqlShimConnection Connection
    {
      get => (SqlShimConnection)base.Connection;
      set
      {
        // The change notification fires before the new value is stored, as in the TableName and
        // KeyFields setters.
        OnPropertyChanging("Connection");
        base.Connection = value;
      }
    }

    public new string TableName
    {
      get => base.TableName;
      set
      {
        OnPropertyChanging("TableName");
        base.TableName = value;
      }
    }

    public new string[] KeyFields
    {
      get => keyFields;
      set
      {
        OnPropertyChanging("KeyFields");
        if (keyFields != value)
          keyFields = value;
      }
    }

    protected virtual bool SupportsReturning => true;
    #endregion

    #region Methods

    /// <summary>
    /// The openCalled guard makes repeated calls no-ops until Close resets it.
    /// </summary>
    public override void Initialize()
    {
      if (openCalled) return;

      ValidateConnection();
      ValidateTableName();

      dbMetadata = Connection.GetPlainConnection().CreateCommandObject();

      loaderTable = dbMetadata.GetSchema().FindTable(TableName);

      SetLoaderFields(loaderTable, Mode);

      if (Columns.Count == 0)
        GetSchemaFields();
      else
        GetFields();

      columnsByIndex = new Dictionary<int, ColumnMetadata>(Columns.Count);
      for (int i = 0; i < Columns.Count; i++)
        columnsByIndex.Add(i, loaderTable.FindField(Columns.GetColumn(i).Name));

      // Explicit KeyFields override the table's primary key. For example, KeyFields = {"Code"}
      // selects the Code field even when Id is marked Primary.
      if (keyFields != null && keyFields.Length > 0)
        keyColumns = loaderTable.Fields.Where(field => keyFields.Contains(field.Name)).ToArray();
      else
        keyColumns = loaderTable.Fields.Where(field => field.Primary).ToArray();


      // For updates and deletes, every key column must also be a loader column, otherwise no WHERE
      // clause could be built for a row.
      if (Mode == LoaderMode.Update || Mode == LoaderMode.Delete)
      {
        if (keyColumns.Count() == 0 || keyColumns.Any(key => !Columns.Contains(key.Name)))
          throw new InvalidOperationException("Key fields is required to update, and delete operations.");
      }

      rowResults = new List<BatchResult>();

      openCalled = true;
      isOpen = true;
    }

    public override void AddValue(int ColumnIndex, object Value)
    {
      CheckLoaderOpen();

      if (ColumnIndex < 0 || ColumnIndex >= Columns.Count)
        throw new IndexOutOfRangeException(string.Format(ResourceStrings.GetString("DbLoader_ColunmWithIndexDoesNotExist"), ColumnIndex.ToString()));

      // A null or DBNull for a non-nullable field is dropped silently, except on insert into a
      // Required field, where it is kept so the statement still names that column.
      if (!columnsByIndex[ColumnIndex].Nullable)
        if (Value == null || Value == DBNull.Value)
          if (Mode != LoaderMode.Insert || !columnsByIndex[ColumnIndex].Required)
            return;

      // On insert, fields that cannot be created are ignored.
      if (Mode == LoaderMode.Insert && !columnsByIndex[ColumnIndex].Createable)
        return;

      // On update, a value is dropped only if its field is neither a key, nor a RequiredDMLKey,
      // nor updatable. Key values must survive because they feed the WHERE clause.
      if (Mode == LoaderMode.Update && !keyColumns.Contains(columnsByIndex[ColumnIndex]) &&
          !columnsByIndex[ColumnIndex].RequiredDMLKey && !columnsByIndex[ColumnIndex].Updateable)
        return;

      if (pendingValues.ContainsKey(columnsByIndex[ColumnIndex]))
        pendingValues[columnsByIndex[ColumnIndex]] = Value;
      else
        pendingValues.Add(columnsByIndex[ColumnIndex], Value);
    }

    public override void Flush()
    {
      CheckLoaderOpen();
      ExecutePending();
    }

    public override void Close()
    {
      if (!openCalled) return;
      // Cleared before executing, so a second Close returns at once, even when the first one
      // threw.
      openCalled = false;
      try
      {
        ExecutePending();
        // The count passed to the exception is the number of successful rows. For example, 10
        // results with 2 failures give 8.
        var exceptions = rowResults.Where(status => !status.Success).ToArray();
        if (exceptions.Length > 0)
          throw new BatchResultException(rowResults.Count - exceptions.Length, exceptions);
      }
      catch (Exception exception)
      {
        // Batch failures propagate as they are. Any other error is wrapped with a localized
        // close-failed message.
        if (exception is BatchResultException) throw;
        throw new Exception(ResourceStrings.GetString("SqlShimLoader_CloseFailed"), exception);
      }
    }

    /// <summary>
    /// Does nothing when no value was buffered. Otherwise it always adds exactly one BatchResult,
    /// whether the statement succeeded, failed or could not be built.
    /// </summary>
    protected virtual void ExecutePending()
    {
      if (pendingValues.Count > 0)
      {
        BatchResult associatedRowStatus;
        StringBuilder builder = new StringBuilder();
        string error = null;
        ColumnMetadata pk = null;
        bool returning = false;
        // The pk field is set only for a single-column key. A RETURNING clause is added only for
        // inserts when SupportsReturning is true.
        if (keyColumns.Length == 1)
        {
          pk = keyColumns.First();
          if (SupportsReturning && Mode == LoaderMode.Insert)
            returning = true;
        }

        IEnumerable<KeyValuePair<ColumnMetadata, object>> fields = null, keys = null;


        switch (Mode)
        {
          case LoaderMode.Insert:
            fields = pendingValues;
            // Parameters are numbered in buffer order. For example, buffered Name and Age give
            // INSERT INTO t(Name, Age) VALUES (@p0,@p1).
            builder.Append(string.Format("INSERT INTO {0}({1}) VALUES ({2})",
                                         QuoteName(loaderTable.Name),
                                         string.Join(", ", fields.Select(field => QuoteName(field.Key.Name)).ToArray()),
                                         string.Join(",", fields.Select((field, index) => string.Format("@p{0}", index)).ToArray())
                                         ));

            if (returning)
              builder.Append(" RETURNING " + QuoteName(pk.Name));

            break;
          case LoaderMode.Update:
            // SET gets the non-key values, numbered from @p0. The key values get the numbers after
            // them. For example, two fields and one key give SET a = @p0, b = @p1 WHERE id = @p2.
            fields = pendingValues.Where(pair => !keyColumns.Contains(pair.Key) && !pair.Key.RequiredDMLKey);
            if (fields.Count() == 0)
              error = string.Format("There are no columns to update for the '{0}' table - all the specified columns are non-updatable columns.", loaderTable.Name);
            else
            {
              builder.Append(string.Format("UPDATE {0} SET {1}", QuoteName(loaderTable.Name),
                                           string.Join(", ", fields.Select((pair, index) => string.Format("{0} = {1}", QuoteName(pair.Key.Name), string.Format("@p{0}", index))).ToArray())));

              keys = pendingValues.Where(pair => keyColumns.Contains(pair.Key) || pair.Key.RequiredDMLKey);
              if (keys.Count() > 0)
                builder.Append(" WHERE " + string.Join(" AND ",
                                                       keys.Select((pair, index) => string.Format("{0} = {1}", QuoteName(pair.Key.Name), string.Format("@p{0}", fields.Count() + index))).ToArray()));
              else
                error = string.Format("Key cannot be NULL for {0} operation.", Mode);

            }
            break;
          case LoaderMode.Delete:
            // Delete has no SET part, so its keys are numbered from @p0 and fields stays null.
            keys = pendingValues.Where(pair => keyColumns.Contains(pair.Key) || pair.Key.RequiredDMLKey);
            if (keys.Count() > 0)
              builder.Append(string.Format("DELETE FROM {0} WHERE {1}", QuoteName(loaderTable.Name),
                                                                        string.Join(" AND ", keys.Select((pair, index) => string.Format("{0} = {1}", QuoteName(pair.Key.Name), string.Format("@p{0}", index))).ToArray())
                                                                       ));
            else
              error = string.Format("Key cannot be NULL for {0} operation.", Mode);
            break;
          default:
            throw new NotSupportedException(string.Format("Component doesn't support '{0}' operation.", Mode.ToString()));
        }

        if (string.IsNullOrEmpty(error))
        {

          using (ShimCommand command = (ShimCommand)Connection.CreateCommand())
          {
            command.CommandText = builder.ToString();
            int i = 0;
            // Parameters are added as fields then keys with one running counter, matching the
            // numbering used when the SQL text was built.
            if (fields != null)

              foreach (KeyValuePair<ColumnMetadata, object> paramter in fields)
              {
                DbParameter param = command.CreateParameter();
                param.ParameterName = string.Format("p{0}", i++);
                param.DbType = paramter.Key.DbType;
                param.Value = paramter.Value;
                command.Parameters.Add(param);
              }

            if (keys != null)
              foreach (KeyValuePair<ColumnMetadata, object> paramter in keys)
              {
                DbParameter param = command.CreateParameter();
                param.ParameterName = string.Format("p{0}", i++);
                param.DbType = paramter.Key.DbType;
                param.Value = paramter.Value;
                command.Parameters.Add(param);
              }

            associatedRowStatus = default(BatchResult);
            associatedRowStatus.Value = null;
            try
            {
              if (returning)
              {
                associatedRowStatus.Value = command.ExecuteScalar();
                associatedRowStatus.Success = true;
              }
              else
              {
                int executed = command.ExecuteNonQuery();
                // Zero affected rows is recorded as a failure for insert and update. A delete
                // counts as successful even when nothing matched.
                if (executed > 0 || Mode == LoaderMode.Delete)
                  associatedRowStatus.Success = true;
                else
                {
                  associatedRowStatus.Success = false;
                  associatedRowStatus.Info = string.Format("Not found row for {0}.", Mode);
                }
              }
            }
            catch (Exception ex)
            {
              // Only fatal driver exceptions abort the load. Every other error is recorded against
              // the row and loading continues.
              if (ex is SqlShimException && ((SqlShimException)ex).IsFatal)
                throw ex;
              associatedRowStatus.Success = false;
              associatedRowStatus.Info = ex.Message;
            }

            // Without a RETURNING value, the result carries the key value the caller supplied, if
            // a single key column was buffered.
            if (associatedRowStatus.Value == null && pk != null && pendingValues.ContainsKey(pk))
              associatedRowStatus.Value = pendingValues[pk];
            rowResults.Add(associatedRowStatus);
          }
        }
        else
        {
          associatedRowStatus = default(BatchResult);
          associatedRowStatus.Success = false;
          associatedRowStatus.Info = error;

          rowResults.Add(associatedRowStatus);
        }

        // The buffer is replaced after every attempt, so values from a failed row never carry over
        // into the next row.
        pendingValues = new Dictionary<ColumnMetadata, object>();
      }
    }
    #endregion
  }
}
