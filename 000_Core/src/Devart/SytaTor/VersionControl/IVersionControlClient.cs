using System;
using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// A connection to one repository: browse it, read history and file text, get the latest
  /// files, and commit or revert the working folder's changes.
  /// </summary>
  public interface IVersionControlClient : IDisposable
  {
    IRepositoryInfo RepositoryInfo { get; }

    ClientState State { get; }

    void Cancel();

    void Connect();

    void Disconnect();

    void InitializeLocalRepository();

    string[] GetSubfolders(string path);

    string[] GetFileNames(string path = null, string revisionId = null);

    void CreateFolder(string path, string name, string comment = "");

    IRevision[] GetHistory(string fileName = null);

    void DescribeChangeset(IRevision revision);

    string[] CheckOut(string fileName = null, IRevision revision = null);

    void CheckIn(IList<IRevisionItem> changeset, string comment);

    void Revert(IEnumerable<string> filesToRevert = null);

    string GetFileText(string path, string revisionId = null);

    void DownloadFiles(string destinationPath, string revisionId = null, IEnumerable<string> fileNames = null);

    void TestConnection();
  }
}
