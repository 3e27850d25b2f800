using System.Data.Common;
using System.Collections;
using System.Reflection;

namespace Devart.Data.PostgreSql
{
  using System;
  using System.ComponentModel;
  using System.Data;

  /// <summary>
  ///     Represents a collection of parameters associated with a command that is to be executed against a PostgreSQL database.
  /// </summary>
  /// <seealso cref="PgSqlParameter"/>
  /// <seealso cref="PgSqlCommand"/>
  [
    DefaultMember("Item"),
    ListBindable(false)
  ]
  internal class ParameterCollection : Devart.Common.DbParameterCollectionBase, IList, ICollection, IEnumerable
  {

    // The PgSqlCommand with which this ParameterCollection is associated
    internal PgSqlCommand Command;

    internal ParameterCollection(PgSqlCommand command)
    {
      Command = command;
    }

  /// <summary>
  ///     Adds a <see cref="PgSqlParameter"/> to the <b>ParameterCollection</b> with the parameter name and type set.
  /// </summary>
  /// <param name="parameterName">
  ///     A string representing the parameter name.
  /// </param>
  /// <param name="type">
  ///     One of the <see cref="PgSqlType"/> values.
  /// </param>
    public PgSqlParameter AddParameter(string parameterName, PgSqlType type)
    {
      return AddParameter(new PgSqlParameter(parameterName, type));
    }

  /// <summary>
  ///     Adds a <see cref="PgSqlParameter"/> to the <b>ParameterCollection</b> with the parameter name, type and size set.
  /// </summary>
  /// <param name="parameterName">
  ///     A string representing the parameter name.
  /// </param>
  /// <param name="type">
  ///     One of the <see cref="PgSqlType"/> values.
  /// </param>
  /// <param name="size">
  ///     The length of the parameter.
  /// </param>
    public PgSqlParameter AddParameter(string parameterName, PgSqlType type, int size)
    {
      return AddParameter(new PgSqlParameter(parameterName, type, size));
    }

  /// <summary>
  ///     Adds a <see cref="PgSqlParameter"/> to the <b>ParameterCollection</b> with the parameter name, type, and size, and the source column name.
  /// </summary>
  /// <param name="parameterName">
  ///     The name of the parameter.
  /// </param>
  /// <param name="type">
  ///     One of the <see cref="PgSqlType"/> values.
  /// </param>
  /// <param name="size">
  ///     The length of the column.
  /// </param>
  /// <param name="sourceColumn">
  ///     The name of the source column mapped to the <see cref="DataSet"/> column.
  /// </param>
  /// <returns>
  ///     A new <see cref="PgSqlParameter"/> object.
  /// </returns>
    public PgSqlParameter AddParameter(string parameterName, PgSqlType type, int size, string sourceColumn)
    {
      return AddParameter(new PgSqlParameter(parameterName, type, size, sourceColumn));
    }

  /// <summary>
  ///     Adds a <see cref="PgSqlParameter"/> to the <b>ParameterCollection</b> with the parameter name and value.
  /// </summary>
  /// <param name="parameterName">
  ///     A string representing the name of the parameter.
  /// </param>
  /// <param name="value">
  ///     An Object which is the value of the parameter.
  /// </param>
    public PgSqlParameter AddParameter(string parameterName, object value)
    {
      return AddParameter(new PgSqlParameter(parameterName, value));
    }

  /// <summary>
  ///     Adds a <see cref="PgSqlParameter"/> to the <b>ParameterCollection</b>.
  /// </summary>
  /// <param name="parameter">
  ///     The PgSqlParameter to add to the collection.
  /// </param>
  /// <returns>
  ///     The added <see cref="PgSqlParameter"/> object.
  /// </returns>
    public PgSqlParameter AddParameter(PgSqlParameter parameter)
    {
      base.Add(parameter);
      parameter.Collection = this;

      return parameter;
    }

    public override int Add(object value)
    {
      int index = base.Add(value);

      this[index].Collection = this;

      return index;
    }

    public override void AddRange(Array values)
    {
      base.AddRange(values);

      // The appended parameters are the last values.Length entries. For example, with 3 existing
      // and 2 added, Count is 5 and i runs 4, 3. An empty array makes the loop run zero times.
      for (int i = Count - 1; i >= Count - values.Length; --i)
      {
        this[i].Collection = this;
      }
    }

