/*
 * Holds a query's execution options as a value used for key matching. The constructor captures
 * fetch size, paging, timeout and locking options into readonly fields, and Equals and GetHashCode
 * compare them field by field. The IsRefreshed flag is the only state that can change after
 * construction. A zero timeout means no timeout: it is kept as TimeSpan.Zero with HasTimeout
 * false.
 */
using System;
using System.Threading;

namespace Devart.Common.Devart.Data.SqlShim1285591
{
  internal sealed class QueryCacheKey
  {
    public QueryCacheKey(bool isForwardOnly, int rowLimit, int startRow, int fetchSize, int timeout, bool isCached, bool isExclusive)
    {
      this.isForwardOnly = isForwardOnly;
      this.rowLimit = rowLimit;
      this.startRow = startRow;
      this.fetchSize = fetchSize;

      // A non-zero timeout is read as whole seconds, so 30 becomes 00:00:30 and sets HasTimeout. A
      // negative value such as -5 becomes minus five seconds and still sets HasTimeout. Zero
      // leaves timeout at TimeSpan.Zero and HasTimeout false.
      if (timeout != 0)
      {
        this.timeout = new TimeSpan(0, 0, timeout);
        hasTimeout = true;
      }
          
      this.isCached = isCached;
      this.isExclusive = isExclusive;
    }

    /// <summary>
    /// Returns false for null or for any other type. IsRefreshed counts in equality but not in the
    /// hash. Two keys with the same options but different refresh state therefore share a hash code
    /// and still never match. Flipping IsRefreshed on a stored key also stops it matching probes
    /// built with the old value.
    /// </summary>
    public override bool Equals(object obj)
    {
      QueryCacheKey o = obj as QueryCacheKey;
      
      if (o == null)
        return false;
      
      return fetchSize == o.fetchSize &&
        isCached == o.isCached &&
        timeout == o.timeout &&
        startRow == o.startRow &&
        rowLimit == o.rowLimit &&
        isForwardOnly == o.isForwardOnly &&
        isExclusive == o.isExclusive &&
        hasTimeout == o.hasTimeout &&
        isRefreshed == o.isRefreshed;
    }

    /// <summary>
    /// Hashing uses the readonly options only, so equal keys share a hash code and match in a
    /// dictionary.
    /// </summary>
    public override int GetHashCode()
    {
      // unchecked lets the multiply-by-31 accumulation wrap on overflow instead of throwing when
      // the build checks arithmetic.
      unchecked
      {
        int hash = fetchSize;
        hash = hash * 31 + isCached.GetHashCode();
        hash = hash * 31 + timeout.GetHashCode();
        hash = hash * 31 + startRow;
        hash = hash * 31 + rowLimit;
        hash = hash * 31 + isForwardOnly.GetHashCode();
        hash = hash * 31 + isExclusive.GetHashCode();
        hash = hash * 31 + hasTimeout.GetHashCode();
        return hash;
      }
    }

    public int FetchSize
    {
      get { return fetchSize; }
    }

    public bool IsCached
    {
      get { return isCached; }
    }

    public TimeSpan Timeout
    {
      get { return timeout; }
    }

    public int StartRow
    {
      get { return startRow; }
    }

    public int RowLimit
    {
      get { return rowLimit; }
    }

    public bool IsForwardOnly
    {
      get { return isForwardOnly; }
    }

    public bool IsExclusive
    {
      get { return isExclusive; }
    }

    public bool HasTimeout
    {
      get { return hasTimeout; }
    }

    public bool IsRefreshed
    {
      get { return isRefreshed; }
      set { isRefreshed = value; }
    }

    private readonly int fetchSize;
    private readonly bool isCached;
    private readonly TimeSpan timeout;
    private readonly int startRow;
    private readonly int rowLimit;
    private readonly bool isForwardOnly;
    private readonly bool isExclusive;
    private readonly bool hasTimeout;
    private bool isRefreshed;
  }
}
