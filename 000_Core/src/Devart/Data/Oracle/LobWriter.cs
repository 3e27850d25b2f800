namespace Devart.Data.Oracle
{
  /// <summary>
  /// What a large object's content is saved to (ConvertedValue.SaveTo, OracleBuffer.Bind), which no
  /// file held. The only SaveTo written (OracleLobLocator's) refuses with NotSupportedException,
  /// OracleBuffer has no kind, and nothing calls either, so no member of it is used.
  /// </summary>
  internal abstract class LobWriter
  {
  }
}
