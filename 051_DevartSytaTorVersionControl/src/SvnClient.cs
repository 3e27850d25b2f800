/*
 * Connects the program's version-control base class to Subversion through the SharpSvn library.
 * Each override turns repository-relative paths into server, local or absolute form through the
 * shared SvnPath instance and calls one SharpSvn client operation. It then rewraps SharpSvn
 * failures so that cancellation surfaces as OperationCanceledException and other errors as
 * VersionControlException. Connecting creates the single SharpSvn client, wires its cancel and
 * SSL-trust handlers and credentials, and probes the server. Disconnecting, or a failed probe,
 * unhooks and disposes that client, so the other overrides need a prior successful connect. Log,
 * list and status results are converted into the program's own revision and item types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Globalization;
using System.IO;
using System.Linq;
using SharpSvn;
using SharpSvn.Security;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using System.Net;

namespace Devart.SytaTor.VersionControl
{
    /// <summary>
    /// Keeps one SharpSvn client per connection in the client field; it is null before
    /// ConnectInternal and again after DisconnectInternal or a failed connect.
    /// </summary>
    class SvnClient : VersionControlClientBase, IDisposable
    {
        public SvnClient(IRepositoryInfo repositoryInfo)
            : base(repositoryInfo)
        {
            // The cast throws InvalidCastException unless the repository info is an
            // SvnRepositoryInfo, so this client only accepts that type.
            this.svnRepositoryInfo = (SvnRepositoryInfo)repositoryInfo;
            // Every path translation in this class goes through this one SvnPath, built from the
            // same repository info and the base class's LocalFolder.
            pathManager = new SvnPath(repositoryInfo, LocalFolder);
        }

        #region override

        /// <summary>
        /// The ping never returns false: it succeeds only when the server probe returns, and any
        /// failure propagates as the exception thrown by UpdateServerInfo.
        /// </summary>
        protected override bool PingInternal()
        {
            UpdateServerInfo();
            return true;
        }

        protected override void ConnectInternal()
        {
            base.ConnectInternal();
            // SharpSvn holds native code (a mixed-mode assembly), which Mono can't run: making its client would end the process.
            System.Reflection.PortableExecutableKinds kinds;
            System.Reflection.ImageFileMachine machine;
            // GetPEKind reports whether the SharpSvn module is pure IL; the check below throws
            // only when both the Mono runtime type is present and the ILOnly flag is absent.
            typeof(SharpSvn.SvnClient).Module.GetPEKind(out kinds, out machine);
            if (Type.GetType("Mono.Runtime") != null && (kinds & System.Reflection.PortableExecutableKinds.ILOnly) == 0)
                throw new VersionControlException(typeof(SharpSvn.SvnClient).Assembly.GetName().Name + " holds native code, which Mono can't run.");
            client = new SharpSvn.SvnClient();
            // Both handlers hooked here are removed again in UnloadData before the client is
            // disposed.
            client.Cancel += client_Cancel;
            client.Authentication.SslServerTrustHandlers += Authentication_SslServerTrustPrompt;

            // Credentials are assigned only when a user name is set; with an empty or null user no
            // default credentials are given to the client.
            if (!string.IsNullOrEmpty(SvnRepositoryInfo.AuthenticationInfo.User))
            {
                client.Authentication.DefaultCredentials = new NetworkCredential(
                    SvnRepositoryInfo.AuthenticationInfo.User, SvnRepositoryInfo.AuthenticationInfo.Password);
            }

            // If the probe fails, the new client is unloaded so the connection is not left half
            // open, and the original exception is rethrown unchanged.
            try
            {
                UpdateServerInfo();
            }
            catch
            {
                UnloadData();
                throw;
            }
        }

        protected override void DisconnectInternal()
        {
            // UnloadData checks for null, so disconnecting after a failed or repeated connect does
            // not throw.
            base.DisconnectInternal();
            UnloadData();
        }

        protected override void InitializeInternal()
        {
            base.InitializeInternal();
            try
            {
                // Checks out the whole server folder into LocalFolder, creating the working copy
                // that the update, revert and commit overrides later work on.
                client.CheckOut(ServerFolderUri, LocalFolder);
            }
            catch (SvnOperationCanceledException ex)
            {
                throw new OperationCanceledException(ex.Message, ex);
            }
            catch (SvnException ex)
            {
                // Appends the inner exception's message on a new line, so the caller sees both
                // SharpSvn's summary and its cause; outer "A" with inner "B" becomes "A", a line
                // break, then "B". The same joining recurs in every override and in
                // ThrowSvnException.
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += Environment.NewLine + ex.InnerException.Message;
                throw new VersionControlException(message, ex);
            }
        }

        protected override string[] GetSubfoldersInternal(string path)
        {
            // Listing goes against the server URL, not the working copy.
            path = pathManager.TranslatePath(path, RepositoryPathType.Server);
            Collection<SvnListEventArgs> collection;
            try
            {
                client.GetList(new SvnUriTarget(path), out collection);
            }
            catch (SvnOperationCanceledException ex)
            {
                throw new OperationCanceledException(ex.Message, ex);
            }
            catch (SvnException ex)
            {
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += Environment.NewLine + ex.InnerException.Message;
                throw new VersionControlException(message, ex);
            }

             List<string> list = new List<string>();
            foreach (SvnListEventArgs kvp in collection)
            {
                // Only directory entries with a non-empty relative Path are kept, and that
                // relative Path is returned as is, without translating it back to a repository
                // path.
                if (kvp.Entry.NodeKind == SvnNodeKind.Directory && !string.IsNullOrEmpty(kvp.Path))
                    list.Add(kvp.Path);
            }

            return list.ToArray();
        }

        protected override void CreateFolderInternal(string path, string name, string comment)
        {
            SvnCreateDirectoryArgs args = new SvnCreateDirectoryArgs();
            args.LogMessage = comment;

            path = pathManager.TranslatePath(path, RepositoryPathType.Server);

            // Makes sure exactly one slash joins parent and name: ".../trunk" plus "new" gives
            // ".../trunk/new", and a path already ending in "/" is left alone.
            if (!path.EndsWith("/"))
                path += "/";

            try
            {
                // The folder is created straight on the server as its own commit with the comment
                // as log message; the working copy is not touched.
                client.RemoteCreateDirectory(new Uri(path + name), args);
            }
            catch (SvnOperationCanceledException ex)
            {
                throw new OperationCanceledException(ex.Message, ex);
            }
            catch (SvnException ex)
            {
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += Environment.NewLine + ex.InnerException.Message;
                throw new VersionControlException(message, ex);
            }
        }

        protected override IRevision[] GetHistoryInternal(string fileName)
        {            
            List<Revision> list = new List<Revision>();
            Collection<SvnLogEventArgs> memory;
            try
            {
                // An empty name asks for the log of the whole server folder. Otherwise the file's
                // server URL is used, and fileName is rewritten to local form so it can be
                // compared with each changed path translated the same way below.
                if (string.IsNullOrEmpty(fileName))
                {
                    client.GetLog(ServerFolderUri, out memory);
                }
                else
                {
                    client.GetLog(new Uri(pathManager.TranslatePath(fileName, RepositoryPathType.Server)), out memory);
                    fileName = pathManager.TranslatePath(fileName, RepositoryPathType.Local);
                }                
            }
            catch (SvnOperationCanceledException ex)
            {
                throw new OperationCanceledException(ex.Message, ex);
            }
            catch (SvnException ex)
            {
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += Environment.NewLine + ex.InnerException.Message;
                throw new VersionControlException(message, ex);
            }

            foreach (SvnLogEventArgs item in memory)
            {
                // A log entry without ChangedPaths produces no Revision at all.
                if (item.ChangedPaths != null)
                {
                    List<RevisionItem> items = new List<RevisionItem>();
                    foreach (SvnChangeItem chi in item.ChangedPaths)
                    {
                        var path = pathManager.TranslatePath(chi.Path, RepositoryPathType.Local);

                        // With a file filter, only changed paths equal to it are kept, compared
                        // ordinally with case. A revision whose paths all fail the filter is still
                        // added, with an empty item list.
                        if (!string.IsNullOrEmpty(fileName) && (!object.Equals(path, fileName)))
                            continue;
                        
                        // Starts as Folder, so Unknown or None node kinds are logged and then
                        // reported as folders.
                        RevisionItemType revType = RevisionItemType.Folder;
                        switch (chi.NodeKind)
                        {
                            case SvnNodeKind.Directory:
                                revType = RevisionItemType.Folder;
                                break;
                            case SvnNodeKind.File:
                                revType = RevisionItemType.File;
                                break;
                            case SvnNodeKind.Unknown:
                            case SvnNodeKind.None:
                                Tracer.WriteErrorLine("Unable to convert svn node kind '{0}'", chi.NodeKind);
                                break;
                        }

                        // Starts as Modify, so the None action is logged and reported as Modify.
                        ChangeType chType = ChangeType.Modify;

                        switch (chi.Action)
                        {
                            case SvnChangeAction.Add:
                                // An add with a copy source is reported as Copied, a plain add as
                                // Add; Replace is reported as Add too.
                                if (!string.IsNullOrEmpty(chi.CopyFromPath))
                                    chType = ChangeType.Copied;
                                else
                                    chType = ChangeType.Add;
                                break;
                            case SvnChangeAction.Replace:
                                chType = ChangeType.Add;
                                break;
                            case SvnChangeAction.Delete:
                                chType = ChangeType.Delete;
                                break;
                            case SvnChangeAction.Modify:
                                chType = ChangeType.Modify;
                                break;
                            case SvnChangeAction.None:
                                Tracer.WriteErrorLine("Unable to convert svn action '{0}'", chi.Action);
                                break;
                        }

                        // The raw SharpSvn action name is kept as text beside the mapped type, and
                        // the item carries the untranslated repository path and copy source.
                        items.Add(new RevisionItem(revType, chType, chi.Action.ToString(), chi.Path, chi.CopyFromPath));
                    }
                    
                    // The revision id is the Subversion revision number as text, e.g. 42 becomes
                    // "42", which TranslateRevisionId parses back to a long; the time is converted
                    // to local time.
                    list.Add(new Revision(item.Revision.ToString(), items.ConvertAll(input => (IRevisionItem)input),
                                          item.LogMessage, item.Time.ToLocalTime(), item.Author));
                }
            }

            return list.ToArray();
        }

        protected override string[] CheckOutInternal(string fileName, IRevision revision)
        {
            SvnUpdateArgs args = new SvnUpdateArgs();
            // With no revision given, the update runs with the revision left at the SvnUpdateArgs
            // default.
            if (revision != null)
            {
                args.Revision = new SvnRevision(TranslateRevisionId(revision.RevisionId));
            }

            SvnUpdateResult result;
            try
            {
                // A null file name updates the whole working copy.
                client.Update(fileName ?? LocalFolder, args, out result);
            }
            catch (SvnOperationCanceledException ex)
            {
                throw new OperationCanceledException(ex.Message, ex);
            }
            catch (SvnException ex)
            {
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += Environment.NewLine + ex.InnerException.Message;
                throw new VersionControlException(message, ex);
            }

            List<string> list = new List<string>();
            // Only paths for which the update reported a revision are returned.
            foreach (KeyValuePair<string, SvnUpdateResult> kvp in result.ResultMap)
            {
                if (kvp.Value.HasRevision)
                    list.Add(kvp.Key);
            }

            return list.ToArray();
        }

        protected override void RevertInternal(IEnumerable<string> filesToRevert = null)
        {
            // No list means revert the whole working copy; with infinite depth every file below
            // each given path is reverted too.
            if (filesToRevert == null)
                filesToRevert = new List<string> { LocalFolder };

            SvnRevertArgs args = new SvnRevertArgs();
            args.Depth = SvnDepth.Infinity;
            try
            {
                client.Revert(filesToRevert.ToList(), args);
            }
            catch (SvnOperationCanceledException ex)
            {
                throw new OperationCanceledException(ex.Message, ex);
            }
            catch (SvnException ex)
            {
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += Environment.NewLine + ex.InnerException.Message;
                throw new VersionControlException(message, ex);
            }
        }

        protected override void CheckInInternal(IList<IRevisionItem> changeset, string comment)
        {

            SvnCommitArgs args = new SvnCommitArgs();
            args.LogMessage = comment;

            List<string> paths = new List<string>();

            try
            {
                // New items are scheduled for addition before the loop, and their paths are
                // collected for the commit; the loop then skips Add items so they are not handled
                // twice.
                if (changeset.Any(item => item.ChangeType == ChangeType.Add))
                    paths.AddRange(AddNotInVersionControl(changeset));

                foreach (var item in changeset)
                {
                    string path = string.Empty;
                    switch (item.ChangeType)
                    {
                        case ChangeType.Modify:
                            path = pathManager.TranslatePath(item.Path, RepositoryPathType.Absolute);
                            break;
                        // The deletion is scheduled in the working copy first, and the deleted
                        // path is then included in the commit.
                        case ChangeType.Delete:
                            path = pathManager.TranslatePath(item.Path, RepositoryPathType.Absolute);
                            client.Delete(path);
                            break;
                        // The rename is done locally from OldPath to Path, and both paths are
                        // committed together; OldPath "a.txt" and Path "b.txt" put the absolute
                        // paths of a.txt and b.txt into the commit list.
                        case ChangeType.Copied:
                            path = pathManager.TranslatePath(item.Path, RepositoryPathType.Absolute);

                            string oldPath = pathManager.TranslatePath(item.OldPath, RepositoryPathType.Absolute);
                            client.Move(oldPath, path);
                            paths.Add(oldPath);
                            break;
                        case ChangeType.Add:
                            continue;
                        default:
                            Tracer.WriteErrorLine("Change type '{0}' is not supported", item.ChangeType);
                            break;
                    }
                    paths.Add(path);
                }

                // Stops before calling Commit when there is nothing to send, e.g. a changeset made
                // only of Add items none of which is unversioned; this exception passes through
                // the catch blocks below unchanged.
                if (paths.Count == 0)
                    throw new VersionControlException(VersionControlSR.NothingToCommit);

                client.Commit(paths, args);
            }
            catch (SvnOperationCanceledException ex)
            {
                throw new OperationCanceledException(ex.Message, ex);
            }
            catch (SvnException ex)
            {
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += Environment.NewLine + ex.InnerException.Message;
                throw new VersionControlException(message, ex);
            }
        }

        protected override string GetFileTextInternal(string path, string revisionId = null)
        {
            // A given revision id must parse as a long; with none, a default-constructed
            // SvnRevision is used.
            SvnRevision revision = null;

            if (revisionId != null)
            {
                revision = new SvnRevision(TranslateRevisionId(revisionId));
            }
            else
            {
                revision = new SvnRevision();
            }

            // The text is read from the server URL at that revision, not from the working copy.
            SvnUriTarget target = new SvnUriTarget(pathManager.TranslatePath(path, RepositoryPathType.Server), revision);
            
            MemoryStream memoryStream = new MemoryStream();
            try
            {
                client.Write(target, memoryStream);
            }
            catch (SvnOperationCanceledException ex)
            {
                throw new OperationCanceledException(ex.Message, ex);
            }
            catch (SvnFileSystemException ex)
            {
                throw new RevisionItemNotFoundException(
                    string.Format(CultureInfo.CurrentCulture, "Cannot find item '{0}' in revision '{1}'({2})", path, revisionId ?? "null", revision),
                    ex);
            }
            catch (SvnException ex)
            {
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += Environment.NewLine + ex.InnerException.Message;
                throw new VersionControlException(message, ex);
            }
            // The stream must be rewound after writing, or ReadToEnd would start at the end and
            // return an empty string.
            memoryStream.Position = 0;
            return new StreamReader(memoryStream).ReadToEnd();
        }

        protected override void DownloadFilesInternal(string destinationPath, string revisionId, IEnumerable<string> fileNames)
        {
            SvnExportArgs args = new SvnExportArgs();
            // Overwrite lets the export replace files that already exist at the destination.
            args.Overwrite = true;
            if (!string.IsNullOrEmpty(revisionId))
            {
                args.Revision = new SvnRevision(TranslateRevisionId(revisionId));
            }            

            try
            {
                // No names, or an empty list, exports the whole server folder; otherwise each
                // named item is exported in turn into the same destination at the requested
                // revision.
                if (fileNames == null || fileNames.Count() == 0)
                {
                    client.Export(new SvnUriTarget(ServerFolderUri), destinationPath, args);
                }
                else
                {
                    foreach (string fileName in fileNames)
                    {
                        string uri = pathManager.TranslatePath(fileName, RepositoryPathType.Server);
                        client.Export(new SvnUriTarget(uri, args.Revision), destinationPath, args);
                    }
                }
            }
            catch (SvnOperationCanceledException ex)
            {
                throw new OperationCanceledException(ex.Message, ex);
            }
            catch (SvnException ex)
            {
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += Environment.NewLine + ex.InnerException.Message;
                throw new VersionControlException(message, ex);
            }
        }

        protected override string[] GetFileNamesInternal(string path, string revisionId)
        {
            SvnListArgs args = new SvnListArgs();
            // Only the node kind is fetched per entry, which is all the file filter below needs.
            args.RetrieveEntries = SvnDirEntryItems.Kind;
            if (!string.IsNullOrEmpty(revisionId))
            {
                args.Revision = new SvnRevision(TranslateRevisionId(revisionId));
            }

            SvnUriTarget target =
                new SvnUriTarget(pathManager.TranslatePath(path, RepositoryPathType.Server), args.Revision);
            Collection<SvnListEventArgs> collection;
            try
            {
                client.GetList(target, args, out collection);
            }
            catch (SvnOperationCanceledException ex)
            {
                throw new OperationCanceledException(ex.Message, ex);
            }
            catch (SvnException ex)
            {
                string message = ex.Message;
                if (ex.InnerException != null)
                    message += Environment.NewLine + ex.InnerException.Message;
                throw new VersionControlException(message, ex);
            }

            // Returns only the Name of file entries, so subfolders are dropped and the names carry
            // no folder part.
            return
                collection.Where(contentEntry => contentEntry.Entry.NodeKind == SvnNodeKind.File).
                    Select(contentEntry => contentEntry.Name).ToArray();
        }

        #endregion

        #region Helpers
        private SvnPath pathManager;
        /// <summary>
        /// Unhooks both handlers, disposes the client and clears the field; a second call finds
        /// null and does nothing.
        /// </summary>
        private void UnloadData()
        {
            if (client != null)
            {
                client.Authentication.SslServerTrustHandlers -= Authentication_SslServerTrustPrompt;
                client.Cancel -= client_Cancel;
                client.Dispose();
                client = null;
            }
        }

        /// <summary>
        /// Accepts only what long.TryParse accepts: "1024" gives 1024, while "r1024" or null throws
        /// ArgumentException naming the value.
        /// </summary>
        private long TranslateRevisionId(string value)
        {
            long res;
            if (long.TryParse(value, out res))
                return res;
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                                                      "The value of parameter 'revisionId' ({0}) has invalid format.",
                                                      value ?? "null"));
        }

        private SharpSvn.SvnClient client;

        /// <summary>
        /// SharpSvn raises Cancel during its operations; setting it aborts the call, which then
        /// surfaces as SvnOperationCanceledException and is rewrapped by the catch blocks.
        /// </summary>
        void client_Cancel(object sender, SvnCancelEventArgs e)
        {
            // OR-assigning keeps a cancel that is already set and adds the base class's
            // CancelRequested flag.
            e.Cancel |= this.CancelRequested;
        }

        private SvnRepositoryInfo svnRepositoryInfo;
        private SvnRepositoryInfo SvnRepositoryInfo
        {
            get { return svnRepositoryInfo; }
            set { svnRepositoryInfo = value; }
        }


        /// <summary>
        /// Builds a new Uri on each read from the empty path in server form; an invalid result
        /// throws UriFormatException.
        /// </summary>
        private Uri ServerFolderUri
        {
            get { return new Uri(pathManager.TranslatePath(string.Empty, RepositoryPathType.Server)); }
        }

        /// <summary>
        /// Schedules for addition each unversioned status entry that either is one of the
        /// changeset's Add paths or is a folder above one of them, and returns the paths it added.
        /// </summary>
        private IEnumerable<string> AddNotInVersionControl(IList<IRevisionItem> changeset)
        {
            List<string> paths = new List<string>();
            Collection<SvnStatusEventArgs> result = new Collection<SvnStatusEventArgs>();
            client.GetStatus(LocalFolder, out result);
            // The query is deferred, so the Add paths are translated to absolute form again for
            // each status entry checked.
            var toAdd = changeset.Where(item => item.ChangeType == ChangeType.Add).Select(YToUnderlyingPath);
            foreach (var status in result)
            {
                // Matching ignores case and requires a separator after a folder path: a request
                // for "C:\wc\new\a.txt" matches the unversioned folder "C:\wc\new" but not
                // "C:\wc\newer".
                if (status.LocalContentStatus == SvnStatus.NotVersioned
                    && toAdd.Any(item => item.Equals(status.FullPath, StringComparison.InvariantCultureIgnoreCase)
                        || item.StartsWith(status.FullPath + Path.DirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase)
                        || item.StartsWith(status.FullPath + Path.AltDirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase)))
                {
                    client.Add(status.FullPath);
                    paths.Add(status.FullPath);
                }
            }
            return paths;
        }

        #endregion

        /// <summary>
        /// Probes the server folder with an info request. The error field is reset first so a stale
        /// error is not rethrown, and the SvnError handler is attached only around this call.
        /// </summary>
        void UpdateServerInfo()
        {
            UnhandledException = null;
            client.SvnError += client_SvnError;
            var target = new SvnUriTarget(pathManager.TranslatePath(string.Empty, RepositoryPathType.Server));
            SvnInfoEventArgs info;

            try
            {
                // The returned info is not used; the call only checks that the server folder can
                // be reached.
                Func<SvnInfoEventArgs> function = () => { client.GetInfo(target, out info); return info; };
                Task task = Task.Factory.StartNew(function);
                task.Wait();
            }
            catch (SvnException ex)
            {
                ThrowSvnException(ex);
            }
            finally
            {
                // Removing the handler in finally keeps it from staying attached after a failed
                // probe.
                client.SvnError -= client_SvnError;
            }

            // An error reported through the SvnError event is rethrown here, after the handler has
            // been removed.
            if (UnhandledException != null)
                ThrowSvnException(UnhandledException);

        }

        private void ThrowSvnException(SvnException ex)
        {
            // Cancellation is checked first because SvnOperationCanceledException is itself an
            // SvnException.
            if (ex is SvnOperationCanceledException)
                throw new OperationCanceledException(ex.Message, ex);
            string message = ex.Message;
            if (ex.InnerException != null)
                message += Environment.NewLine + ex.InnerException.Message;
            throw new VersionControlException(message, ex);
        }

        /// <summary>
        /// Holds the error last recorded by client_SvnError during UpdateServerInfo; it is null
        /// when none was reported.
        /// </summary>
        SvnException UnhandledException;

        void client_SvnError(object sender, SvnErrorEventArgs e)
        {
            UnhandledException = e.Exception;
            // The exception is stored for UpdateServerInfo to rethrow, and Cancel is set on the
            // event args.
            e.Cancel = true;
        }

        string YToUnderlyingPath(IRevisionItem item)
        {
            // Turns an item's path into absolute form, the form the status entries' full paths are
            // compared with.
            return pathManager.TranslatePath(item.Path, RepositoryPathType.Absolute);
        }

        void Authentication_SslServerTrustPrompt(object sender, SvnSslServerTrustEventArgs e)
        {
            // If no interaction handler is registered, the certificate problems are left
            // unaccepted.
            var handler = ServiceManager.Container.Resolve<IUserInteractionHandler>();
            if (handler != null)
            {
                // The prompt shows the realm, common name, fingerprint, issuer and validity dates,
                // and is told through e.MaySave whether the answer may be saved.
                var msg = new InteractionHandlerArgs<bool>(string.Format(CultureInfo.CurrentCulture,
                    VersionControlSR.SslCertificateAcceptMessage, 
                    e.Realm, e.CommonName, e.Fingerprint, e.Issuer, e.ValidFrom, e.ValidUntil),
                    null, null, e.MaySave, true);
                handler.Ask(msg);
                if (msg.Response)
                {
                    // Acceptance takes all reported failures at once; there is no choice per
                    // failure.
                    e.AcceptedFailures = e.Failures;
                }
                if (msg.Remember)
                {
                    // Asks SharpSvn to store the acceptance when the user chose to remember it.
                    e.Save = true;
                }
            }
        }
    }
}
