/*
 * Runs SQL INSERT statements against the FreshBooks service. A nested remote operation builds the
 * create request with the query generator and sends it to Service.Create, and the identifier that
 * call returns becomes the result set. The outer class names extra fields the base insert logic
 * must supply: for Project, the Rate field when the statement's own columns omit it.
 */
using System;
using System.Collections.Generic;
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooksClassic
{
  internal sealed class FreshBooksInsertOperation : InsertOperation<IFreshBooksService, FreshBooksQuery>
  {
    internal FreshBooksInsertOperation(IFreshBooksService service, SqlInsert statement)
      : base(service, statement)
    {
    }

    #region IOperation members

    protected override IOperation CreateRemoteOperation(SqlInsert statement)
    {
      return new RemoteOperation(Service, statement);
    }

    #endregion

    /// <summary>
    /// Returns null when nothing extra is needed; column names are lowercased before the check, so
    /// a column written as RATE or Rate both count as present.
    /// </summary>
    protected override List<IMetadataField> GetRequiredFields(IMetadataObject mdObject, SqlDmlStatement stmt)
    {
      List<IMetadataField> retVal = null;
      if (mdObject.Name == "Project" && !((SqlInsert)stmt).Columns.Exists(x => x.Name.ToLower() == "rate"))
      {
        retVal = new List<IMetadataField>();
        retVal.Add(mdObject.GetField("Rate"));
      }
      return retVal;
    }

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(IFreshBooksService service, SqlInsert statement)
        : base(service, statement)
      {
      }

      protected override FreshBooksQuery Prepare(SqlInsert statement, IParameters parameters)
      {
        return FreshBooksQueryGenerator.PerformInsert((FreshBooksMetadataObject)MdObject, statement, parameters);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        // Create returns the new record's identifier read from the response, and CreateResultSet
        // turns it into the rows returned to the caller.
        var result = Service.Create((string)Query.Format(parameters));
        return CreateResultSet(result);
      }
    }
  }
}
