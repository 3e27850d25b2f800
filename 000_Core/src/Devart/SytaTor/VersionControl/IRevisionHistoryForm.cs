namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Contract of the dialog that lists a repository item's revisions (053's RevisionHistoryForm); registered in the container, nothing calls members through it.
  /// </summary>
  public interface IRevisionHistoryForm
  {
  }
}
