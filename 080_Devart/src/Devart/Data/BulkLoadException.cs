/*
 * Defines the exception raised when a bulk load fails. It carries the index of the failing batch
 * and the ParameterValue results supplied by whoever throws it, and its message always comes from
 * a fixed resource string.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using Devart.Common;
using ResourceMessages = Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages;

namespace Devart.Data
{
  [Serializable]
  internal sealed class BulkLoadException : DbException
  {
    private int fBatchIndex;
    private ParameterValue[] fResults;

    #region Construction

    /// <summary>
    /// Passes error code -1 to DbException, and keeps the results array reference exactly as it was
    /// given.
    /// </summary>
    internal BulkLoadException(int batchIndex, ParameterValue[] results)
      : base(ResourceMessages.GetString("SqlShimLoader_BulkLoadFailed"), -1) {
      BatchIndex = batchIndex;
      Results = results;
    }
    #endregion

    #region Properties

    public int BatchIndex
    {
      get { return fBatchIndex; }
      private set { fBatchIndex = value; }
    }

    public ParameterValue[] Results
    {
      get { return fResults; }
      private set { fResults = value; }
    }
    #endregion
  }
}
