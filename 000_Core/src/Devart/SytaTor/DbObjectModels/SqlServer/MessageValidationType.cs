namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>How a Service Broker message type validates its messages.</summary>
  public enum MessageValidationType
  {
    None,
    Empty,
    WellFormedXml,
    ValidXml
  }
}
