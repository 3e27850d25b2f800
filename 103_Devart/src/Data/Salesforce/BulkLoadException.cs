/*
 * Thrown when a bulk load finishes with failed records, keeping how many records succeeded and how
 * many failed alongside the inherited error collection.
 */
using Devart.Data.Salesforce;
using System;
namespace Devart.Data.Salesforce
{
  [Serializable]
  internal sealed class BulkLoadException : SalesforceException
  {
    private int successCount;
    private int failureCount;

    /// <summary>
    /// The message comes from the loader resources and the error code passed to the base is always
    /// -1.
    /// </summary>
    internal BulkLoadException(int successCount, int failureCount, ErrorCollection errors)
      : base(SalesforceLoaderMessages.GetMessage("SalesforceLoader_BulkLoadFailed"), -1, errors)
    {
      this.SuccessCount = successCount;
      this.FailureCount = failureCount;
    }

    public int SuccessCount
    {
      get
      {
        return this.successCount;
      }
      private set
      {
        this.successCount = value;
      }
    }

    public int FailureCount
    {
      get
      {
        return this.failureCount;
      }
      private set
      {
        this.failureCount = value;
      }
    }
  }
}
