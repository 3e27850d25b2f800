/*
 * Implements a single pseudo stored procedure, getfakedeleted. It takes one string argument naming
 * a table and returns an empty result set whose only column is that table's primary field. The
 * outer class declares the argument types and creates the executor. The executor rejects any other
 * procedure name in its constructor, so Read only sees the supported name. No request is sent to
 * the service, because the result is built entirely from the connection's schema.
 */
using System;
using System.Linq;
using System.Data;
using Devart.Data.Expressions;
using System.Collections.Generic;

namespace Devart.Data.Magento2
{
  internal sealed class FakeDeletedProcedure : StoredProcedureExecutor<StoreContext>
  {
    private const string GetFakeDeletedProc = "getfakedeleted";

    public FakeDeletedProcedure(StoreContext command, SqlStoredProcedure storedProc)
      : base(command, storedProc)
    {
    }

    #region Utility

    protected override System.Collections.Generic.List<DbType> GetArgumentTypes(string name)
    {
      switch (name.ToLowerInvariant())
      {
        case GetFakeDeletedProc:
          {
            List<DbType> list = new List<DbType>();
            list.Add(DbType.String);
            return list;
          }
      }

      // Any other procedure name gets no argument-type list.
      return null;
    }

    #endregion

    #region Implementation

    protected override IDataReaderCore BuildCommand(SqlStoredProcedure node)
    {
      return new FakeDeletedExecutor(this.GetConnection(), node);
    }

    #endregion

    private sealed class FakeDeletedExecutor : DbCommandBase
    {
      StoreContext command;
      string name;
      string[] argumentNames;

      internal FakeDeletedExecutor(StoreContext command, SqlStoredProcedure node)
      {
        this.command = command;
        this.name = node.Name.ToLower();
        this.argumentNames = node.Arguments.Select(s => ((SqlParameter)s).Name).ToArray();

        switch (name)
        {
          case GetFakeDeletedProc:
            break;
          default:
            {
              throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", name));
            }
        }
      }

      public override IDataRecordReader Read(IParameterCollection context, FetchMode executionContext)
      {
        switch (name.ToLowerInvariant())
        {
          case GetFakeDeletedProc:
            string tableName = (string)context.fn(argumentNames[0]).Value;
            // Single throws when the table has no primary field or more than one, so the procedure
            // needs exactly one key column.
            var field = command.Parameters.GetColumn(tableName).Fields.Single(x => x.Primary);
            ColumnInfoCollection info = new ColumnInfoCollection();
            ColumnInfo col = new ColumnInfo(field);
            info.Add(col);
            info.Seal();
            // The empty row array gives a reader that exposes the key column but returns no rows.
            int[] resultSets = new int[0];
            return new ArrayDataReader<int>(info, 0, resultSets);
        }
        throw new InvalidOperationException(name);
      }

      protected override void ReleaseResources(bool disposing)
      {
        if (disposing)
        {
          this.command = null;
        }
      }
    }

  }
}
