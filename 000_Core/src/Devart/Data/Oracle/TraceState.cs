using System;

namespace Devart.Data.Oracle
{
  /// <summary>097's OracleTrace's state: tracing runs when both are set.</summary>
  [Flags]
  internal enum TraceState
  {
    EnabledRun = 1, EnabledQueryTiming = 2
  }
}
