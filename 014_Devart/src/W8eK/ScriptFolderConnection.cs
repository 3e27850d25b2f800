/*
 * Presents the .sql files under a folder and its subfolders as a sequence of script sources. Open
 * lazily lists the matching files, starts an enumerator and a file system watcher; each Next moves
 * to the next file and wraps it in a new d8vo object that receives this connection's script state,
 * start rule, server settings and default owners, after which GetSource, Location and CurrentName
 * refer to that file. The watcher marks the connection outdated when a matching file is created,
 * changed, deleted or renamed, and Reset (Close then Open) rescans. Close releases the current
 * object, the enumerator and the watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.ScriptSupport;

namespace W8eK
{
    internal class ScriptFolderConnection : IScriptSourceConnection, IDbObjectSourceConnection, IDisposable
    {
        private IEnumerator<FileInfo> enumerator;
        private IEnumerable<FileInfo> files;
        private readonly DirectoryInfo folder;
        private readonly Func<FileInfo, bool> filter;
        private FileSystemWatcher watcher;
        private readonly IIocContainer container;
        private d8vo constr;
        private ISqlScriptState scriptState;
        private StartParseRule startRule;
        /// <summary>
        /// Latched true by the watcher handlers and cleared only by Open.
        /// </summary>
        private bool isOutdated;
        private Dictionary<DbObjectType, string> defaultOwners;
        private IDbObjectModel initialServer;
        private IServerInformation serverInformation;

        public ScriptFolderConnection(IIocContainer container, DirectoryInfo folder)
            : this(container, folder, null)
        {
        }

        public ScriptFolderConnection(IIocContainer container, DirectoryInfo folder, Func<FileInfo, bool> filter)
        {
            this.container = container;
            this.folder = folder;
            this.filter = filter;
            DefaultOwners = new Dictionary<DbObjectType, string>();
        }

        public ISqlScriptState ScriptState
        {
            get { return scriptState; }
            set
            {
                scriptState = value;
            }
        }

        public StartParseRule StartRule
        {
            get { return startRule; }
            set
            {
                startRule = value;
            }
        }

        public bool IsOutdated
        {
            get { return isOutdated; }
            private set { isOutdated = value; }
        }


        public IDbSource GetSource()
        {
            // Null until the first successful Next; afterwards it follows the object built for the
            // current file.
            return constr != null ? constr.GetSource() : null;
        }


        public Dictionary<DbObjectType, string> DefaultOwners
        {
            get { return defaultOwners; }
            private set { defaultOwners = value; }
        }

        public IDbObjectModel InitialServer
        {
            get { return initialServer; }
            set
            {
                initialServer = value;
            }
        }

        public bool IsOpened
        {
            // Open creates the enumerator and Close sets it back to null.
            get { return enumerator != null; }

        }

        public ILocation Location
        {
            get { return constr != null ? constr.Location : null; }
        }

        public IServerInformation ServerInformation
        {
            get { return serverInformation; }
            set
            {
                serverInformation = value;
            }
        }

        public void Open()
        {
            // files is lazy: the directory is walked only when it is enumerated.
            files = GetFiles();
            enumerator = files.GetEnumerator();
            IsOutdated = false;
            // The watcher survives repeated Open calls; only Close disposes it, so Reset builds a
            // new one.
            if (watcher == null)
            {
                watcher = new FileSystemWatcher(folder.FullName)
                {
                    EnableRaisingEvents = true,
                    IncludeSubdirectories = true
                };
                watcher.Changed += OnWatcherChanged;
                watcher.Deleted += OnWatcherChanged;
                watcher.Created += OnWatcherChanged;
                watcher.Renamed += OnWatcherChanged;
            }
        }

        public void Close()
        {
            constr?.Close();
            enumerator.TryDispose();
            enumerator = null;
            files = null;
            if (watcher != null)
            {
                watcher.Changed -= OnWatcherChanged;
                watcher.Deleted -= OnWatcherChanged;
                watcher.Created -= OnWatcherChanged;
                watcher.Renamed -= OnWatcherChanged;
                watcher.Dispose();
                watcher = null;
            }
        }

        /// <summary>
        /// Walks the folder again on every call; before Open or after Close files is null and
        /// Count() throws.
        /// </summary>
        public int Count => files.Count();

        public string CurrentName
        {
            // Valid only after Next has returned true.
            get { return enumerator.Current.Name; }
        }
        public void Dispose()
        {
            Close();
        }

        public bool Next()
        {
            if (!enumerator.MoveNext())
                return false;
            FileInfo fir = enumerator.Current;
            // Each file is read with the encoding FileUtils detects for that file.
            FileBuffer txt = new FileBuffer(fir.FullName, FileUtils.GetFileEncoding(fir.FullName));
            ScriptLocation sriptloc = new ScriptLocation(Guid.Empty, fir.FullName, 
                TextSpan.Empty, LocationType.File);
            // A new d8vo replaces the previous one for each file, taking the settings held by this
            // connection at that moment.
            constr = new d8vo(container, txt, sriptloc)
            {
                InitialServer = InitialServer,
                ScriptState = ScriptState,
                ServerInformation = ServerInformation,
                StartRule = StartRule
            };
            // Entries are copied one by one, so a later change to DefaultOwners reaches only files
            // visited after it.
            foreach (var owner in DefaultOwners)
            {
                constr.DefaultOwners.Add(owner.Key, owner.Value);
            }
            return true;
        }

        public void Reset()
        {
            Close();
            Open();
        }

        protected virtual IEnumerable<FileInfo> GetFiles()
        {
            // On Windows a three-letter extension pattern such as *.sql can also match longer
            // extensions; FilterFile's suffix check drops those.
            return folder.EnumerateFiles("*.sql", SearchOption.AllDirectories)
                .Where(FilterFile);
        }

        private void OnWatcherChanged(object sender, FileSystemEventArgs e)
        {
            // Once outdated, further events are ignored until Open resets the flag.
            if (IsOutdated)
                return;
            IsOutdated = OnWatcherChanged(e.FullPath);
        }

        private void OnWatcherChanged(object sender, RenamedEventArgs e)
        {
            if (IsOutdated)
                return;
            // A rename counts if either the new or the old path passes the filter, e.g. renaming
            // a.sql to a.txt.
            IsOutdated = OnWatcherChanged(e.FullPath) || OnWatcherChanged(e.OldFullPath);
        }

        private bool OnWatcherChanged(string fullName)
        {
            // FileInfo does not require the file to exist, so deleted and renamed-away paths can
            // be filtered too.
            return FilterFile(new FileInfo(fullName));
        }

        protected bool FilterFile(FileInfo file)
        {
            if (!file.Name.EndsWith(".sql", StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            // Without a custom filter every .sql file is accepted.
            return filter?.Invoke(file) ?? true;
        }
    }
}