    protected override void SetParameter(int index, System.Data.Common.DbParameter value)
    {
      base.SetParameter(index, value);
      ((PgSqlParameter)value).Collection = this;
    }

    protected override void Validate(object value)
    {
      if (value == null)
        throw new ArgumentException(String.Format(Devart.Common.ErrorMessages.GetResString("ParameterNull"), typeof(PgSqlParameter).ToString()));
      else
      if (!(value is PgSqlParameter))
        throw new ArgumentException(String.Format(Devart.Common.ErrorMessages.GetResString("InvalidParameterType"), typeof(PgSqlParameter).ToString()));
    }

  /// <summary>
  ///     Gets the <see cref="PgSqlParameter"/> at the specified index.
  /// </summary>
  /// <overloads>
  ///     Gets the <see cref="PgSqlParameter"/> at the specified index or with the specified name.
  /// </overloads>
    public PgSqlParameter this[int index]
    {
      get
      {
        return (PgSqlParameter)(object)GetParameter(index);
      }
      set
      {
        SetParameter(index, value);
      }
    }

  /// <summary>
  ///     Gets the <see cref="PgSqlParameter"/> with the specified name.
  /// </summary>
    public PgSqlParameter this[string parameterName]
    {
      get
      {
        return (PgSqlParameter)(object)GetParameter(parameterName);
      }
      set
      {
        SetParameter(parameterName, value);
      }
    }

    public override void Insert(int index, object value)
    {
      base.Insert(index, value);
      this[index].Collection = this;
    }

    public override void Remove(object value)
    {
      base.Remove(value);
      // Casting with "as" avoids a throw here when value is not a PgSqlParameter. Only a real
      // parameter has its back-reference cleared.
      PgSqlParameter param = value as PgSqlParameter;

      if (param != null)
        param.Collection = null;
    }

    public override void RemoveAt(int index)
    {
      // The back-reference is cleared before removal, because afterwards this index refers to
      // another parameter or is out of range.
      this[index].Collection = null;
      base.RemoveAt(index);
    }

    public override void RemoveAt(string parameterName)
    {
      RemoveAt(IndexOf(parameterName));
    }

    public override void Clear()
    {
      // Every parameter is detached first, since after base.Clear they can no longer be reached by
      // index.
      for (int i = 0; i < this.Count; ++i)
      {
        this[i].Collection = null;
      }
      base.Clear();
    }

    public PgSqlParameter AddWithValue(string parameterName, object value)
    {
      return AddParameter(new PgSqlParameter(parameterName, value));
    }

    protected override Type ParameterType
    {
      get { return typeof(PgSqlParameter); }
    }
    
    protected override Devart.Common.DbCommandBase Owner
    {
      get
      {
        return Command;
      }
    }

    protected override void OnChanged()
    {
      // A collection created without a command raises no change notification.
      if (Command != null)
      {
        this.Command.OnChange();
      }
    }
  }

  /// <summary>
  ///     Represents a SQL transaction to be made at a PostgreSQL database.
  /// </summary>
  internal class PgSqlTransaction : Devart.Common.DbTransactionBase
  {
    private PgSqlConnection pgSqlConnection;
    private IsolationLevel isolation;
    private bool localTransaction;

    // For local transactions
    internal PgSqlTransaction(PgSqlConnection PgSqlConnection) : this(PgSqlConnection, IsolationLevel.Unspecified) {}

