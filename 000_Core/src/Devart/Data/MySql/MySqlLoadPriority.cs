namespace Devart.Data.MySql
{
  /// <summary>
  /// Priority of the loader's LOAD DATA statement (LOW_PRIORITY, CONCURRENT or none).
  /// </summary>
  internal enum MySqlLoadPriority
  {
    Default,
    LowPriority,
    Concurrent
  }
}
