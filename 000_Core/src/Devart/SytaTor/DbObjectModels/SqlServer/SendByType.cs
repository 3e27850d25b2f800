namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>Who may send a message type of a contract.</summary>
  public enum SendByType
  {
    Initiator,
    Target,
    Any
  }
}
