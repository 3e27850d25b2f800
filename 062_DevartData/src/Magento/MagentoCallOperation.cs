/*
 * Runs the stored-procedure calls that the Magento provider recognizes, and getfakedeleted is the
 * only one. The outer class tells its base the argument types for that name and builds a
 * RemoteOperation for the call. RemoteOperation rejects any other name when it is constructed;
 * when executed, it answers with an empty result set whose single column is the named table's
 * primary key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.Magento
{
  internal sealed class MagentoCallOperation : CallOperation<IMagentoService>
  {
    const string getFakeDeletedProc = "getfakedeleted";

    public MagentoCallOperation(IMagentoService service, SqlStoredProcedure statement)
      : base(service, statement)
    {
    }

    /// <summary>
    /// getfakedeleted takes one string argument, the table name; the name is matched
    /// case-insensitively, and any other name gets null.
    /// </summary>
    protected override List<DbType> GetProcedureInputTypes(string name)
    {
      switch (name.ToLowerInvariant())
      {
        case getFakeDeletedProc:
          return new List<DbType>() { DbType.String };
        default:
          return null;
      }
    }

    protected override IOperation CreateRemoteOperation(SqlStoredProcedure statement)
    {
      return new RemoteOperation(Service, statement);
    }

    private sealed class RemoteOperation : OperationBase
    {
      string name;
      string[] parameterNames;
      IMagentoService service;

      internal RemoteOperation(IMagentoService service, SqlStoredProcedure statement)
      {
        this.service = service;
        this.name = statement.Name.ToLower();
        // Each argument is cast to SqlParameter, and its name is used later to look up the value
        // among the execution parameters.
        this.parameterNames = statement.Arguments.Select(x => ((SqlParameter)x).Name).ToArray();

        if (this.name.ToLowerInvariant() != getFakeDeletedProc)
          throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", this.name));
      }

      public override IResultSet Execute(IParameters parameters, OperationBehavior behavior)
      {
        switch (this.name.ToLowerInvariant())
        {
          case getFakeDeletedProc:
            string tableName = (string)parameters[this.parameterNames[0]].Value;
            // Single requires exactly one primary field in the table's metadata and throws when
            // there is none or more than one.
            IMetadataField pk = this.service.Metadata.GetObject(tableName).Fields.Single(x => x.Primary);
            FieldInfoCollection fields = new FieldInfoCollection();
            fields.Add(new FieldInfo(pk));
            fields.Lock();
            int[] ids = new int[] { };

            // The id array is empty, so the result has the key column and no rows.
            return new IdResultSet<int>(fields, 0, ids);
          default:
            throw new InvalidOperationException(this.name);
        }
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing)
          this.service = null;
      }
    }
  }
}
