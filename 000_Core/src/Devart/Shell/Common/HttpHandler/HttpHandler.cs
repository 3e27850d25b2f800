using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace Devart.Shell.Common.HttpHandler
{
  /// <summary>
  /// Stand-in for the client of the vendor's update server (latest version check and installer
  /// download). That server cannot be reached from here and its protocol is in no file of the
  /// project, so every request fails the way a request to an unreachable server fails: the task
  /// faults with a WebException of status ConnectFailure, and the callers (UpdateHelper,
  /// UpdateForm) take their no-connection path. No answer and no file is ever made up.
  /// </summary>
  public class HttpHandler
  {
    private readonly object syncRoot = new object();
    private int pending;

    /// <summary>Raised as a download makes progress; a request that cannot connect makes none.</summary>
    public event EventHandler<DownloadProgressEventArgs> DownloadProgress;

    /// <summary>True while a request of this handler is running.</summary>
    public bool IsBusy
    {
      get
      {
        lock (syncRoot)
          return pending > 0;
      }
    }

    /// <summary>
    /// Asks the update server for the latest versions of the product; the answer would be the
    /// server's "code;version;beta version" line.
    /// </summary>
    public Task<string> GetLatestVersionAsync(object userState, string productSiteCode, BuildType buildType, string edition,
      string providerSiteCode, CultureInfo locale, string version, string productId)
    {
      return Fail<string>(userState);
    }

    /// <summary>Downloads the installer of <paramref name="url"/> into <paramref name="stream"/>.</summary>
    public Task DownloadFileAsync(object userState, string url, BuildType buildType, string shellVersion, string subscriptionNumber,
      CultureInfo locale, Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");
      return Fail<object>(userState);
    }

    /// <summary>Stops the running request of <paramref name="userState"/>; nothing is running once it has failed.</summary>
    public void CancelAsync(object userState)
    {
    }

    private Task<T> Fail<T>(object userState)
    {
      lock (syncRoot)
        pending++;
      TaskCompletionSource<T> completion = new TaskCompletionSource<T>(userState);
      try
      {
        completion.SetException(new WebException("Unable to connect to the update server.", WebExceptionStatus.ConnectFailure));
      }
      finally
      {
        lock (syncRoot)
          pending--;
      }
      return completion.Task;
    }
  }
}
