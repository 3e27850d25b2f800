namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Contract of the drop-down of stored repositories (053's VersionControlSelector); registered in the container, nothing calls members through it.
  /// </summary>
  public interface IVersionControlSelector
  {
  }
}
