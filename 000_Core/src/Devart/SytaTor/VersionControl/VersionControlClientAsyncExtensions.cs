using System.Threading;
using System.Threading.Tasks;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The client's folder and file listings run off the calling thread.
  /// </summary>
  public static class VersionControlClientAsyncExtensions
  {
    public static Task<string[]> GetFileNamesAsync(this IVersionControlClient client, string path = null, string revision = null)
    {
      return Task.Run(() => client.GetFileNames(path, revision));
    }

    public static Task<string[]> GetSubfoldersAsync(this IVersionControlClient client, CancellationToken cancellationToken, string path)
    {
      return Task.Run(() => client.GetSubfolders(path), cancellationToken);
    }
  }
}
