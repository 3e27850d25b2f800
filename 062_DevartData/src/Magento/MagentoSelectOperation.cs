/*
 * Runs SQL SELECT and UNION statements against the Magento service. Transform rewrites a statement
 * with MagentoSelectTransformer, and TransformPartial supplies a simpler form when needed. The
 * nested remote operation builds a query with PerformQuery and passes it back to the outer
 * operation's CreateResultSet. CreateNativeResultSet picks the result-set class by the metadata
 * object's name.
 */
using Devart.Common;
using Devart.Data.Expressions;
using SqlExpression = Devart.Data.Expressions.SqlExpression;
using Devart.Data.Magento;

namespace Devart.Data.Magento
{
  internal sealed class MagentoSelectOperation : SelectOperation<IMagentoService, QueryBase>
  {
    internal MagentoSelectOperation(IMagentoService service, SqlUnion statement, bool byPassCache)
      : base(service, statement, byPassCache)
    {
    }

    internal MagentoSelectOperation(IMagentoService service, SqlSelect statement, bool byPassCache)
      : base(service, statement, byPassCache)
    {
    }

    protected override SqlSelect Transform(SqlSelect statement)
    {
      return MagentoSelectTransformer.Transform(Metadata, statement);
    }

    protected override SqlSelect TransformPartial(SqlSelect statement)
    {
      // Works on a clone, so the caller's statement keeps all its clauses.
      SqlSelect partial = (SqlSelect)statement.Clone();
      if (partial.OrderBy != null)
      {
        SqlSelect result;
        // First tries the statement with only ORDER BY removed; a non-null transformer result is
        // returned as is.
        partial.OrderBy = null;

        result = MagentoSelectTransformer.Transform(Metadata, partial);
        if (result != null)
        {
          return result;
        }
      }
      // Otherwise the filtering, grouping, distinct and limit clauses are dropped, leaving the
      // select list and source. OrderBy is null here in every case.
      partial.GroupBy = null;
      partial.Having = null;
      partial.IsDistinct = false;
      partial.Limit = null;
      partial.Where = null;
      return partial;
    }

    protected override IOperation CreateRemoteOperation(SqlSelect statement)
    {
      return new RemoteOperation(this, statement);
    }

    protected override ResultSetBase CreateNativeResultSet(IMagentoService service, IMetadataObject mdObject, FieldInfoCollection fields, QueryBase query, IParameters parameters)
    {
      MagentoQuery magentoQuery = (MagentoQuery)query;
      // These name checks are ordinal and case-sensitive, unlike those in the insert and update
      // operations. ProductAttributes is built without the query object.
      if (mdObject.Name == "ProductAttributes")
      {
        return new ProductAttributesResultSet(service, mdObject, fields, parameters);
      }
      if (mdObject.Name == "Categories")
      {
        return new CategoriesResultSet(service, mdObject, fields, magentoQuery, parameters);
      }
      return new MagentoResultSet(service, mdObject, fields, magentoQuery, parameters);
    }

    private sealed class RemoteOperation : RemoteOperationBase
    {
      /// <summary>
      /// Set by Prepare and read by ExecuteRemote, so Prepare has to run before ExecuteRemote.
      /// </summary>
      private QueryBase query;
      /// <summary>
      /// The outer select operation, whose CreateResultSet builds the result set from the prepared
      /// query.
      /// </summary>
      private SelectOperation<IMagentoService, QueryBase> operation;

      internal RemoteOperation(SelectOperation<IMagentoService, QueryBase> operation, SqlSelect statement)
        : base(operation.Service, statement)
      {
        this.operation = operation;
      }

      protected override QueryBase Prepare(SqlSelect statement, IParameters parameters)
      {
        query = MagentoQueryGenerator.PerformQuery(MdObject, statement, parameters);
        return query;
      }

      protected override IResultSet ExecuteRemote(IParameters parameters)
      {
        return operation.CreateResultSet(Service, MdObject, Fields, query, parameters);
      }
    }
  }
}
