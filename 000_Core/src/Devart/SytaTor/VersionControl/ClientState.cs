namespace Devart.SytaTor.VersionControl
{
  public enum ClientState
  {
    Disconnected,
    Busy,
    Connected,
    Normal = Connected,
    Unknown
  }
}
