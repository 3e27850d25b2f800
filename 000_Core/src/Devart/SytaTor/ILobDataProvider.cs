namespace Devart.SytaTor
{
  /// <summary>
  /// A data control whose focused cell's large-object value (text, binary) the shell's data
  /// viewer window shows; the data view service holds the active one.
  /// </summary>
  public interface ILobDataProvider
  {
  }
}
