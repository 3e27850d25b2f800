namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Contract of the picker of a file in a repository (052's VersionControlFileSelector); registered in the container, nothing calls members through it.
  /// </summary>
  public interface IVersionControlFileSelector
  {
  }
}
