/*
 * Holds one set of query settings, all fixed at construction: row limit, cache flag, timeout,
 * batch size, retry count, and trace and verbose flags. It also holds an active flag that
 * SetActive can change later. Each setting is read back through a method of its own, and Equals
 * compares instances value by value.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows.Forms;
namespace Devart.Common.Devart.Data.SqlShim1535678
{
internal sealed class QueryOptions2
{
  private readonly int maxRows;
  private readonly bool useCache;
  private readonly TimeSpan timeout;
  private readonly int batchSize;
  private readonly int retryCount;
  private readonly bool trace;
  private readonly bool verbose;
  private readonly bool hasTimeout;
  private bool isActive;
  public QueryOptions2(bool trace, int retryCount, int batchSize, int maxRows, int timeoutSeconds, bool useCache, bool verbose)
  {
    this.trace = trace;
    this.retryCount = retryCount;
    this.batchSize = batchSize;
    this.maxRows = maxRows;
    // Zero seconds means no timeout: timeout stays TimeSpan.Zero and hasTimeout stays false. Any
    // other value, negative included, sets both, so 30 gives a 30-second span.
    if (timeoutSeconds != 0)
    {
      this.timeout = new TimeSpan(0, 0, timeoutSeconds);
      this.hasTimeout = true;
    }
    this.useCache = useCache;
    this.verbose = verbose;
  }

  public override bool Equals(object obj)
  {
    QueryOptions2 other = obj as QueryOptions2;
    if (other == null)
      return false;
    // Every field takes part, including the mutable isActive, so two otherwise identical options
    // stop being equal once only one of them is set active.
    if (this.maxRows == other.maxRows && this.useCache == other.useCache && (this.timeout == other.timeout && this.batchSize == other.batchSize) && (this.retryCount == other.retryCount && this.trace == other.trace && (this.verbose == other.verbose && this.hasTimeout == other.hasTimeout)))
      return this.isActive == other.isActive;
    return false;
  }

  public override int GetHashCode()
  {
    return base.GetHashCode();
  }

  public int MaxRows()
  {
    return this.maxRows;
  }

  public bool UseCache()
  {
    return this.useCache;
  }

  public TimeSpan Timeout()
  {
    return this.timeout;
  }

  public int BatchSize()
  {
    return this.batchSize;
  }

  public int RetryCount()
  {
    return this.retryCount;
  }

  public bool Trace()
  {
    return this.trace;
  }

  public bool Verbose()
  {
    return this.verbose;
  }

  public bool HasTimeout()
  {
    return this.hasTimeout;
  }

  public bool IsActive()
  {
    return this.isActive;
  }

  public void SetActive(bool value)
  {
    this.isActive = value;
  }
}
}
