/*
 * Exposes one stored procedure, getfakedeleted, to the MailChimp provider. GetProcedureInputTypes
 * declares its single string argument, and CreateRemoteOperation builds a RemoteOperation. That
 * RemoteOperation rejects any other procedure name when it is constructed. Executing it looks up
 * the object named by the argument and returns a result set. That set's only column is the
 * object's primary field, and it holds no keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.MailChimp
{
  internal sealed class MailChimpCallOperation : CallOperation<IMailChimpService>
  {
    /// <summary>
    /// Kept lowercase because every comparison lowercases the procedure name first.
    /// </summary>
    private const string getFakeDeletedProc = "getfakedeleted";

    public MailChimpCallOperation(IMailChimpService service, SqlStoredProcedure statement)
      : base(service, statement)
    {
    }

    /// <summary>
    /// Matching ignores case; any other name yields null rather than a type list.
    /// </summary>
    protected override List<DbType> GetProcedureInputTypes(string name)
    {
      switch (name.ToLowerInvariant())
      {
        case MailChimpCallOperation.getFakeDeletedProc:
          return new List<DbType> { DbType.String };
        default:
          return null;
      }
    }

    protected override IOperation CreateRemoteOperation(SqlStoredProcedure statement)
    {
      return (new RemoteOperation(this.Service, statement));
    }

    #region Nested types

    private sealed class RemoteOperation : OperationBase
    {
      private string name;
      private string[] parameterNames;
      private IMailChimpService service;

      internal RemoteOperation(IMailChimpService service, SqlStoredProcedure statement)
      {
        this.service = service;
        this.name = statement.Name.ToLower();

        // Every argument must be an SqlParameter or the cast throws; the names are kept so Execute
        // can read values by name.
        this.parameterNames = statement.Arguments.Select(x => ((SqlParameter)x).Name).ToArray();

        if (this.name.ToLowerInvariant() != MailChimpCallOperation.getFakeDeletedProc)
        {
          throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", name));
        }
      }

      public override IResultSet Execute(IParameters parameters, OperationBehavior behavior)
      {
        switch (this.name.ToLowerInvariant())
        {
          case MailChimpCallOperation.getFakeDeletedProc:
            {
              // The first argument is the object name; Single throws unless that object has
              // exactly one primary field.
              string id = (string)parameters[this.parameterNames[0]].Value;
              var field = this.service.Metadata.GetObject(id).Fields.Single(x => x.Primary);

              var fieldInfos = new FieldInfoCollection();
              fieldInfos.Add(new FieldInfo(field));
              fieldInfos.Lock();

              // An empty key array gives a set that has the column but zero rows.
              var keys = new int[0];

              return (new IdResultSet<int>(fieldInfos, 0, keys));
            }
          default:
            throw new InvalidOperationException(name);
        }
      }

      /// <summary>
      /// Only the service reference is released; nothing else is held.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          this.service = null;
        }
      }
    }

    #endregion
  }
}
