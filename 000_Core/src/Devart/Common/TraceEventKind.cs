namespace Devart.Common
{
  /// <summary>What kind of event a connection's monitor traces.</summary>
  internal enum TraceEventKind
  {
    Information,
    Error
  }
}
