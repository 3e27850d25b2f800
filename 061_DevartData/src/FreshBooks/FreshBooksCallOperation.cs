/*
 * Handles stored-procedure calls against the FreshBooks service, where "getdeleted" is the only
 * procedure accepted. The outer operation declares that procedure's input types and wraps the
 * statement in a nested remote operation. That operation reads five parameters positionally, asks
 * the service for the ids of deleted or archived records of one object, and returns them as a
 * single-column result keyed by the object's primary field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class FreshBooksCallOperation : CallOperation<IFreshBooksService>
  {
    public FreshBooksCallOperation(IFreshBooksService service, SqlStoredProcedure statement)
      : base(service, statement)
    {
    }

    /// <summary>
    /// The name is lowered before matching, so "GetDeleted" also matches; any other procedure
    /// yields null. The type order is object name, from, to, deleted flag, archived flag, which is
    /// the order Execute reads.
    /// </summary>
    protected override List<DbType> GetProcedureInputTypes(string name)
    {
      switch (name.ToLowerInvariant())
      {
        case getDeletedProc:
          return new List<DbType>()
          {
            DbType.String,
            DbType.DateTime,
            DbType.DateTime,
            DbType.Boolean,
            DbType.Boolean
          };
        default:
          return null;
      }
    }

    protected override IOperation CreateRemoteOperation(SqlStoredProcedure statement)
    {
      return new RemoteOperation(Service, statement);
    }

    /// <summary>
    /// Kept lowercase because both switch sites compare against the lowered procedure name.
    /// </summary>
    private const string getDeletedProc = "getdeleted";

    private sealed class RemoteOperation : OperationBase
    {
      private string name;
      /// <summary>
      /// Argument names in statement order; Execute looks parameters up through this array, so
      /// position 0 must be the object name and positions 3 and 4 the two flags.
      /// </summary>
      private string[] parameterNames;
      private IFreshBooksService service;

      internal RemoteOperation(IFreshBooksService service, SqlStoredProcedure statement)
      {
        this.service = service;
        this.name = statement.Name.ToLower();
        this.parameterNames = statement.Arguments.Select(x => ((SqlParameter)x).Name).ToArray();

        // Unsupported procedures are rejected when the operation is built, before any parameters
        // are read.
        if (name.ToLowerInvariant() != getDeletedProc)
          throw new NotSupportedException(String.Format("Stored procedure '{0}' clause is not supported.", name));
      }

      public override IResultSet Execute(IParameters parameters, OperationBehavior behavior)
      {
        switch (name.ToLowerInvariant())
        {
          case getDeletedProc:
            string objectName = (string)parameters[parameterNames[0]].Value;
            DateTime from = Convert.ToDateTime(parameters[parameterNames[1]].Value);
            DateTime to = Convert.ToDateTime(parameters[parameterNames[2]].Value);
            bool deleted = Convert.ToBoolean(parameters[parameterNames[3]].Value);
            bool archived = Convert.ToBoolean(parameters[parameterNames[4]].Value);

            var obj = service.Metadata.GetObject(objectName);
            // Single throws if the object has no primary field or more than one.
            var field = obj.Fields.Single(x => x.Primary);
            int[] ids = service.GetDeletedRecordIds(obj.Name, from, to, deleted, archived);

            FieldInfoCollection fields = new FieldInfoCollection();
            fields.Add(new FieldInfo(field));
            fields.Lock();
            // The locked one-field collection describes the id column that every returned id
            // fills.
            return new IdResultSet<Int32>(fields, 0, ids);

          default:
            throw new InvalidOperationException(name);
        }
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          // Only the service reference is released; the cached name and parameter names stay.
          this.service = null;
        }
      }
    }
  }
}
