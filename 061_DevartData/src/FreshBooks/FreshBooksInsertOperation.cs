/*
 * Runs a SQL INSERT as a FreshBooks create request. The remote operation builds the body with
 * FreshBooksQueryGenerator, posts it through the service and wraps the returned id in a result
 * set. An insert into Project that has no rate column also names Rate as a required field for the
 * base class.
 */
using System.Collections.Generic;
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class FreshBooksInsertOperation : InsertOperation<IFreshBooksService, FreshBooksQuery>
  {
    internal FreshBooksInsertOperation(IFreshBooksService service, SqlInsert statement)
      : base(service, statement)
    {
    }

    protected override IOperation CreateRemoteOperation(SqlInsert statement)
    {
      IOperation remoteOp = new RemoteOperation(this.Service, statement);
      return remoteOp;
    }

    protected override List<IMetadataField> GetRequiredFields(IMetadataObject mdObject, SqlDmlStatement stmt)
    {
      List<IMetadataField> list = null;
      // Column names are lowercased before comparing, so "Rate", "RATE" and "rate" all count as
      // present; in every other case the method returns null, meaning no extra fields.
      if (mdObject.Name == "Project" && !((SqlInsert)stmt).Columns.Exists(x => x.Name.ToLower() == "rate"))
      {
        list = new List<IMetadataField>();
        list.Add(mdObject.GetField("Rate"));
      }

      return list;
    }

    private sealed class RemoteOperation : RemoteOperationBase
    {
      internal RemoteOperation(IFreshBooksService service, SqlInsert statement)
        : base(service, statement)
      {
      }

      protected override FreshBooksQuery Prepare(SqlInsert statement, IParameters parameters)
      {
        FreshBooksQuery q = FreshBooksQueryGenerator.PerformInsert((FreshBooksMetadataObject)MdObject, statement, parameters);
        return q;
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        // Create validates with throwIdExc set, so every error response throws here and none of
        // the error codes that Update and Delete tolerate are let through.
        var id = Service.Create((string)this.Query.Format(parameters));
        IResultSet resultSet = this.CreateResultSet(id);
        return resultSet;
      }
    }
  }
}
