using System;
using System.Collections.Generic;

using Microsoft.VisualStudio.Shell.Interop;

using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;

namespace YX
{ /// <summary>
  /// Implemenatation of the service to handle file changes in VS.
  /// </summary>
    internal sealed class FileChangeService 
        : Devart.Shell.IFileChangeService, IVsFileChangeEvents
    {
        #region Private members

        // The advise id per file name
        class FileEntry
        {
            public string FileName;
            public uint Cookie;
            public FileEntry(string fileName, uint cookie) { FileName = fileName; Cookie = cookie; }
        }

        IVsFileChangeEx vsFileChange; // VS service
        private FileSystemEventHandler fileChanged;
        private FileSystemEventHandler fileDeleted;
        private RenamedEventHandler fileRenamed;

        private bool enableRaisingEvents = true;
        private Hashtable files = new Hashtable();

        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceProvider">Vs service provider</param>
        public FileChangeService(Devart.Shell.Vs.IVsServiceProvider serviceProvider)
        {
            vsFileChange = serviceProvider.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx;
        }

        private FileEntry FindFile(string fileName)
        {
            // Keys are stored lower-cased, so "Foo.cs" and "foo.cs" resolve to the same entry.
            return files[fileName.ToLower()] as FileEntry;
        }

        #region IFileChangeService Members

        /// <summary>
        /// Indicates whether the component is enabled.
        /// </summary>
        public bool EnableRaisingEvents
        {
            get { return enableRaisingEvents; }
            set
            {
                enableRaisingEvents = value;
                SetWatching(enableRaisingEvents);
            }
        }

        /// <summary>
        /// Adds the file name to the list of files watched for changes.
        /// </summary>
        /// <param name="fileName">The file name to watch for changes.</param>
        public void AddFile(string fileName)
        {
            // A second AddFile for the same name, in any letter case, keeps the first advise
            // cookie, so one RemoveFile is enough to stop watching.
            if (FindFile(fileName) != null) return; // don't allow duplicates

            uint cookie;
            int result = AdviseFile(fileName, out cookie);
            // The entry is recorded only when AdviseFileChange returns 0 (S_OK); a file whose
            // advise failed is neither watched nor tracked.
            if (result == 0)
              files.Add(fileName.ToLower(), new FileEntry(fileName, cookie));
        }

        /// <summary>
        /// Removes the file from the list of files watched for changes.
        /// </summary>
        /// <param name="fileName">The file name to stop watching.</param>
        public void RemoveFile(string fileName)
        {
            FileEntry item = FindFile(fileName);
            if (item != null)
            {
                // Unadvise while the cookie is still reachable; once the entry is removed the
                // cookie is gone.
                vsFileChange.UnadviseFileChange(item.Cookie);
                files.Remove(fileName.ToLower());
            }
        }

        /// <summary>
        /// Suspends or resumes watching the file with the specified name.
        /// </summary>
        /// <param name="fileName">The file name to ignore or watch again.</param>
        /// <param name="ignore">True to ignore the changes of the file, false to watch them again.</param>
        public void IgnoreFile(string fileName, bool ignore)
        {
            FileEntry item = FindFile(fileName);
            // VS expects an int flag here: 1 suspends notifications for this cookie, 0 resumes
            // them.
            if (item != null) vsFileChange.IgnoreFile(item.Cookie, item.FileName, (ignore) ? 1 : 0);
        }

        /// <summary>
        /// Called when the extension module is unloaded.
        /// </summary>
        public void Unload()
        {
            foreach (FileEntry entry in files.Values)
                vsFileChange.UnadviseFileChange(entry.Cookie);
            files.Clear();
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Registers the file watcher in VS
        /// </summary>
        /// <param name="name">File name</param>
        /// <param name="cookie">Watcher ID</param>
        /// <returns>The operation results code</returns>
        private int AdviseFile([MarshalAs(UnmanagedType.LPWStr)] string name, out uint cookie)
        {
            cookie = 0;
            // Content edits arrive as Size, Time or Attr changes; FilesChanged reports every bit
            // other than Del and Add as a plain change.
            return vsFileChange.AdviseFileChange(name,
                (uint)(_VSFILECHANGEFLAGS.VSFILECHG_Add | _VSFILECHANGEFLAGS.VSFILECHG_Del | _VSFILECHANGEFLAGS.VSFILECHG_Attr | _VSFILECHANGEFLAGS.VSFILECHG_Size | _VSFILECHANGEFLAGS.VSFILECHG_Time),
                (IVsFileChangeEvents)this, out cookie);
        }

        /// <summary>
        /// Resets all the advise IDs in VS
        /// </summary>
        /// <param name="isWatching">If True the watchers are assigned otherwise - removed</param>
        private void SetWatching(bool isWatching)
        {
            // The keys passed on here are the lower-cased names, which FindFile matches again.
            if (isWatching)
            {//enable the file watchers, synchronize the files first
                foreach (string fileName in files.Keys)
                {
                    vsFileChange.SyncFile(fileName);
                    IgnoreFile(fileName, false);
                }
            }
            else
            {//disable the file watchers, synchronize the files
                foreach (string fileName in files.Keys)
                {
                    IgnoreFile(fileName, true);
                    // SyncFile brings the state VS stores for the file up to date, so changes made
                    // while it was ignored are not reported once watching resumes.
                    vsFileChange.SyncFile(fileName);
                }
            }
        }
        #endregion

        /// <summary>
        /// Fires when a file has been changed (only one event).
        /// </summary>
        public event FileSystemEventHandler FileChanged
        {
            add
            {
                FileSystemEventHandler curEvent, prevEvent;
                curEvent = this.fileChanged;
                // Lock-free add: if another thread replaced the delegate between the read and the
                // exchange, CompareExchange returns the newer value and the combine is retried on
                // it.
                do
                {
                    prevEvent = curEvent;
                    FileSystemEventHandler newEvent = (FileSystemEventHandler)Delegate.Combine(prevEvent, value);
                    curEvent = System.Threading.Interlocked.CompareExchange(ref this.fileChanged, newEvent, prevEvent);
                } while (curEvent != prevEvent);
            }
            remove
            {
                FileSystemEventHandler curEvent, prevEvent;
                curEvent = this.fileChanged;
                // Same retry loop as add, using Delegate.Remove.
                do
                {
                    prevEvent = curEvent;
                    FileSystemEventHandler newEvent = (FileSystemEventHandler)Delegate.Remove(prevEvent, value);
                    curEvent = System.Threading.Interlocked.CompareExchange(ref this.fileChanged, newEvent, prevEvent);
                } while (curEvent != prevEvent);
            }
        }

        /// <summary>
        /// Fires when a file has been deleted.
        /// </summary>
        public event FileSystemEventHandler FileDeleted
        {
            add
            {
                FileSystemEventHandler curEvent, prevEvent;
                curEvent = this.fileDeleted;
                do
                {
                    prevEvent = curEvent;
                    FileSystemEventHandler newEvent = (FileSystemEventHandler)Delegate.Combine(prevEvent, value);
                    curEvent = System.Threading.Interlocked.CompareExchange(ref this.fileDeleted, newEvent, prevEvent);
                } while (curEvent != prevEvent);
            }
            remove
            {
                FileSystemEventHandler curEvent, prevEvent;
                curEvent = this.fileDeleted;
                do
                {
                    prevEvent = curEvent;
                    FileSystemEventHandler newEvent = (FileSystemEventHandler)Delegate.Remove(prevEvent, value);
                    curEvent = System.Threading.Interlocked.CompareExchange(ref this.fileDeleted, newEvent, prevEvent);
                } while (curEvent != prevEvent);
            }
        }

        /// <summary>
        /// Fires when a file was renamed.
        /// </summary>
        public event RenamedEventHandler FileRenamed
        {
            add
            {
                RenamedEventHandler curEvent, prevEvent;
                curEvent = this.fileRenamed;
                do
                {
                    prevEvent = curEvent;
                    RenamedEventHandler newEvent = (RenamedEventHandler)Delegate.Combine(prevEvent, value);
                    curEvent = System.Threading.Interlocked.CompareExchange(ref this.fileRenamed, newEvent, prevEvent);
                } while (curEvent != prevEvent);
            }
            remove
            {
                RenamedEventHandler curEvent, prevEvent;
                curEvent = this.fileRenamed;
                do
                {
                    prevEvent = curEvent;
                    RenamedEventHandler newEvent = (RenamedEventHandler)Delegate.Remove(prevEvent, value);
                    curEvent = System.Threading.Interlocked.CompareExchange(ref this.fileRenamed, newEvent, prevEvent);
                } while (curEvent != prevEvent);
            }
        }

        #region IVsFileChangeEvents Members

        public int DirectoryChanged(string directory)
        {
          // Only individual files are advised, so directory notifications are acknowledged and
          // dropped.
          return VSConstants.S_OK;
        }

        public int FilesChanged(
          uint cChanges, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] string[] names, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] uint[] flags)
        {
            // names[i] and flags[i] describe the same file; both arrays hold cChanges items.
            for(int i = 0; i<cChanges; i++)
            {
                string fileName = names[i];
                uint flag = flags[i];
                // Del is tested first, so a deletion wins even if other bits are set in the same
                // flag.
                if ((flag & (uint)_VSFILECHANGEFLAGS.VSFILECHG_Del) != 0)
                {
                    if (fileDeleted != null) fileDeleted(this, new FileSystemEventArgs(WatcherChangeTypes.Deleted,
                      Path.GetDirectoryName(fileName), Path.GetFileName(fileName)));
                }
                else if ((flag & (uint)_VSFILECHANGEFLAGS.VSFILECHG_Add) != 0)
                {
                    // An Add is reported as a rename whose old and new full path are the same
                    // name.
                    if (fileRenamed != null) fileRenamed(this, new RenamedEventArgs(WatcherChangeTypes.Renamed,
                      Path.GetDirectoryName(fileName), fileName, fileName));
                }
                else
                {
                    // With no subscriber the file keeps its cookie and nothing is re-advised.
                    if (fileChanged != null)
                    {
                        FileEntry item = FindFile(fileName);

                        // Unadvise before raising the event, so writes the handler makes to the
                        // file do not come back as new notifications.
                        vsFileChange.UnadviseFileChange(item.Cookie);
                        try
                        {
                            fileChanged(this, new FileSystemEventArgs(WatcherChangeTypes.Changed,
                              Path.GetDirectoryName(fileName), Path.GetFileName(fileName)));
                        }
                        finally
                        {
                          // Runs even if the handler throws, so a file still tracked is advised
                          // again; the fresh cookie replaces the released one.
                          if (FindFile(fileName) == item)
                          {
                              uint cookie;
                              AdviseFile(fileName, out cookie);
                              item.Cookie = cookie;
                          }
                        }
                    }
                }
            }

            // 0 is S_OK.
            return 0;
        }
        #endregion
    }
}
