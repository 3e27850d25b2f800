namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The QUERY_STORE options of a database.</summary>
  public class QueryStoreOptions
  {
    public bool Enabled { get; set; }

    public QueryStoreOperationMode Operation { get; set; }

    public int StaleQueryThreshold { get; set; }

    public int DataFlushInterval { get; set; }

    public int MaxStorageSize { get; set; }

    public int IntervalLength { get; set; }

    public QueryStoreSizeBasedCleanupMode SizeBasedCleanupMode { get; set; }

    public QueryStoreCaptureMode QueryCapture { get; set; }

    public int MaxPlans { get; set; }
  }
}
