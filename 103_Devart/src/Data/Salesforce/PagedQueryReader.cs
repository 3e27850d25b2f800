/*
 * Reads a Salesforce query page by page and re-runs it from the last seen Id when a page comes
 * back empty after exactly as many rows as the :limit parameter allows. NextResult counts the rows
 * read and remembers each record's Id, FetchNextResult uses both to decide whether to requery, and
 * QueryWithRetry runs the rebuilt query, halving :limit while the server rejects it with a
 * SalesforceException2.
 */
using Devart.Data;
using Devart.Data.Internal.PartnerService;

namespace Devart.Data.Salesforce
{
  internal sealed class PagedQueryReader : SalesforceDataReader
  {
    internal const int MaxBatchSize = 100000;
    /// <summary>
    /// Halving of the limit stops once half the current value would no longer exceed this.
    /// </summary>
    internal const int MinBatchSize = 5000;
    internal const string LastIdParameter = ":lastId";
    internal const string LimitParameter = ":limit";
    private IParameterCollection parameters;
    private bool isForwardOnly;
    private QueryBuilder queryBuilder;
    private string lastId;
    private int fetchedCount;

    internal PagedQueryReader(ISalesforceClient connection, ColumnInfoCollection initCommand, string[] tableNames,
      IParameterCollection parameters, QueryResult result, QueryBuilder executeProvider,
      bool isForwardOnly)
      : base(connection, initCommand, tableNames, result)
    {
      this.parameters = parameters;
      this.isForwardOnly = isForwardOnly;
      this.queryBuilder = executeProvider;
    }

    /// <summary>
    /// Advances to next child "record" element or moves to next query batch
    /// </summary>
    public override bool NextResult()
    {
      bool success = base.NextResult();
      if (success)
      {
        this.fetchedCount++;
        // Kept so that a requery can continue after the last record read.
        this.lastId = this.CurrentRecord.Id;
      }

      return success;
    }

    # region ReQueryMode
    protected override QueryResult FetchNextResult(QueryResult queryResult)
    {
      bool errorHappened = false;
      QueryResult newResult = null;
      try
      {
        newResult = base.FetchNextResult(queryResult);
      }
      catch (SalesforceException ex)
      {
        // Only failures wrapping a SalesforceErrorException are absorbed and lead to a requery,
        // while any other failure is rethrown.
        if (!(errorHappened = ex.InnerException is SalesforceErrorException))
          throw;
      }

      // Since && binds tighter than ||, a caught error always requeries, but an empty or null page
      // does so only when fetchedCount equals the limit; with limit 5000 and 5000 rows read it
      // requeries, while with 3200 rows read the empty page is returned and reading ends.
      if (errorHappened || (newResult == null || newResult.records == null || newResult.records.Length == 0) &&
        this.fetchedCount == (int)this.parameters[LimitParameter].Value)
      {
        this.fetchedCount = 0;
        this.parameters[LastIdParameter].Value = this.lastId;
        // fetchedCount is reset just above so that the new query's rows are counted against the
        // limit on their own.
        newResult = QueryWithRetry(this.Connection, this.queryBuilder, this.isForwardOnly, this.parameters);
      }

      return newResult;
    }

    /// <summary>
    /// Sends request to force.com to get more result set
    /// </summary>
    /// <param name="connection">Connection</param>
    /// <param name="queryBuilder">Query text builder</param>
    /// <param name="forwardOnly">Forward only</param>
    /// <param name="parameters">Command parameters</param>
    internal static QueryResult QueryWithRetry(ISalesforceClient connection, QueryBuilder queryBuilder, bool forwardOnly, IParameterCollection parameters)
    {
      int fetchSize = (int)parameters[LimitParameter].Value;
      while (true)
      {
        // The text is rebuilt on each pass so that a halved limit takes effect in the next
        // request.
        string queryText = (string)queryBuilder.GetQueryText(parameters);
        try
        {
          QueryResult queryResult = null;
          if (forwardOnly)
            queryResult = connection.QueryMore(queryText);
          else
            queryResult = connection.QueryAll(queryText);

          return queryResult;
        }
        catch (SalesforceException ex)
        {
          // For example, 100000 halves to 50000, 25000, 12500 and then 6250, and at 6250 half is
          // 3125, which is not above 5000, so the exception is rethrown.
          if (ex.InnerException is SalesforceException2 && fetchSize / 2 > MinBatchSize)
          {
            fetchSize /= 2;
            // The smaller limit is written back to the shared parameters, so later requeries and
            // the limit check in FetchNextResult use it too.
            parameters[LimitParameter].Value = fetchSize;
            continue;
          }
          else
            throw;
        }
      }
    }
    #endregion ReQueryMode
  }
}
