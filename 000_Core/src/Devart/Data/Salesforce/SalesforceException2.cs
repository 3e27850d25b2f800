// The service's QUERY_TIMEOUT fault, raised apart so that a paged query can retry with a smaller page (written from SalesforceConnection's query calls and PagedQueryReader.QueryWithRetry).
namespace Devart.Data.Salesforce
{
  using System;

  internal sealed class SalesforceException2 : Exception
  {
    public SalesforceException2(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
