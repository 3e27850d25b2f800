namespace Devart.SytaTor.Integration.Interfaces
{
  /// <summary>
  /// The host's handler that lets explorer nodes be dragged into the add-ins' windows; resolving it turns it on.
  /// </summary>
  public interface IObjectExplorerDragDropHandler
  {
  }
}
