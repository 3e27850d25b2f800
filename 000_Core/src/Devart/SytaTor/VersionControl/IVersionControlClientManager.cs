namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Hands out connected clients for repositories and takes them back for reuse.
  /// </summary>
  public interface IVersionControlClientManager
  {
    bool IsMultipleConnectionsAllowed(IRepositoryInfo repositoryInfo);

    IVersionControlClient GetClient(IRepositoryInfo info);

    void ReleaseClient(IVersionControlClient client);
  }
}
