/*
 * Turns SQL SELECT and UNION statements into MailChimp read requests. Transform tries to map the
 * full statement, and TransformPartial is a fallback that drops clauses until the statement can be
 * served. The nested RemoteOperation generates the query in Prepare and keeps it. In ExecuteRemote
 * it asks the outer operation to create the result set, which CreateNativeResultSet picks by
 * request path and object name.
 */
using Devart.Data.Expressions;

namespace Devart.Data.MailChimp
{
  internal sealed class MailChimpSelectOperation : SelectOperation<IMailChimpService, QueryBase>
  {
    internal MailChimpSelectOperation(IMailChimpService service, SqlUnion union, bool byPassCache)
      : base(service, union, byPassCache, null)
    {
    }

    internal MailChimpSelectOperation(IMailChimpService service, SqlSelect select, bool byPassCache)
      : base(service, select, byPassCache, null)
    {
    }

    protected override SqlSelect Transform(SqlSelect statement)
    {
      var query = MailChimpSelectTransformer.Transform(Metadata, statement);

      return (query);
    }

    protected override SqlSelect TransformPartial(SqlSelect statement)
    {
      // The clone leaves the caller's statement unchanged while clauses are cleared.
      var stmt = (SqlSelect)statement.Clone();
      // First retry without ORDER BY and LIMIT; if the remaining query still transforms, sorting
      // and limiting are left to the client side.
      if (stmt.OrderBy != null)
      {
        // Limit goes together with ORDER BY, since limiting unsorted remote rows before sorting
        // them locally could keep the wrong rows.
        stmt.OrderBy = null;
        stmt.Limit = null;
        var query = MailChimpSelectTransformer.Transform(Metadata, stmt);
        if (query != null)
        {
          return (query);
        }
      }

      {
        // Second stage: every filtering, grouping, distinct, ordering and limiting clause is
        // removed, and the bare statement is returned without another Transform call. This stage
        // is reached directly when there was no ORDER BY.
        stmt.GroupBy = null;
        stmt.Having = null;
        stmt.IsDistinct = false;
        stmt.Limit = null;
        stmt.OrderBy = null;
        stmt.Where = null;
      }

      return (stmt);
    }

    protected override IOperation CreateRemoteOperation(SqlSelect statement)
    {
      return (new RemoteOperation(this, statement));
    }

    protected override ResultSetBase CreateNativeResultSet(IMailChimpService service, IMetadataObject mdObject, FieldInfoCollection fields, QueryBase query, IParameters parameters)
    {
      // The URI is formatted with the current parameters, so the choice can depend on parameter
      // values. Email-activity requests get their own result set ahead of the object-name check.
      if (((MailChimpQuery)query).Uri.Format(parameters).ToString().Contains("email-activity"))
      {
        return (new CampaignEmailActivitiesResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters));
      }
      else
      {
        if (mdObject.Name == "Campaigns")
        {
          return (new CampaignsResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters));
        }
        else
        {
          return (new MailChimpResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters));
        }
      }
    }

    #region Nested types

    private sealed class RemoteOperation : RemoteOperationBase
    {
      private SelectOperation<IMailChimpService, QueryBase> operation;
      /// <summary>
      /// Set in Prepare and read in ExecuteRemote, so Prepare must run first on the same instance.
      /// </summary>
      private QueryBase query;

      internal RemoteOperation(SelectOperation<IMailChimpService, QueryBase> operation, SqlSelect statement)
        : base(operation.Service, statement)
      {
        this.operation = operation;
      }

      protected override QueryBase Prepare(SqlSelect statement, IParameters parameters)
      {
        query = MailChimpQueryGenerator.PerformQuery(this.MdObject, statement, parameters);

        return (query);
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        var resultSet = operation.CreateResultSet(this.Service, this.MdObject, this.Fields, query, parameters);

        return (resultSet);
      }
    }

    #endregion
  }
}
