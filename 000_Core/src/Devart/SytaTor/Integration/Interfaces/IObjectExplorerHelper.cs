namespace Devart.SytaTor.Integration.Interfaces
{
  /// <summary>
  /// The host's explorer service as the add-ins read its selection.
  /// </summary>
  public interface IObjectExplorerHelper
  {
    IDbExplorerNode GetSelectedNode();
  }
}
