// The service's INVALID_QUERY_LOCATOR fault, raised apart so that a paged reader can requery from the last Id it read (written from SalesforceConnection.QueryNext and PagedQueryReader).
namespace Devart.Data.Salesforce
{
  using System;

  internal sealed class SalesforceErrorException : Exception
  {
    public SalesforceErrorException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