    internal PgSqlTransaction(PgSqlConnection PgSqlConnection, IsolationLevel isolevel)
    {
      this.pgSqlConnection = PgSqlConnection;
      this.isolation = isolevel;

      // This is checked before BEGIN is sent, so a refused call leaves no server-side transaction
      // open.
      if (PgSqlConnection.InnerConnection.Transaction != null)
        throw new InvalidOperationException("Local transaction can not be started while in a distributed transaction.");

      using (PgSqlCommand cmd = new PgSqlCommand(null, PgSqlConnection))
      {
        string commandText = "BEGIN";

        // Unspecified and any level not listed send a bare "BEGIN", which uses the server's
        // default isolation. Snapshot is sent as SERIALIZABLE. For example, ReadCommitted sends
        // "BEGIN TRANSACTION ISOLATION LEVEL READ COMMITTED".
        switch (isolevel)
        {
          case IsolationLevel.ReadUncommitted:
            commandText = commandText + " TRANSACTION ISOLATION LEVEL READ UNCOMMITTED";
            break;
          case IsolationLevel.ReadCommitted:
            commandText = commandText + " TRANSACTION ISOLATION LEVEL READ COMMITTED";
            break;
          case IsolationLevel.Serializable:
          case IsolationLevel.Snapshot:
            commandText = commandText + " TRANSACTION ISOLATION LEVEL SERIALIZABLE";
            break;
          case IsolationLevel.RepeatableRead:
            commandText = commandText + " TRANSACTION ISOLATION LEVEL REPEATABLE READ";
            break;
        }

        cmd.CommandText = commandText;
        cmd.ExecuteNonQuery();
      }

      // This is reached only after BEGIN succeeded. If ExecuteNonQuery throws, the constructor
      // fails and the connection's current transaction is not set.
      localTransaction = true;
      PgSqlConnection.SetCurrentTransaction(this);
    }

    /// <summary>
    /// A transaction disposed while still local (neither committed nor rolled back) is rolled back
    /// here. Commit and Rollback clear localTransaction first, so they reach this point without a
    /// second rollback.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && !disposed)
      {
        if (PgConnection != null)
        {
          // The connection is detached from this transaction before the rollback, so it no longer
          // points here even if the rollback throws.
          PgConnection.SetCurrentTransaction(null);

          if (localTransaction)
          {
            EnterExecutionTrace(Devart.Common.ExecutionStep.Rollback, pgSqlConnection);
            PgConnection.RollbackLocalTransaction();
            LeaveExecutionTrace(Devart.Common.ExecutionStep.Rollback, pgSqlConnection);
          }
        }

        disposed = true;
        // Nulling the connection makes PgConnection return null after disposal, and a second
        // Dispose does nothing because disposed is already set.
        pgSqlConnection = null;
      }
    }

    /// <summary>
    ///     Commits the database transaction.
    /// </summary>
    /// <overloads>
    ///     Commits the database transaction.
    /// </overloads>
    public override void Commit()
    {
      CheckDisposed();
      Devart.Common.ConnectionStringUtils.CheckConnectionOpen(pgSqlConnection);

      EnterExecutionTrace(Devart.Common.ExecutionStep.Commit, pgSqlConnection);
      pgSqlConnection.CommitLocalTransaction();
      LeaveExecutionTrace(Devart.Common.ExecutionStep.Commit, pgSqlConnection);
      // This flag must be cleared before Dispose(true), or Dispose would send a rollback after the
      // commit. If CommitLocalTransaction throws, the flag stays true and a later Dispose rolls
      // back.
      localTransaction = false;

      Dispose(true);
    }

    /// <summary>
    ///     Rolls back a transaction from a pending state.
    /// </summary>
    /// <overloads>
    ///     Rolls back a transaction from a pending state.
    /// </overloads>
    public override void Rollback()
    {
      CheckDisposed();
      Devart.Common.ConnectionStringUtils.CheckConnectionOpen(pgSqlConnection);

      EnterExecutionTrace(Devart.Common.ExecutionStep.Rollback, pgSqlConnection);
      pgSqlConnection.RollbackLocalTransaction();
      LeaveExecutionTrace(Devart.Common.ExecutionStep.Rollback, pgSqlConnection);
      localTransaction = false;

      Dispose(true);
    }

  /// <summary>
  ///     Creates a save point in the transaction that can be used to roll back a part of the transaction, and specifies the name of the save point.
  /// </summary>
  /// <param name="name">
  ///     Specifies the name of the save point.
  /// </param>
  /// <seealso cref="PgSqlTransaction.ReleaseSavepoint(String)"/>
  /// <seealso cref="PgSqlTransaction.RollbackToSavepoint(String)"/>
    public void Savepoint(string name)
    {
      CheckDisposed();
      Devart.Common.ConnectionStringUtils.CheckConnectionOpen(pgSqlConnection);

      // In ADO.NET a CommandTimeout of 0 means no time limit, so a savepoint command waits as long
      // as the server takes. The name goes through QuoteIfNeed before it is put into the SQL text.
      using (PgSqlCommand cmd = new PgSqlCommand("SAVEPOINT " + PgSqlUtils.QuoteIfNeed(name), pgSqlConnection) { CommandTimeout = 0 }) cmd.ExecuteNonQuery();
    }

