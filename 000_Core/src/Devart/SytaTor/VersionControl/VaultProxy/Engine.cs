using System;
using System.Collections.Generic;
using System.Reflection;

namespace Devart.SytaTor.VersionControl.VaultProxy
{
  /// <summary>
  /// Plain stand-in for the engine that drives the Vault client libraries in their own application
  /// domain. Neither those libraries nor a Vault server can be had here: no version is known to it,
  /// and connecting fails, so the other calls are never reached.
  /// </summary>
  public class Engine : MarshalByRefObject
  {
    public const string DirectorySepatator = "/";

    public static readonly Dictionary<int, BindingInfo> supportedVersions = new Dictionary<int, BindingInfo>();

    public string LocalFolder { get; set; }

    public string DatabaseFolder { get; set; }

    public static Assembly DomainAssemblyResolve(object sender, ResolveEventArgs args)
    {
      return null;
    }

    public void ConnectSafe(string serverUri, string user, string password, string repository, int version)
    {
      throw new VersionControlException("The Vault client libraries are not installed; cannot connect to " + serverUri + ".");
    }

    public void Disconnect()
    {
    }

    public string[] ListRepositoryNames() { throw NotConnected(); }

    public string[] GetSubfolders(string path) { throw NotConnected(); }

    public void CreateFolder(string path, string comment) { throw NotConnected(); }

    public IRevision[] GetHistory(string path) { throw NotConnected(); }

    public string[] CheckOut(string fileName, IRevision revision) { throw NotConnected(); }

    public void Revert(IEnumerable<string> filesToRevert) { throw NotConnected(); }

    public void CheckIn(IList<IRevisionItem> changeset, string comment) { throw NotConnected(); }

    public string GetFileTextInternal(string path, string revisionId) { throw NotConnected(); }

    public void DownloadFilesInternal(string destinationPath, string revisionId) { throw NotConnected(); }

    private static Exception NotConnected()
    {
      return new InvalidOperationException("The Vault engine is not connected.");
    }
  }
}
