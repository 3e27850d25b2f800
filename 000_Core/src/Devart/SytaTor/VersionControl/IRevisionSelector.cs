namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Contract of the drop-down that picks a revision of a repository item (052/053's RevisionSelector); registered in the container, nothing calls members through it.
  /// </summary>
  public interface IRevisionSelector
  {
  }
}
