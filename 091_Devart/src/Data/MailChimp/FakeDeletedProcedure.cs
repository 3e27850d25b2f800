/*
 * Serves a single stored procedure, getfakedeleted, which takes one string naming a table. It
 * returns an empty result set whose only column is that table's primary key. The outer class
 * declares the argument types and creates the nested executor. The executor rejects any other
 * procedure name as soon as it is constructed and builds the empty reader in Read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.MailChimp
{
  internal sealed class FakeDeletedProcedure : StoredProcedureExecutor<IApiConnection>
  {
    private const string GetFakeDeletedName = "getfakedeleted";

    public FakeDeletedProcedure(IApiConnection context, Expressions.SqlStoredProcedure dmlStatement)
      : base(context, dmlStatement)
    {
    }

    protected override List<System.Data.DbType> GetArgumentTypes(string procName)
    {
      // Matching ignores case, and any other procedure name gets null argument types.
      switch (procName.ToLowerInvariant())
      {
        case GetFakeDeletedName:
          return new List<System.Data.DbType>() {System.Data.DbType.String};
      }
      return null;
    }

    protected override IDataReaderCore BuildCommand(Expressions.SqlStoredProcedure dmlStatement)
    {
      return new FakeDeletedProcedureExecutor(GetConnection(), dmlStatement);
    }

    #region Nested objects

    private sealed class FakeDeletedProcedureExecutor : DbCommandBase 
    {
      private IApiConnection _context;
      private string[] _parameters;
      string _procName;

      internal FakeDeletedProcedureExecutor(IApiConnection context, Expressions.SqlStoredProcedure spStatement)
      {
        _context = context;
        _procName = spStatement.Name.ToLower();
        // Each argument must be an SqlParameter, and only its name is kept so that Read can look
        // up the value later.
        _parameters = Array.ConvertAll(spStatement.Arguments.ToArray(), (Expressions.SqlNode item) => ((Expressions.SqlParameter)item).Name);

        switch (_procName.ToLowerInvariant())
        {
          case GetFakeDeletedName:
            break;
          default:
            throw new NotSupportedException(String.Format("Stored procedure '{0}' clause is not supported.", _procName));

        }
      }

      public override IDataRecordReader Read(IParameterCollection arguments, FetchMode settings)
      {
        switch (_procName.ToLowerInvariant())
        {
          case GetFakeDeletedName:
            // The first argument's value is taken as the table name; the cast throws if it is not
            // a string.
            string listName = (string)arguments[_parameters[0]].Value;
            // Single throws unless the named table has exactly one Primary field.
            ColumnMetadata keyColumn = _context.Parameters.GetColumn(listName).Fields.Single(x=>x.Primary);
          
            ColumnInfo keyValue = new ColumnInfo(keyColumn);
            ColumnInfoCollection selectList = new ColumnInfoCollection();
            selectList.Add(keyValue);
            selectList.Seal();
            
            // The reader gets the key column layout but an empty int array, so callers see the
            // column and no records.
            return new ArrayDataReader<int>(selectList, 0, new int[0]);
        }
        throw new InvalidOperationException(_procName);
      }

      protected override void ReleaseResources(bool success)
      {
        // The connection reference is dropped only when release reports success.
        if (success)
          _context = null;
      }
    }
    #endregion
  }
}
