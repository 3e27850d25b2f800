/*
 * Connects to a Perforce server through the P4 API and carries out the base client's
 * version-control operations: connecting, syncing, reverting, submitting, reading history and file
 * contents, and listing folders. Most operations run their work inside Task.Run. Connection state
 * lives in the server repository field, and assigning it through the property also resets the
 * lazily built workspace helper, so ConnectVCS must run before any operation that touches the
 * repository. Login tickets are counted in a static dictionary shared by every instance, and
 * DisconnectInternal logs out only when the last holder of a ticket leaves. P4 exceptions in the
 * operations are passed to ProcessApiException, which drops the connection on fatal or
 * login-related errors and always rethrows them wrapped in VersionControlException.
 */
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Perforce.P4;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using File = Perforce.P4.File;
using Options = Perforce.P4.Options;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Keeps one server repository per instance. Depot paths are built by combining the workspace's
  /// depot and remote folder with a PathMapsTranslator, and local paths are built with the
  /// translator rooted at the base class's LocalFolder.
  /// </summary>
  public class PerforceClient : VersionControlClientBase
  {
    /// <summary>
    /// Null means not connected. Connect returns early when this is set, and the operations
    /// dereference it without a null check.
    /// </summary>
    private Repository _serverRepository;
    /// <summary>
    /// Ticket returned by this instance's last login; it is the key of this instance's entry in the
    /// shared ticket counts.
    /// </summary>
    private string _ticket;

    /// <summary>
    /// Maps each ticket to the number of instances logged in with it, with keys compared
    /// case-insensitively under the current culture. The same object is also the lock that
    /// serializes connecting, disconnecting and the first build of the logout error codes.
    /// </summary>
    private static Dictionary<string, int> _tickets = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);

    private static int[] _logoutExceptions;

    /// <summary>
    /// Error codes that ProcessApiException treats as a lost login when they arrive at the E_FAILED
    /// level. The array is built on the first read, under the ticket lock, so concurrent first
    /// reads build it only once.
    /// </summary>
    private static int[] LogoutExceptions
    {
      get
      {
        lock (_tickets)
        {
          if (_logoutExceptions == null)
          {
            _logoutExceptions = new int[]
            {
              P4ClientError.MsgServer_Login032,
              P4ClientError.MsgServer_Login042,
              P4ClientError.MsgServer_Login072,
              P4ClientError.MsgServer_LoginExpired,
              P4ClientError.MsgServer_LoginNoTicket
            };
          }
        }
        return _logoutExceptions;
      }
    }

    private PathMapsTranslator _translator;

    private Repository ServerRepository
    {
      get
      {
        return _serverRepository;
      }
      // Clearing the helper here makes the next WorkspaceHelper read build a new one over the new
      // repository, so a helper never outlives its repository.
      set
      {
        _serverRepository = value;
        _workspaceHelper = null;
      }
    }

    private PerforceWorkspaceHelper _workspaceHelper;
    /// <summary>
    /// Built on first use. It throws InvalidOperationException when there is no repository, which
    /// happens before connecting or after disconnecting.
    /// </summary>
    public PerforceWorkspaceHelper WorkspaceHelper
    {
      get
      {
        if (_workspaceHelper == null)
        {
          if (ServerRepository == null)
          {
            throw new InvalidOperationException();
          }
          _workspaceHelper = new PerforceWorkspaceHelper(_serverRepository);
        }

        return _workspaceHelper;
      }
    }

    /// <summary>
    /// The translator is created before the cast. A repositoryInfo that is not a
    /// PerforceRepositoryInfo makes the cast throw InvalidCastException.
    /// </summary>
    public PerforceClient(IRepositoryInfo repositoryInfo)
      : base(repositoryInfo)
    {
      _translator = new PathMapsTranslator(repositoryInfo, LocalFolder);

      RepositoryInfo = (PerforceRepositoryInfo)repositoryInfo;
    }
    /// <summary>
    /// Does nothing if a repository already exists. A failure goes to ProcessApiException, which
    /// always throws, so a raw P4Exception never leaves this method.
    /// </summary>
    public void Connect()
    {
      if (_serverRepository != null)
        return;
      try
      {
        ConnectVCS();
      }
      catch (P4Exception ex)
      {
        ProcessApiException(ex);
      }
    }

    /// <summary>
    /// Only sets the configured workspace through the helper. This needs a connected repository, or
    /// WorkspaceHelper throws InvalidOperationException.
    /// </summary>
    protected override Task TestConnectionInternal(CancellationToken token)
    {
      return Task.Run(() => TestConnectionInternalAction());
    }

    protected override Task ConnectInternal(CancellationToken cancellation)
    {
      return Task.Run(() => Connect());
    }

    /// <summary>
    /// With a file name, downloads that one file at the head revision or at the given changelist
    /// and returns its local path. Without a file name, it downloads every file through
    /// DownloadFilesInternal and returns null.
    /// </summary>
    protected override Task<string> DownloadFileInternal(CancellationToken cancellation, string destinationPath, string revisionId, string fileName)
    {
      return Task.Run(async () =>
      {
        try
        {
          PerforceWorkspace info = GetWorkspaceInfo();
          if (!String.IsNullOrEmpty(fileName))
          {
            PathMapsTranslator translator = new PathMapsTranslator(RepositoryInfo, destinationPath);
            VersionSpec version = null;
            if (String.IsNullOrEmpty(revisionId))
            {
              version = new HeadRevision();
            }
            else
            {
              // NumberStyles.None accepts plain digits only, so "123" parses but " 12" or "-1"
              // throws FormatException. That exception is not a P4Exception, so it is not wrapped.
              version = new ChangelistIdVersion(Int32.Parse(revisionId, NumberStyles.None));
            }
            // Maps the depot file name to a file path under destinationPath, using the workspace's
            // depot and remote folder.
            string downloadedPath = translator.ApplyRepositoryMap(fileName, info.Depot, info.RemoteFolder, RepositoryPathType.File);
            GetFileContentsCmdOptions opt = new GetFileContentsCmdOptions(GetFileContentsCmdFlags.Suppress, downloadedPath);
            FileSpec fileSpec = new FileSpec(new DepotPath(fileName), version);
            this._serverRepository.GetFileContentsEx(opt, fileSpec);
            // The written file is the only success check here. If GetFileContentsEx returns
            // without creating it, the call ends with a VersionControlException that names the
            // depot file.
            if (!System.IO.File.Exists(downloadedPath))
            {
              throw new VersionControlException(string.Format(CultureInfo.CurrentCulture, "Cannot get contents of file: '{0}'", fileName));
            }
            return downloadedPath;
          }
          else
          {
            await DownloadFilesInternal(cancellation, destinationPath, revisionId);
          }
          return null;
        }
        catch (P4Exception ex)
        {
          ProcessApiException(ex);
          return null;
        }
      });
    }

    protected override Task<string[]> GetFileNamesInternal(CancellationToken cancellation, string path, string revisionId)
    {
      return Task.Run(() =>
      {
        try
        {
          // Lists depot paths of the non-deleted files at the revision. The path argument is not
          // used, and a null result from GetItems becomes an empty array.
          return GetItems(revisionId)?.Select(x => x.DepotPath.Path).ToArray() ?? Array.Empty<string>();
        }
        catch (P4Exception ex)
        {
          ProcessApiException(ex);
          throw;
        }
      });
    }

    /// <summary>
    /// Under the ticket lock, this logs out only when the instance has no ticket or is the last
    /// holder of it, then lowers or removes the count and disconnects. A logout failure is only
    /// traced, so the disconnect still happens. Example: two clients share ticket T with count 2.
    /// The first disconnect skips logout and leaves count 1; the second logs out and removes T.
    /// </summary>
    protected override Task DisconnectInternal(CancellationToken cancellationToken)
    {
      if (_serverRepository != null)
      {
        Connection connection = _serverRepository.Connection;
        if (connection != null)
        {
          lock (_tickets)
          {
            try
            {
              // The server session is ended only by the last holder of the ticket.
              if (String.IsNullOrEmpty(_ticket) || _tickets[_ticket] == 1)
              {
                connection.Logout(null);
              }
            }
            catch (P4Exception ex)
            {
              Tracer.WriteException(ex);
            }
            if (!String.IsNullOrEmpty(_ticket))
            {
              if (_tickets[_ticket] == 1)
              {
                _tickets.Remove(_ticket);
              }
              else
              {
                _tickets[_ticket] -= 1;
              }
            }
            connection.Disconnect();
          }
        }
        _serverRepository.Dispose();
        // Clearing through the property also drops the workspace helper. A later WorkspaceHelper
        // read then throws until the client connects again.
        ServerRepository = null;
      }
      return base.DisconnectInternal(cancellationToken);
    }

    /// <summary>
    /// Returns false when there is no repository, the connection reports Disconnected, or updating
    /// the current client fails. An exception from GetServerMetaData is not caught and reaches the
    /// caller.
    /// </summary>
    protected override Task<bool> PingInternal(CancellationToken cancellation)
    {
      return Task.Run(() =>
      {
        if (_serverRepository == null || (_serverRepository.Connection.Status == ConnectionStatus.Disconnected))
        {
          return false;
        }

        try
        {
          _serverRepository.UpdateClient(_serverRepository.Connection.Client);
        }
        catch (P4Exception)
        {
          return false;
        }
        _serverRepository.GetServerMetaData(null);
        return true;
      });
    }

    protected override Task<string[]> GetSubfoldersInternal(CancellationToken token, string path)
    {
      return Task.Run(() =>
      {
        try
        {
          PerforceWorkspace info = GetWorkspaceInfo();
          // Appending "*" to the path components asks GetDepotDirs for the folders exactly one
          // level below the requested path.
          IList<string> components = _translator.SplitPath(path);
          components.Add("*");
          path = _translator.ApplyRepositoryMap(components, info.Depot, info.RemoteFolder, RepositoryPathType.Folder);

          GetDepotDirsCmdOptions opts = new GetDepotDirsCmdOptions(GetDepotDirsCmdFlags.None, null);
          IList<string> fileSpecList = new List<string>();
          fileSpecList.Add(path);
          IList<string> dirs = _serverRepository.GetDepotDirs(fileSpecList, opts);
          // The same list is then reused to collect the results.
          fileSpecList.Clear();

          // Each returned directory is cut to its last segment, so "//depot/main/src" yields
          // "src". A directory ending in "/" stops the listing with NotImplementedException.
          foreach (var dir in dirs)
          {
            if (dir.EndsWith("/", StringComparison.Ordinal))
            {
              throw new NotImplementedException("Last slash in path.");
            }

            int lastSlash = dir.LastIndexOf('/');
            if (lastSlash == -1)
            {
              fileSpecList.Add(dir);
            }
            else
            {
              fileSpecList.Add(dir.Substring(lastSlash + 1));
            }
          }

          return fileSpecList.ToArray();
        }
        catch (P4Exception ex)
        {
          ProcessApiException(ex);
          throw;
        }
      });
    }

    /// <summary>
    /// A file name selects that file's revision history; no file name selects the changelists of
    /// the whole remote folder.
    /// </summary>
    protected override Task<IRevision[]> GetHistoryInternal(CancellationToken token, string fileName = null)
    {
      return Task.Run(() =>
      {
        try
        {
          if (!String.IsNullOrEmpty(fileName))
          {
            return GetFileHistory(fileName);
          }
          else
          {
            return GetRepositoryHistory();
          }
        }
        catch (P4Exception ex)
        {
          ProcessApiException(ex);
          throw;
        }
      });
    }

    /// <summary>
    /// Initialization is a forced sync of the head revision. A P4Exception from it reaches
    /// ProcessApiException, which rethrows it wrapped.
    /// </summary>
    protected override async Task InitializeInternal(CancellationToken token)
    {
      try
      {
        await CheckOutInternal(token);
      }
      catch (P4Exception ex)
      {
        ProcessApiException(ex);
      }
    }

    /// <summary>
    /// Force-syncs the named client file, or an empty client path when no name is given. It syncs
    /// at the head revision or at the revision's changelist and returns the client paths of the
    /// synced files, or an empty array.
    /// </summary>
    protected override Task<string[]> CheckOutInternal(CancellationToken token, string fileName = null, IRevision revision = null)
    {
      return Task.Run(() =>
      {
        try
        {
          VersionSpec version = null;
          if (revision == null)
          {
            version = new HeadRevision();
          }
          else
          {
            // RevisionId must be plain digits because of NumberStyles.None.
            version = new ChangelistIdVersion(Int32.Parse(revision.RevisionId, NumberStyles.None));
          }

          FileSpec fileSpec = null;
          if (!String.IsNullOrEmpty(fileName))
          {
            fileSpec = new FileSpec(new ClientPath(fileName), version);
          }
          else
          {
            fileSpec = new FileSpec(new ClientPath(""), version);
          }

          Client client = _serverRepository.Connection.Client;
          SyncFilesCmdOptions opt = new SyncFilesCmdOptions(SyncFilesCmdFlags.Force, 0);
          var syncedFiles = client.SyncFiles(opt, fileSpec);

          // A null result is handled by reverting every opened file and trying the sync once more.
          // The revert completes before the retry.
          if (syncedFiles == null)
          {
            // The revert is awaited synchronously here, because this code already runs inside
            // Task.Run and the retry must wait for it.
            RevertInternal(token).GetAwaiter().GetResult();
            syncedFiles = client.SyncFiles(opt, fileSpec);
          }

          if (syncedFiles != null)
          {
            return syncedFiles
              .Select(syncedFile => syncedFile.ClientPath.Path)
              .ToArray();
          }
          else
          {
            return new string[0];
          }
        }
        catch (P4Exception ex)
        {
          ProcessApiException(ex);
          throw;
        }
      });
    }

    /// <summary>
    /// With no list, this reverts the "..." path combined by the translator. Otherwise each name is
    /// translated to a local path and all of them are reverted in one call. Errors are wrapped by
    /// ProcessApiException.
    /// </summary>
    protected override Task RevertInternal(CancellationToken token, IEnumerable<string> filesToRevert = null)
    {
      return Task.Run(() =>
      {
        try
        {
          Client client = _serverRepository.Connection.Client;
          Options opts = new Options();
          if (filesToRevert is null)
          {
            FileSpec file = new File();
            file.LocalPath = new LocalPath(_translator.CombinePaths(new string[] { "..." }, RepositoryPathType.File));
            client.RevertFiles(opts, file);
          }
          else
            client.RevertFiles(opts, filesToRevert.Select(fName =>
            {
              string localPath = _translator.TranslatePath(fName, RepositoryPathType.File);
              return new File() { LocalPath = new LocalPath(localPath) };
            }).ToArray());
        }
        catch (P4Exception ex)
        {
          ProcessApiException(ex);
        }
      });
    }

    /// <summary>
    /// Sorts the changeset into added, deleted and edited files and rename pairs. It opens the
    /// files in that order, performs the renames, then submits with the comment as the description.
    /// Any item type other than Add, Delete or Rename is opened for edit.
    /// </summary>
    protected override Task CheckInInternal(CancellationToken token, IList<IRevisionItem> changeset, string comment)
    {
      return Task.Run(() =>
      {
        var renameChangeSet = new List<KeyValuePair<FileSpec, FileSpec>>();

        List<FileSpec> modifiedFiles = new List<FileSpec>();
        List<FileSpec> addedFiles = new List<FileSpec>();
        List<FileSpec> deletedFiles = new List<FileSpec>();

        try
        {
          foreach (IRevisionItem item in changeset)
          {
            string localPath = _translator.TranslatePath(item.Path, RepositoryPathType.File);
            FileSpec fileSpec = new File();
            if (item.ChangeType == ChangeType.Rename)
            {
              // For a rename, the key is the old path and the value is the new path, both
              // translated to local paths.
              fileSpec.LocalPath = new LocalPath(_translator.TranslatePath(item.OldPath, RepositoryPathType.File));
              var file2 = new File();
              file2.LocalPath = new LocalPath(localPath);
              renameChangeSet.Add(new KeyValuePair<FileSpec, FileSpec>(fileSpec, file2));
              continue;
            }

            fileSpec.LocalPath = new LocalPath(localPath);

            if (item.ChangeType == ChangeType.Add)
            {
              addedFiles.Add(fileSpec);
            }
            else if (item.ChangeType == ChangeType.Delete)
            {
              deletedFiles.Add(fileSpec);
            }
            else
            {
              modifiedFiles.Add(fileSpec);
            }
          }

          var connection = _serverRepository.Connection.Client;

          Options options = new Options();
          if (addedFiles.Count > 0)
          {
            connection.AddFiles(addedFiles, options);
          }

          if (deletedFiles.Count > 0)
          {
            connection.DeleteFiles(deletedFiles, options);
          }

          if (modifiedFiles.Count > 0)
          {
            connection.EditFiles(modifiedFiles, options);
          }

          foreach (var renamed in renameChangeSet)
          {
            var source = renamed.Key.LocalPath.ToString();
            var target = renamed.Value.LocalPath.ToString();
            // A move needs the source file on disk. If the working copy was already renamed (the
            // target exists and the source does not), the file is moved back for the edit and
            // move. Example: a.txt renamed to b.txt on disk is moved back to a.txt, then edited
            // and moved to b.txt. If a.txt still exists afterwards, the finally block moves it to
            // b.txt again.
            var needToMoveBack = System.IO.File.Exists(target) && !System.IO.File.Exists(source);
            if (needToMoveBack)
            {
              System.IO.File.Move(target, source);
            }

            try
            {
              connection.EditFiles(options, renamed.Key);
              connection.MoveFiles(renamed.Key, renamed.Value, options);
            }
            finally
            {
              if (needToMoveBack && System.IO.File.Exists(source))
              {
                System.IO.File.Move(source, target);
              }
            }
          }

          Options submitOptions = new Options();
          // An empty or null comment becomes "Submit", which is passed as the -d description.
          if (String.IsNullOrEmpty(comment))
          {
            comment = "Submit";
          }
          submitOptions.Add("-d", comment);
          var result = connection.SubmitFiles(submitOptions, null);
        }
        catch (P4Exception ex)
        {
          // The counts of each kind of change are logged before the error is wrapped and rethrown.
          Tracer.WriteInfoLine("Modified: {0}, Added: {1}, Removed: {2}, Renamed: {3}", modifiedFiles.Count, addedFiles.Count, deletedFiles.Count, renameChangeSet.Count);
          ProcessApiException(ex);
        }
      });
    }
    /// <summary>
    /// Reads a depot file's text at the head revision or at a changelist. It writes the contents to
    /// a unique temp file, reads the file, and then deletes it. A missing temp file means the item
    /// was not found.
    /// </summary>
    protected override Task<string> GetFileTextInternal(CancellationToken token, string path, string revisionId = null)
    {
      return Task.Run(() =>
      {
        try
        {
          PerforceWorkspace info = GetWorkspaceInfo();
          // This maps the path with the Folder path type, although the path names a file.
          var depotPath = _translator.ApplyRepositoryMap(path, info.Depot, info.RemoteFolder, RepositoryPathType.Folder);
          FileSpec fileSpec = new File();
          fileSpec.DepotPath = new DepotPath(depotPath);

          var tempFileName = FileUtils.GetUniqueTempFileName();

          GetFileContentsCmdOptions opt = new GetFileContentsCmdOptions(GetFileContentsCmdFlags.Suppress, tempFileName);

          if (String.IsNullOrWhiteSpace(revisionId))
          {
            fileSpec.Version = new HeadRevision();
          }
          else
          {
            fileSpec.Version = new ChangelistIdVersion(Int32.Parse(revisionId, NumberStyles.None));
          }

          _serverRepository.GetFileContentsEx(opt, fileSpec);
          if (!System.IO.File.Exists(tempFileName))
          {
            throw new RevisionItemNotFoundException();
          }

          try
          {
            return System.IO.File.ReadAllText(tempFileName);
          }
          finally
          {
            try
            {
              // File.Delete refuses read-only files, so the attributes are reset to Normal first.
              // A failed cleanup is only traced, so the text already read is still returned.
              System.IO.File.SetAttributes(tempFileName, FileAttributes.Normal);
              System.IO.File.Delete(tempFileName);
            }
            catch (Exception ex)
            {
              Tracer.WriteException(ex);
            }
          }
        }
        catch (P4Exception ex)
        {
          ProcessApiException(ex);
          throw;
        }
      });
    }
    /// <summary>
    /// Writes every non-deleted file at the revision to a path under destinationPath, with one
    /// content request per file. The first file that is not written stops the loop with a
    /// VersionControlException, which is not a P4Exception and so is not wrapped again.
    /// </summary>
    protected override Task DownloadFilesInternal(CancellationToken token, string destinationPath, string revisionId)
    {
      return Task.Run(() =>
      {
        try
        {
          PerforceWorkspace info = GetWorkspaceInfo();
          var downLoadedFiles = GetItems(revisionId);
          if (downLoadedFiles != null)
          {
            PathMapsTranslator translator = new PathMapsTranslator(RepositoryInfo, destinationPath);
            foreach (var item in downLoadedFiles)
            {
              string downloadedPath = translator.ApplyRepositoryMap(item.DepotPath.Path, info.Depot, info.RemoteFolder, RepositoryPathType.File);
              GetFileContentsCmdOptions opt = new GetFileContentsCmdOptions(GetFileContentsCmdFlags.Suppress, downloadedPath);
              _serverRepository.GetFileContentsEx(opt, item);
              if (!System.IO.File.Exists(downloadedPath))
              {
                throw new VersionControlException(string.Format(CultureInfo.CurrentCulture, "Cannot get contents of file: '{0}'", item.DepotPath.Path));
              }
            }
          }
        }
        catch (P4Exception ex)
        {
          ProcessApiException(ex);
        }
      });
    }
    /// <summary>
    /// Fills the revision's Changeset with the files of its changelist.
    /// </summary>
    protected override Task DescribeChangesetInternal(CancellationToken token, IRevision revision)
    {
      return Task.Run(() =>
      {
        try
        {
          GetRemoteChangeset(revision);
        }
        catch (P4Exception ex)
        {
          ProcessApiException(ex);
          throw;
        }
      });
    }
    #region Private members

    private PerforceRepositoryInfo RepositoryInfo { get; set; }

    private void TestConnectionInternalAction()
    {
      WorkspaceHelper.SetWorkspace(RepositoryInfo.Workspace);
    }

    private FileSpec GetClientFileMapping(FileSpec fileSpec)
    {
      // Returns only the first mapping, for the single file spec passed in.
      return _serverRepository.Connection.Client.GetClientFileMappings(new FileSpec[] { fileSpec })[0];
    }

    /// <summary>
    /// Creates a connection and connects under the ticket lock. For "ssl:" addresses that fail with
    /// an unknown or mismatched host key, it takes the fingerprint from the error message and asks
    /// the user to trust it unless autotests are running. It then trusts the fingerprint on a fresh
    /// connection and connects again on another fresh connection. Any connect failure disposes the
    /// connection and rethrows; after that it logs in with the password and counts the ticket.
    /// </summary>
    private void ConnectVCS()
    {
      var connection = InitializeConnection();
      lock (_tickets)
      {
        Options pOptions = new Options();
        Credential credential;
        try
        {
          try
          {
            if (!connection.Connect(pOptions))
            {
              throw new VersionControlException(string.Format(VersionControlSR.CannotConnectTo, VersionControlType.Perforce));
            }
          }
          catch (P4Exception p4ex)
          {
            if (RepositoryInfo.ServerUri.StartsWith("ssl:", StringComparison.InvariantCultureIgnoreCase))
            {
              if (p4ex.ErrorCode == P4ClientError.MsgRpc_HostKeyUnknown || p4ex.ErrorCode == P4ClientError.MsgRpc_HostKeyMismatch)
              {
                Tracer.WriteInfoLine("Seems to be SSL");
                string fingerprint = TryGetFingerprint(p4ex.Message);
                // A message with no fingerprint, or with more than one, cannot be trusted
                // automatically, so the original error is rethrown.
                if (String.IsNullOrEmpty(fingerprint))
                {
                  throw;
                }
                // While the autotest runner is running, the trust prompt is skipped and the
                // fingerprint is accepted.
                bool testMode = ServiceManager.Features.IsAvailable("Autotest") && ServiceManager.Container.Resolve<IRunnable>("AutoTest").IsRunning;
                if (!testMode && !UserInteractionHelper.AskUser<bool>(p4ex.Message, VersionControlSR.TrustFingerprintBtnText, GlossaryRes.CancelButtonText, false, false))
                {
                  // Declining the prompt cancels the connect. The outer handler disposes the
                  // connection before rethrowing.
                  throw new OperationCanceledException();
                }
                DisposeConnection();

                connection = InitializeConnection();

                Tracer.WriteInfoLine("TrustAndConnect");
                connection.TrustAndConnect(pOptions, "-i", fingerprint);

                DisposeConnection();
                connection = InitializeConnection();

                if (!connection.Connect(pOptions))
                {
                  throw new VersionControlException(string.Format(VersionControlSR.CannotConnectTo, VersionControlType.Perforce));
                }
              }
              else
              {
                throw;
              }
            }
            else
            {
              throw;
            }
          }
        }
        catch (Exception)
        {
          DisposeConnection();
          throw;
        }
        credential = null;
        try
        {
          // A login failure disposes the connection, so a later Connect starts over from a new
          // repository.
          credential = connection.Login(RepositoryInfo.AuthenticationInfo.Password, false);
        }
        catch (P4Exception)
        {
          DisposeConnection();
          Tracer.WriteInfoLine("Login failed");
          throw;
        }

        // Example: the first login that returns ticket T stores T with count 1. Another instance
        // receiving the same T raises the count to 2, so neither instance's disconnect logs the
        // other out.
        _ticket = credential.Ticket;
        if (!String.IsNullOrEmpty(_ticket))
        {
          if (!_tickets.ContainsKey(_ticket))
          {
            _tickets.Add(_ticket, 1);
          }
          else
          {
            _tickets[_ticket] += 1;
          }
        }
      }
    }

    /// <summary>
    /// Disconnects and disposes the repository and clears it through the property, which also drops
    /// the helper. Any exception is only traced, so callers can use this inside their own error
    /// handling.
    /// </summary>
    private void DisposeConnection()
    {
      try
      {
        if (_serverRepository != null)
        {
          if (_serverRepository.Connection != null)
          {
            _serverRepository.Connection.Disconnect();
          }
          _serverRepository.Dispose();
          ServerRepository = null;
        }
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
      }
    }

    /// <summary>
    /// Replaces the repository with a new one for the configured server address, sets the user
    /// name, and writes ExecuteTimeout into the connection's non-public _commandTimeout field by
    /// reflection. A client is attached only when a workspace name is configured.
    /// </summary>
    private Connection InitializeConnection()
    {
      Server server = new Server(new ServerAddress(RepositoryInfo.ServerUri));
      ServerRepository = new Repository(server);

      Connection connection = _serverRepository.Connection;
      connection.UserName = RepositoryInfo.AuthenticationInfo.User;
      typeof(Connection).GetField("_commandTimeout", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(connection, ExecuteTimeout);
      if (!string.IsNullOrEmpty(RepositoryInfo.Workspace))
      {
        connection.Client = new Client();
        connection.Client.Name = RepositoryInfo.Workspace;
      }
      return connection;
    }

    /// <summary>
    /// Lists every changelist under the remote folder plus "..." with full descriptions. Each
    /// changelist becomes a Revision with an invariant-culture id and no items. A null result
    /// throws VersionControlException.
    /// </summary>
    private IRevision[] GetRepositoryHistory()
    {
      PerforceWorkspace info = GetWorkspaceInfo();
      IList<string> components = _translator.SplitPath(info.RemoteFolder, string.Empty, string.Empty);
      components.Add("...");
      string path = _translator.ApplyRepositoryMap(components, info.Depot, string.Empty, RepositoryPathType.Folder);
      FileSpec fileSpec = new File();
      fileSpec.DepotPath = new DepotPath(path);
      ChangesCmdOptions options = new ChangesCmdOptions(ChangesCmdFlags.FullDescription, null, 0, ChangeListStatus.None, null);
      IList<Changelist> changeLists = _serverRepository.GetChangelists(options, fileSpec);
      if (changeLists == null)
      {
        throw new VersionControlException(string.Format(CultureInfo.CurrentCulture, "No history found in folder '{0}'", path));
      }

      List<Revision> revisions = new List<Revision>();
      foreach (var item in changeLists)
      {
        revisions.Add(new Revision(
            item.Id.ToString(CultureInfo.InvariantCulture),
            null,
            item.Description,
            item.ModifiedDate,
            item.OwnerName
          ));
      }
      return revisions.ToArray();
    }

    /// <summary>
    /// Changelist 0 requests all revisions of the file. A nonzero changelist is passed together
    /// with a limit of 1, which GetRemoteChangeset relies on to look up a single move.
    /// </summary>
    private IRevision[] GetFileHistory(string fileName, int changelist = 0)
    {
      File fileSpec = new File();
      fileSpec.DepotPath = new DepotPath(_translator.TranslatePath(fileName, RepositoryPathType.Folder));

      GetFileHistoryCmdOptions opt = new GetFileHistoryCmdOptions(
          GetFileHistoryCmdFlags.Time,
          changelist,
          (changelist != 0) ? 1 : 0
        );

      var info = _serverRepository.GetFileHistory(opt, fileSpec);
      if (info == null)
      {
        throw new RevisionItemNotFoundException();
      }

      List<Revision> revisions = new List<Revision>(info.Count);

      for (int i = 0; i < info.Count; i++)
      {
        var item = info[i];

        // A MoveAdd with integration data becomes a rename whose old path is the first
        // integration's source file. Without that data it falls through and is mapped as an Edit,
        // because GetChangeType is called in history mode.
        if (item.Action == FileAction.MoveAdd)
        {
          var integrations = item.IntegrationSummaries;
          if (integrations != null && integrations.Count > 0)
          {
            var integration = integrations[0];
            RevisionItem revisionItem = new RevisionItem(
                RevisionItemType.File,
                ChangeType.Rename,
                null,
                item.DepotPath.Path,
                integration.FromFile.DepotPath.Path
              );
            Revision model = new Revision(
                item.ChangelistId.ToString(CultureInfo.InvariantCulture),
                new RevisionItem[] { revisionItem },
                item.Description,
                item.Date,
                item.UserName
              );
            revisions.Add(model);
            continue;
          }
          else
          {
            Tracer.WriteInfoLine("File integrations " + (integrations?.Count.ToString() ?? "0"));
          }
        }
        var changeTypeMap = GetChangeType(item.Action, true);
        RevisionItem revisionItem1 = new RevisionItem(
                RevisionItemType.File,
                changeTypeMap.Value.Value,
                changeTypeMap.Key.ToString(),
                item.DepotPath.Path,
                null
          );
        Revision model1 = new Revision(
            item.ChangelistId.ToString(),
            new RevisionItem[] { revisionItem1 },
            item.Description,
            item.Date,
            item.UserName
          );
        revisions.Add(model1);
      }

      return revisions.ToArray();
    }

    /// <summary>
    /// With no configured depot, the workspace helper supplies the depot and folders, which
    /// requires a connection. Otherwise the configured depot and remote folder are used with the
    /// local folder.
    /// </summary>
    private PerforceWorkspace GetWorkspaceInfo()
    {
      PerforceWorkspace info = null;
      if (String.IsNullOrEmpty(RepositoryInfo.Depot))
      {
        info = WorkspaceHelper.GetWorkspace(RepositoryInfo.Workspace, true, RepositoryInfo.Mapping);
      }
      else
      {
        info = new PerforceWorkspace();
        info.Depot = RepositoryInfo.Depot;
        info.RemoteFolder = RepositoryInfo.RemoteFolder;
        info.LocalFolder = LocalFolder;
      }
      Tracer.WriteInfoLine("Actual info. Depot: {0}, Remote {1}, Local {2}", info.Depot, info.RemoteFolder, info.LocalFolder);
      return info;
    }

    /// <summary>
    /// Builds the remote folder path plus "..." under the depot, at the head revision or at a
    /// changelist. NotDeleted leaves out files whose revision there is a deletion.
    /// </summary>
    private IEnumerable<File> GetItems(string revisionId)
    {
      PerforceWorkspace info = GetWorkspaceInfo();
      IList<string> components = _translator.SplitPath(info.RemoteFolder, string.Empty, string.Empty);
      components.Add("...");
      var path = _translator.ApplyRepositoryMap(components, info.Depot, string.Empty, RepositoryPathType.Folder);

      FileSpec fileSpec;
      if (string.IsNullOrEmpty(revisionId))
      {
        fileSpec = new FileSpec(new DepotPath(path), new HeadRevision());
      }
      else
      {
        var revisionSpec = new ChangelistIdVersion(int.Parse(revisionId, NumberStyles.None));
        fileSpec = new FileSpec(new DepotPath(path), revisionSpec);
      }

      GetDepotFilesCmdOptions options = new GetDepotFilesCmdOptions(GetDepotFilesCmdFlags.NotDeleted, 0);
      var files = _serverRepository.GetFiles(options, fileSpec);
      return files;
    }

    /// <summary>
    /// Always throws. The connection is disposed first on a fatal error, or on a failed error whose
    /// code is one of the logout codes, so the next Connect builds a new session.
    /// </summary>
    private void ProcessApiException(P4Exception e)
    {
      if (e.ErrorLevel == ErrorSeverity.E_FATAL || (e.ErrorLevel == ErrorSeverity.E_FAILED && LogoutExceptions.Contains(e.ErrorCode)))
      {
        DisposeConnection();
      }

      throw new VersionControlException(e);
    }

    /// <summary>
    /// Looks for 20 colon-separated pairs of hex digits, which is 59 characters, as a whole word
    /// and ignoring case. It returns the match only when exactly one is found and null otherwise.
    /// </summary>
    private static string TryGetFingerprint(String page)
    {
      string result = null;

      var matches = Regex.Matches(page, @"\b(([A-F0-9]{2})(:[A-F0-9]{2}){19})\b", RegexOptions.IgnoreCase);

      if (matches.Count == 1)
      {
        result = matches[0].Value;
      }

      return result;
    }

    /// <summary>
    /// Maps a file action to a change type and pairs it with the original action. Add, Branch,
    /// Added and Import map to Add; Delete and Abandoned map to Delete; Move maps to Rename; Edit,
    /// Integrate and Updated map to Edit. The remaining listed actions map to Edit only in history
    /// mode, and every other case returns a null change type, which callers must check.
    /// </summary>
    private static KeyValuePair<FileAction, ChangeType?> GetChangeType(FileAction type, bool history)
    {
      switch (type)
      {
        case FileAction.Add:
        case FileAction.Branch:
        case FileAction.Added:
        case FileAction.Import:
          return new KeyValuePair<FileAction, ChangeType?>(type, ChangeType.Add);
        case FileAction.Delete:
        case FileAction.Abandoned:
          return new KeyValuePair<FileAction, ChangeType?>(type, ChangeType.Delete);
        case FileAction.Move:
          return new KeyValuePair<FileAction, ChangeType?>(type, ChangeType.Rename);
        case FileAction.Edit:
        case FileAction.Integrate:
        case FileAction.Updated:
          return new KeyValuePair<FileAction, ChangeType?>(type, ChangeType.Edit);
        case FileAction.DeleteFrom:
        case FileAction.DeleteInto:
        case FileAction.Sync:
        case FileAction.AddInto:
        case FileAction.Refreshed:
        case FileAction.Ignored:
        case FileAction.IgnoredBy:
        case FileAction.EditIgnored:
        case FileAction.MoveAdd:
        case FileAction.MoveDelete:
        case FileAction.MovedFrom:
        case FileAction.MovedInto:
        case FileAction.Unresolved:
        case FileAction.CopyFrom:
        case FileAction.CopyInto:
        case FileAction.MergeFrom:
        case FileAction.MergeInto:
        case FileAction.EditFrom:
        case FileAction.EditInto:
        case FileAction.Purge:
        case FileAction.BranchFrom:
        case FileAction.BranchInto:
        case FileAction.Undid:
          if (history)
            return new KeyValuePair<FileAction, ChangeType?>(type, ChangeType.Edit);
          break;
      }
      return new KeyValuePair<FileAction, ChangeType?>(type, null);
    }

    /// <summary>
    /// Fetches the changelist and collects MoveDelete and MoveAdd paths separately. Every other
    /// action is mapped with history mode off, and actions with no change type are skipped. The
    /// result is stored by casting the revision to Revision, so other IRevision types throw
    /// InvalidCastException.
    /// </summary>
    private void GetRemoteChangeset(IRevision revision)
    {
      Client client = _serverRepository.Connection.Client;
      // The id is parsed with default integer styles, unlike the NumberStyles.None parses
      // elsewhere.
      int changelistId = int.Parse(revision.RevisionId, CultureInfo.InvariantCulture);
      Changelist changelist = _serverRepository.GetChangelist(changelistId);

      List<string> deleted = null;
      List<string> added = null;

      List<IRevisionItem> xList = new List<IRevisionItem>();

      foreach (FileMetaData file in changelist.Files)
      {
        if (file.Action == FileAction.MoveDelete)
        {
          if (deleted == null)
          {
            deleted = new List<string>();
          }
          deleted.Add(file.DepotPath.Path);
        }
        else if (file.Action == FileAction.MoveAdd)
        {
          if (added == null)
          {
            added = new List<string>();
          }
          added.Add(file.DepotPath.Path);
        }
        else
        {
          var changeTypeMap = GetChangeType(file.Action, false);
          if (changeTypeMap.Value.HasValue)
          {
            RevisionItem rItem = new RevisionItem(
                RevisionItemType.File,
                changeTypeMap.Value.Value,
                changeTypeMap.Key.ToString(),
                file.DepotPath.Path,
                null
              );
            xList.Add(rItem);
          }
        }
      }

      // Move halves are reported only when both kinds exist. Exactly one of each is paired
      // directly as a single rename.
      if (added != null && deleted != null)
      {
        if (added.Count == 1 && deleted.Count == 1)
        {
          RevisionItem item = new RevisionItem(
              RevisionItemType.File,
              ChangeType.Rename,
              null,
              added[0],
              deleted[0]
            );
          xList.Add(item);
        }
        else
        {
          // With several moves, each added path is looked up in its own history at this
          // changelist. It is kept only when that lookup gives exactly one revision with one
          // Rename item whose path equals the added path, ignoring case. Deleted paths without
          // such a match are not reported.
          foreach (var add in added)
          {
            var xRevision = GetFileHistory(add, changelist.Id);

            if (xRevision != null && xRevision.Length == 1)
            {
              if (xRevision[0].Changeset.Count == 1)
              {
                var changeItem = xRevision[0].Changeset[0];

                if (changeItem.ChangeType == ChangeType.Rename)
                {
                  if (String.Compare(changeItem.Path, add, StringComparison.CurrentCultureIgnoreCase) == 0)
                  {
                    RevisionItem item = new RevisionItem(
                        RevisionItemType.File,
                        ChangeType.Rename,
                        null,
                        changeItem.Path,
                        changeItem.OldPath
                      );
                    xList.Add(item);
                  }
                }
              }
            }
          }
        }
      }

      ((Revision)revision).Changeset = xList;
    }
    #endregion
  }
}
