/*
 * Serves the single procedure getfakedeleted on a MailChimp connection. The command declares one
 * string argument for it, and BuildCommand hands the parsed procedure to a nested executor. The
 * executor rejects any other name when it is built. On Read, it looks up the schema named by the
 * argument's value and takes that schema's only primary key column. It returns a one-column reader
 * built over an empty index array.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.MailChimpV2
{
  #region FakeDeletedProcedureCommand

  internal sealed class FakeDeletedProcedureCommand: StoredProcedureExecutor<IMailChimpConnection>
  {
    private const string FakeDeletedProcedureName = "getfakedeleted";

    public FakeDeletedProcedureCommand(IMailChimpConnection session, SqlStoredProcedure storedProcedure)
      : base(session, storedProcedure)
    {
    }

    protected override List<DbType> GetArgumentTypes(string name)
    {
      string sName = name.ToLowerInvariant();
      // The name is lowercased first, so a call to GetFakeDeleted also matches; any other name
      // gets null.
      if (sName == "getfakedeleted")
      {
        List<DbType> paramTypes = new List<DbType>();
        paramTypes.Add(DbType.String);    
        return paramTypes;
      }
      else return null;
    }

    protected override IDataReaderCore BuildCommand(SqlStoredProcedure storedProcedure)
    {
      return new FakeDeletedProcedureExecutor(GetConnection(), storedProcedure);
    }

    private sealed class FakeDeletedProcedureExecutor : DbCommandBase
    {
      private string _name;
      private string[] _argNames;
      private IMailChimpConnection _session;

      internal FakeDeletedProcedureExecutor(IMailChimpConnection session, SqlStoredProcedure proc)
      {
        _session = session;
        _name = proc.Name.ToLower();
        // Every argument is cast to SqlParameter, so an argument of any other node kind throws
        // InvalidCastException here.
        _argNames = proc.Arguments.Select(arg => ((SqlParameter)arg).Name).ToArray();
        
        if (_name.ToLowerInvariant() != "getfakedeleted")
          throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", _name));
      }

      public override IDataRecordReader Read(IParameterCollection output, FetchMode settings)
      {
        switch (_name.ToLowerInvariant())
        {
          case "getfakedeleted":
            // The first argument's name is the key into the parameter collection, and its value
            // must be a string list id, or the cast throws.
            string listId = (string)output[_argNames[0]].Value;
            ISchemaProvider subTable = _session.Parameters.GetColumn(listId);
            // Single throws unless the schema has exactly one primary column, so a table with zero
            // or two primary columns fails here.
            ColumnMetadata primaryKeyColumn = subTable.Fields.Single(column => column.Primary);
            
            ColumnInfoCollection reader = new ColumnInfoCollection();
            reader.Add(new ColumnInfo(primaryKeyColumn));
            reader.Seal();

            int[] indexes = new int[0];
            return new ArrayDataReader<int>(reader, 0, indexes);
          default:
            throw new InvalidOperationException(_name);
        }        
      }

      protected override void ReleaseResources(bool disposing)
      {
        // Only the connection reference is dropped, and only on explicit disposal.
        if (disposing)
          this._session = null;
      }
    }
  }

  #endregion FakeDeletedProcedureCommand
}
