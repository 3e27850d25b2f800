namespace Devart.SytaTor.SourceControl
{
  /// <summary>
  /// The source control service (020 SourceControlService), resolved from the container once the connection list is
  /// created so that it follows the connections' renames and removals.
  /// </summary>
  public interface ISourceControlService
  {
  }
}
