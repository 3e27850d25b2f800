namespace Devart.Common
{
  /// <summary>What part of a provider a traced event comes from.</summary>
  internal enum TraceCategory
  {
    Connection,
    Command,
    DataReader
  }
}
