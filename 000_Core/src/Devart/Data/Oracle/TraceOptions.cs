using System;

namespace Devart.Data.Oracle
{
  /// <summary>What 097's OracleTrace asks the server to trace (tested as flags).</summary>
  [Flags]
  public enum TraceOptions
  {
    None = 0, Binds = 1, Waits = 2, Statistics = 4
  }
}