  /// <summary>
  ///     Rolls back a transaction from a pending state to the specified save point.
  /// </summary>
  /// <param name="name">
  ///     Specifies the name of the save point.
  /// </param>
  /// <seealso cref="PgSqlTransaction.ReleaseSavepoint(String)"/>
  /// <seealso cref="PgSqlTransaction.Savepoint(String)"/>
    public void RollbackToSavepoint(string name)
    {
      CheckDisposed();
      Devart.Common.ConnectionStringUtils.CheckConnectionOpen(pgSqlConnection);

      using (PgSqlCommand cmd = new PgSqlCommand("ROLLBACK TO SAVEPOINT " + PgSqlUtils.QuoteIfNeed(name), pgSqlConnection) { CommandTimeout = 0 }) cmd.ExecuteNonQuery();
    }

  /// <summary>
  ///     Releases a transaction save point with specified name.
  /// </summary>
  /// <param name="name">
  ///     Specifies the name of the save point.
  /// </param>
  /// <seealso cref="PgSqlTransaction.Savepoint(String)"/>
  /// <seealso cref="PgSqlTransaction.RollbackToSavepoint(String)"/>
    public void ReleaseSavepoint(string name)
    {
      CheckDisposed();
      Devart.Common.ConnectionStringUtils.CheckConnectionOpen(pgSqlConnection);

      using (PgSqlCommand cmd = new PgSqlCommand("RELEASE SAVEPOINT " + PgSqlUtils.QuoteIfNeed(name), pgSqlConnection) { CommandTimeout = 0 }) cmd.ExecuteNonQuery();
    }

    /// <summary>
    ///     Gets the <see cref="PgSqlConnection"/> object associated with the transaction.
    /// </summary>
    protected override System.Data.Common.DbConnection DbConnection
    {
      get
      {
        return pgSqlConnection;
      }
    }

    /// <summary>
    ///     Gets the <see cref="IsolationLevel"/> for this transaction.
    /// </summary>
    public override IsolationLevel IsolationLevel
    {
      get
      {
        return isolation;
      }
    }

