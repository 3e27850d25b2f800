/*
 * Serves stored-procedure calls for the Magento service and accepts only the name held in
 * getFakeDeletedProc, compared case-insensitively. GetProcedureInputTypes declares one string
 * argument for that name and null for any other name. The nested RemoteOperation rejects other
 * names in its constructor. Its Execute takes the object name from the first argument, looks up
 * that object's one primary field, and returns an id result set with that single column and no
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Expressions;
using Devart.Data.Linq.SqlGeneration;
using System.Linq;
using Devart.Data.Magento;

namespace Devart.Data.Magento2
{
  sealed class MagentoCallOperation : CallOperation<IMagentoService>
  {
    private const string getFakeDeletedProc = "getfakedeleted";

    public MagentoCallOperation(IMagentoService service, SqlStoredProcedure statement)
      : base(service, statement) { }

    protected override List<DbType> GetProcedureInputTypes(string name)
    {
      switch (name.ToLowerInvariant())
      {
        case getFakeDeletedProc:
          return new List<DbType> { DbType.String };
        default:
          return null;
      }
    }

    protected override IOperation CreateRemoteOperation(SqlStoredProcedure statement)
    {
      return new RemoteOperation(Service, statement);
    }

    sealed class RemoteOperation : OperationBase
    {
      private string name;
      private string[] parameterNames;
      private IMagentoService service;

      internal RemoteOperation(IMagentoService service, SqlStoredProcedure statement)
      {
        this.service = service;
        name = statement.Name.ToLower();
        // Argument names are kept in statement order, so parameterNames[0] in Execute is the
        // object-name argument.
        parameterNames = statement.Arguments.Select(x => ((SqlParameter)x).Name).ToArray();

        if (name.ToLowerInvariant() != getFakeDeletedProc)
          throw new NotSupportedException(string.Format("Stored procedure '{0}' clause is not supported.", name));
      }

      public override IResultSet Execute(IParameters parameters, OperationBehavior behavior)
      {
        IResultSet resultSet;
        switch (name.ToLowerInvariant())
        {
          case getFakeDeletedProc:
            var objectName = (string)parameters[parameterNames[0]].Value;
            // Single throws if the object has no primary field or more than one.
            var idField = service.Metadata.GetObject(objectName).Fields.Single(x => x.Primary);
            var fields = new FieldInfoCollection();
            fields.Add(new FieldInfo(idField));
            fields.Lock();
            // The id list is empty, so every call reports zero deleted records.
            var emptyList = new int[] { };
            resultSet = new IdResultSet<int>(fields, 0, emptyList);
            break;
          default:
            throw new InvalidOperationException(name);
        }
        return resultSet;
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing)
          service = null;
      }
    }
  }
}
