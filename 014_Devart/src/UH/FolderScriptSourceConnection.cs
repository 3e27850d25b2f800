/*
 * Enumerates .sql files under a root folder, recursively and through an optional filter, and hands
 * each one out as a TextScriptSourceConnection. Open starts the enumeration and a
 * FileSystemWatcher. MoveNext advances to the next file, builds a per-file connection over its
 * text, and copies this connection's settings and DefaultOwners into it; GetSource and Location
 * then delegate to that connection. Watcher events set IsOutdated when a path passing the filter
 * is created, changed, deleted or renamed, and Open clears it. Callers must Open before Count,
 * MoveNext or Name, and read Name only after MoveNext returns true.
 */
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.SytaTor.ScriptSupport;

namespace UH
{
    internal class FolderScriptSourceConnection : IScriptSourceConnection
    {
        IEnumerator<FileInfo> iterator;
        private IEnumerable<FileInfo> files;

        private readonly DirectoryInfo root;
        private readonly Func<FileInfo, bool> filter;
        private FileSystemWatcher watcher;

        private readonly IIocContainer container;
        /// <summary>
        /// Connection for the current file. It is null until the first successful MoveNext, so
        /// GetSource and Location return null before then.
        /// </summary>
        private TextScriptSourceConnection parser;

        public FolderScriptSourceConnection(IIocContainer container, DirectoryInfo folder)
            : this(container, folder, null)
        {
        }

        public FolderScriptSourceConnection(IIocContainer container, DirectoryInfo folder, Func<FileInfo, bool> filter)
        {
            this.container=container;
            this.root=folder;
            this.filter=filter;
            this.DefaultOwners = new Dictionary<DbObjectType, string>();
        }

        public ISqlScriptState ScriptState
        {
            get;
            set;
        }
        public IDbSource GetSource()
        {
            return parser?.GetSource();
        }

        public StartParseRule StartRule
        {
            get;
            set;
        }

        public bool IsOutdated
        {
            get;
            private set;
        }

        public Dictionary<DbObjectType, String> DefaultOwners
        {
            get;
            private set;
        }

        public IDbObjectModel InitialServer
        {
            get;
            set;
        }

        #region IScriptSourceConnection Members

        public bool IsOpened
        {
            get
            {
                return iterator != null;
            }
        }

        public ILocation Location
        {
            get
            {
                return parser?.Location;
            }
        }

        public IServerInformation ServerInformation
        {
            get;
            set;
        }

        /// <summary>
        /// Calling Open again restarts the enumeration and clears IsOutdated but keeps the existing
        /// watcher.
        /// </summary>
        public void Open()
        {
            files = GetFiles();
            iterator = files.GetEnumerator();
            IsOutdated = false;
            if (watcher == null)
            {
                watcher = new FileSystemWatcher(root.FullName)
                {
                    EnableRaisingEvents = true,
                    IncludeSubdirectories = true
                };

                watcher.Changed += Watcher_Changed;
                watcher.Deleted += Watcher_Changed;
                watcher.Created += Watcher_Changed;
                watcher.Renamed += Watcher_Renamed;
            }
        }

        public void Close()
        {
            parser?.Close();
            iterator.TryDispose();
            iterator = null;
            files = null;
            if (watcher != null)
            {
                watcher.Changed -= Watcher_Changed;
                watcher.Deleted -= Watcher_Changed;
                watcher.Created -= Watcher_Changed;
                watcher.Renamed -= Watcher_Renamed;
                watcher.Dispose();
                watcher = null;
            }
        }

        /// <summary>
        /// files is a deferred query, so each read walks the directory tree again; before Open it
        /// is null and Count throws.
        /// </summary>
        public int Count
        {
            get
            {
                return files.Count();
            }
        }

        public String Name
        {
            get
            {
                return iterator.Current.Name;
            }
        }
        public void Dispose()
        {
            Close();
        }

        #endregion

        /// <summary>
        /// Settings are copied when a file is reached, so later changes to InitialServer or
        /// ScriptState do not reach connections already built. Encoding is detected per file, and
        /// the location is a File location with an empty GUID and span.
        /// </summary>
        public bool MoveNext()
        {
            bool result;
            if (result = iterator.MoveNext())
            {
                var current = iterator.Current;
                var appFile = new FileBuffer(current.FullName, FileUtils.GetFileEncoding(current.FullName));
                var groupLocation = new ScriptLocation(Guid.Empty, current.FullName, TextSpan.Empty, LocationType.File);
                parser = new TextScriptSourceConnection(container, appFile, groupLocation)
                {
                    InitialServer = this.InitialServer,
                    ScriptState = this.ScriptState,
                    ServerInformation = this.ServerInformation,
                    StartRule = this.StartRule
                };
                // Each per-file connection starts with its own new dictionary, so Add cannot meet
                // a duplicate key here.
                foreach (var default1 in DefaultOwners)
                    parser.DefaultOwners.Add(default1.Key, default1.Value);
            }
            return result;
        }

        #region Private methods

        /// <summary>
        /// Disposes and recreates the watcher and restarts enumeration from the first file.
        /// </summary>
        public void Reset()
        {
            Close();
            Open();
        }


        protected virtual IEnumerable<FileInfo> GetFiles()
        {
            // On Windows the wildcard alone can also match longer extensions such as .sqlx;
            // FileFilter's EndsWith check drops those.
            return root.EnumerateFiles("*.sql", SearchOption.AllDirectories).Where(FileFilter);
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Once set, IsOutdated stays true until the next Open. These handlers run on watcher
            // threads.
            if (IsOutdated)
                return;
            IsOutdated = IsCurrentFile(e.FullPath);
        }

        private void Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (IsOutdated)
                return;
            // Either side of a rename counts, so renaming a.sql to a.txt or a.txt to a.sql both
            // mark the folder outdated.
            IsOutdated = IsCurrentFile(e.FullPath) || IsCurrentFile(e.OldFullPath);
        }

        private bool IsCurrentFile(string path)
        {
            return FileFilter(new FileInfo(path));
        }

        protected bool FileFilter(FileInfo info)
        {
            // The extension test ignores case, so "X.SQL" passes; with no filter, every .sql file
            // is accepted.
            if (info.Name.EndsWith(".sql", StringComparison.InvariantCultureIgnoreCase))
                return filter != null ? filter(info) : true;
            return false;
        }

        #endregion
    }
}