    /// <summary>
    ///     Gets the <see cref="PgSqlConnection"/> object associated with the transaction.
    /// </summary>
    public PgSqlConnection PgConnection
    {
      get
      {
        return pgSqlConnection;
      }
    }
  }

  /// <summary>
  ///     Represents a parameter to a <see cref="PgSqlCommand"/>, and optionally, its mapping to <see cref="DataSet"/> columns.
  /// </summary>
  [
    TypeConverter(typeof(PgSqlParameterTypeConverter))
  ]
  internal class PgSqlParameter : Devart.Common.DbParameterBase, IDbDataParameter, IDataParameter, ICloneable
  {
    private PgSqlType type;
    private byte scale;
    private ParameterCollection site;
    private int resolvedSize;
    private PgSqlTypeInfo userType;
    private string typeName;

    internal bool isTypeResolved;

    internal ArrayList dependents = new ArrayList();

    public PgSqlParameter()
    {
    }

    public PgSqlParameter(string parameterName, PgSqlType type)
    {
      ParameterName = parameterName;
      PgType = type;
    }

    public PgSqlParameter(string parameterName, object value)
    {
      ParameterName = parameterName;
      Value = value;
    }

    public PgSqlParameter(string parameterName, PgSqlType type, int size)
    {
      ParameterName = parameterName;
      PgType = type;
      Size = size;
    }

    public PgSqlParameter(string parameterName, PgSqlTypeInfo userType)
    {
      ParameterName = parameterName;
      UserType = userType;
    }

    public PgSqlParameter(string parameterName, PgSqlType type, int size, string sourceColumn)
    {
      ParameterName = parameterName;
      PgType = type;
      Size = size;
      SourceColumn = sourceColumn;
    }

    public PgSqlParameter(string parameterName, PgSqlType type, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
    {
      dependents = new ArrayList();
      ParameterName = parameterName;
      // This assigns the field directly, bypassing the PgType setter, so the type is not
      // normalized and no provider value is computed.
      this.type = type;
      Size = size;
      Direction = direction;
      IsNullable = isNullable;
      Precision = precision;
      Scale = scale;
      SourceColumn = sourceColumn;
      SourceVersion = sourceVersion;
      Value = value;
    }

    public PgSqlParameter(string parameterName, PgSqlType type, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value)
    {
      dependents = new ArrayList();
      ParameterName = parameterName;
      this.type = type;
      Size = size;
      Direction = direction;
      IsNullable = isNullable;
      Precision = precision;
      Scale = scale;
      SourceColumn = sourceColumn;
      SourceVersion = sourceVersion;
      SourceColumnNullMapping = sourceColumnNullMapping;
      Value = value;
    }

    public PgSqlParameter(string parameterName, string typeName, ParameterDirection direction, bool isNullable, string sourceColumn, DataRowVersion sourceVersion, object value)
    {
      ParameterName = parameterName;
      PgType = PgSqlType.Row;
      Direction = direction;
      IsNullable = isNullable;
      SourceColumn = sourceColumn;
      SourceVersion = sourceVersion;
      Value = value;
      // typeName is set on the field, so the TypeName setter's checks do not run. userType is
      // resolved on first read of UserType.
      this.typeName = typeName;
    }

    public override string ToString()
    {
      return ParameterName;
    }

    public PgSqlParameter CloneParameter()
    {
      // The clone is not attached to any collection. TypeName is copied after PgType, so a
      // non-empty name leaves the clone's type as Row.
      PgSqlParameter clone = new PgSqlParameter { ParameterName = ParameterName };
      clone.PgType = PgType;
      clone.Size = Size;
      clone.Direction = Direction;
      clone.Value = Value;
      clone.SourceColumn = SourceColumn;
      clone.SourceVersion = SourceVersion;
      clone.TypeName = TypeName;
      clone.SourceColumnNullMapping = SourceColumnNullMapping;
      return clone;
    }

    object ICloneable.Clone()
    {
      return CloneParameter();
    }

    public override void ResetDbType()
    {
      type = default(PgSqlType);
      resolvedSize = 0;
    }

    internal void ResetTypeInfo()
    {
      // Unlike ResetDbType, this also clears userType. typeName is kept, so UserType is looked up
      // again by name.
      type = default(PgSqlType);
      userType = null;
      resolvedSize = 0;
    }

    internal ParameterCollection Collection
    {
      set { site = value; }
    }

    public override DbType DbType
    {
      get { return PgSqlUtils.PgSqlTypeToDbType(PgType); }
      set { PgType = PgSqlUtils.DbTypeToPgSqlType(value); }
    }

    public PgSqlTypeInfo UserType
    {
      get
      {
        // The lookup is lazy, and if FindByName finds nothing it runs again on every read.
        if (userType == null && !Devart.Common.ConnectionStringUtils.IsEmpty(typeName))
        {
          userType = PgSqlTypeInfo.FindByName(typeName);
        }
        return userType;
      }
      set
      {
        userType = value;
        // Assigning null clears only userType. PgType and TypeName keep their values.
        if (value != null)
        {
          type = PgSqlType.Row;
          // A record of a different row type is dropped, so a value built for one composite type
          // is never kept under another.
          if (Value != null && Value is PgSqlRecord && ((PgSqlRecord)Value).GetTypeInfo() != value)
          {
            Value = null;
          }
          // For row types, resolvedSize holds the type's OID rather than a length.
          resolvedSize = userType.GetOid();
          typeName = userType.GetQualifiedName();
        }
      }
    }

    public string TypeName
    {
      get { return typeName; }
      set
      {
        resolvedSize = 0;
        typeName = value;
        if (!Devart.Common.ConnectionStringUtils.IsEmpty(value))
        {
          type = PgSqlType.Row;
          // string.Compare is case-sensitive, so a differently cased name counts as a different
          // type and the record value is dropped.
          if (Value != null && Value is PgSqlRecord && string.Compare(((PgSqlRecord)Value).GetTypeInfo().GetQualifiedName(), value) != 0)
          {
            Value = null;
          }
          userType = PgSqlTypeInfo.FindByName(typeName);
          return;
        }
        // Clearing the name leaves PgType as it was, even if it is Row.
        resolvedSize = 0;
        userType = null;
      }
    }

    internal int ResolvedSize
    {
      get { return resolvedSize; }
      set { resolvedSize = value; }
    }

    public PgSqlType PgType
    {
      get
      {
        // default(PgSqlType) means no type was set. The type is then inferred from the runtime
        // type of Value, and VarChar is used when Value counts as null.
        if (type != default(PgSqlType))
          return type;
        if (!Devart.Common.ConnectionStringUtils.IsNull(Value))
          return PgSqlUtils.TypeToPgSqlType(Value.GetType());
        return PgSqlType.VarChar;
      }
      set
      {
        // The type is normalized before the comparison, so setting an alias of the current type
        // keeps the converted value. If conversion fails, the cached value becomes null and
        // ConvertValue retries later, throwing then.
        PgSqlType normalized = PgSqlTypeMap.Normalize((int)value);
        if (normalized != type)
        {
          type = normalized;
          try
          {
            SetProviderValue(PgSqlUtils.ObjectToPgSqlValue(Value, type));
          }
          catch
          {
            SetProviderValue(null);
          }
        }
      }
    }

    public object ConvertedValue
    {
      get
      {
        // Only a null Value skips conversion. Any other value goes through ConvertValue.
        if (Value == null)
          return Value;
        return ConvertValue();
      }
      set
      {
        // This is a reference comparison, so an equal but separately boxed value is still stored.
        if (GetProviderValue() != value)
          SetProviderValue(value);
      }
    }

    /// <summary>
    ///     Gets or sets the maximum number of digits used to represent the <b>Value</b> property.
    /// </summary>
    /// <value>
    ///     The maximum number of digits used to represent the <b>Value</b> property.
    /// </value>
    public byte Precision
    {
      // Precision always reads 0 and discards writes, so the constructors' precision argument has
      // no effect.
      get { return 0; }
      set {}
    }

    /// <summary>
    ///     Gets or sets the number of decimal places to which <b>Value</b> is resolved.
    /// </summary>
    /// <value>
    ///     The number of decimal places to which <b>Value</b> is resolved.
    /// </value>
    public byte Scale
    {
      get { return scale; }
      set { scale = value; }
    }

    /// <summary>
    ///     Gets or sets a value that describes whether the parameter is input-only, output-only, bidirectional, or a stored procedure return value parameter.
    /// </summary>
    /// <exception cref="System.NotSupportedException">
    ///     The property wasn't set to one of the valid <see cref="ParameterDirection"/> values.
    /// </exception>
    public override ParameterDirection Direction
    {
      get { return base.Direction; }
      set
      {
        // Only these four directions are accepted, and any other value throws
        // NotSupportedException. The command is notified only when the direction actually changes
        // and the parameter belongs to a collection with a command.
        if (value == ParameterDirection.Input || value == ParameterDirection.Output || value == ParameterDirection.InputOutput || value == ParameterDirection.ReturnValue)
        {
          ParameterDirection oldDirection = base.Direction;
          base.Direction = value;
                    
          if (oldDirection != value && site != null && site.Command != null)
          {
            site.Command.OnChange();
          }
        }
        else
          throw new NotSupportedException();
      }
    }

    internal object ConvertValue()
    {
      object converted = GetProviderValue();
      // The provider value caches the conversion, and null means nothing has been cached yet. With
      // no explicit type, Value is cached as it is, without conversion.
      if (converted == null)
      {
        if (type == default(PgSqlType))
        {
          converted = Value;
        }
        else
        {
          try
          {
            converted = PgSqlUtils.ObjectToPgSqlValue(Value, type);
          }
          catch
          {
            // The original exception is replaced. For example, a string value with type Int would
            // read "Cannot convert parameter value of type 'System.String' to PostgreSQL type
            // 'PgSqlType.Int'."
            throw new InvalidCastException(string.Format("Cannot convert parameter value of type '{0}' to PostgreSQL type '{1}.{2}'.", Value.GetType(), type.GetType().Name, type));
          }
        }
        SetProviderValue(converted);
      }
      return converted;
    }
  }
}
