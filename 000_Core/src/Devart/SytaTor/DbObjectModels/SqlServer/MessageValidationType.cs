namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>How a Service Broker message type validates its messages.</summary>
  public enum MessageValidationType
  {
    None,
    Empty,
    WellFormedXml,
    ValidXml,

    // The names 027's message type describer reads.
    NONE = None,
    EMPTY = Empty,
    WELL_FORMED = WellFormedXml,
    XML = ValidXml
  }
}
