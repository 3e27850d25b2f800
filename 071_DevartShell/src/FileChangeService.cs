/*
 * Watches individual files for change, delete and rename, and forwards those notifications through
 * its own public events on a synchronizing object. AddFile creates one FileSystemWatcher per file.
 * It watches the file's directory with the file name as filter and stores the watcher in a
 * Hashtable keyed by FileInfo; keys are compared by full path, ignoring case. While
 * EnableRaisingEvents is false, incoming notifications are stored in a SortedList keyed by full
 * path, so only the latest one per path is kept. Setting it back to true replays those stored
 * notifications in key order. FireEvent posts the public event through the synchronizing object
 * with BeginInvoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;

using Devart.Shell;

namespace Devart.Shell
{
	#region FileEvent

	/// <summary>
	/// Holds one notification held back while raising is off: the sender, the public event delegate
	/// to call, and its arguments.
	/// </summary>
	internal class FileEvent
	{
		public FileEvent(object watcher, Delegate method, EventArgs fileEventArgs)
		{
			// method may be null, since an event with no subscribers is a null delegate; FireEvent
			// skips the call in that case.
			if (watcher == null || fileEventArgs == null)
				throw new ArgumentException("Arguments is wrong");

			this.watcher		 = watcher;
			this.method			 = method;
			this.fileEventArgs	 = fileEventArgs;
		}

		#region Properties

		public object Watcher
		{
			get { return this.watcher; }
		}

		public Delegate Method
		{
			get { return this.method; }
		}

		public EventArgs FileEventArgs
		{
			get { return this.fileEventArgs; }
		}
		
		#endregion

		#region Fileds declaration

		private object watcher;

		private EventArgs fileEventArgs;

		private Delegate method;

		#endregion
	}

	#endregion

	public class FileChangeService : IFileChangeService
	{
		#region FileChangeService

		#region Fileds declaration

		/// <summary>
		/// Copied into each new watcher; keeps its default of false unless assigned.
		/// </summary>
		private bool includeSubdirectories;

		/// <summary>
		/// Assigned as every watcher's SynchronizingObject and used again by FireEvent to post the
		/// public events.
		/// </summary>
		private ISynchronizeInvokeEx syncInvoke;

		#endregion

		public FileChangeService(ISynchronizeInvokeEx syncInvoke)
		{
            this.syncInvoke = syncInvoke;
		}

        #region Properties

        private bool enableRaisingEvents = true;

        /// <summary>
        /// Setting the current value does nothing. A real change goes through
        /// SetEnableRaisingEvents.
        /// </summary>
        public bool EnableRaisingEvents
        {
            get
            {
                return this.enableRaisingEvents;
            }

            set
            {
                if (value == this.enableRaisingEvents)
                    return;

                SetEnableRaisingEvents(value);
            }
        }

        #endregion

        public void AddFile(string fileName)
        {
            if (fileName == null || fileName.Equals(String.Empty))
                return;

            lock (this.watchers.SyncRoot)
            {
                // The lowered name becomes the stored key. A file already present under any casing
                // returns early, so each path has at most one watcher.
                FileInfo fileInfo = GetFileInfoInstance(fileName.ToLower());
                
                foreach (FileInfo info in this.watchers.Keys)
                    if (this.EqualsFileInfo(fileInfo, info))
                        return;

                // A null watcher, meaning the path or filter was rejected, is silently not
                // registered.
                FileSystemWatcher watcher = GetWatcherInstance(fileInfo.DirectoryName, fileInfo.Name);

                if (watcher != null)
                    this.watchers.Add(fileInfo, watcher); 
            }
        }
     
        /// <summary>
        /// The loop restarts its scan after each removal, because a Hashtable cannot be changed
        /// while its keys are being enumerated. It ends when a full pass finds no match.
        /// </summary>
        public void RemoveFile(string fileName) 
        {
            if (fileName == null || fileName.Equals(String.Empty))
                return;

            lock (this.watchers.SyncRoot)
            {
                try
                {
                    FileInfo fileInfo = GetFileInfoInstance(fileName);

                    bool shouldContinue = true;
                    while (shouldContinue)
                    {
                        FileInfo matchedKey = null;
                        shouldContinue = false;
                        foreach (FileInfo info in this.watchers.Keys)
                        {
                            if (this.EqualsFileInfo(fileInfo, info))
                            {
                                matchedKey = info;
                                shouldContinue = true;
                                break;
                            }
                        }

                        if (matchedKey != null)
                        {
                            // Raising is switched off before Dispose, so no further callbacks
                            // reach this service from the removed watcher.
                            FileSystemWatcher currentWatcher = (FileSystemWatcher)this.watchers[matchedKey];
                            currentWatcher.EnableRaisingEvents = false;
                            currentWatcher.Dispose();
                            this.watchers.Remove(matchedKey);
                        }
                    }

                }
                catch (InvalidCastException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Pauses or resumes one file's watcher without removing it. Notifications for that file
        /// are dropped while ignored, not stored.
        /// </summary>
        public void IgnoreFile(string fileName, bool ignore)
        {
            if (fileName == null || fileName.Equals(String.Empty))
                return;

            try
            {
                FileInfo fileInfo = GetFileInfoInstance(fileName);
                lock (this.watchers.SyncRoot)
                foreach (FileInfo info in this.watchers.Keys)
                    if (this.EqualsFileInfo(fileInfo, info))
                    {
                        FileSystemWatcher currentWatcher = (FileSystemWatcher)this.watchers[info];
                        if (currentWatcher != null)
                            currentWatcher.EnableRaisingEvents = !ignore;
                    }
            }
            catch (InvalidCastException)
            {
            }
        }

        #region Private methods

        private FileSystemWatcher GetWatcherInstance(string path, string filter)
        {
            FileSystemWatcher watcher = null;

            try
            {
                // The constructor already sets path and filter. An invalid or missing directory
                // throws ArgumentException, which is caught below, so null is returned.
                watcher = new FileSystemWatcher(path, filter);

                watcher.SynchronizingObject = this.syncInvoke;
                watcher.IncludeSubdirectories = this.includeSubdirectories;               
                watcher.Filter = filter;
                watcher.Path = path;
                watcher.NotifyFilter = this.notifyFilter;
                // Raising is enabled before the handlers are attached.
                watcher.EnableRaisingEvents = true;

                watcher.Changed += new FileSystemEventHandler(this.OnFileChanged);
                watcher.Deleted += new FileSystemEventHandler(this.OnFileDeleted);
                watcher.Renamed += new RenamedEventHandler(this.OnFileRenamed);
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
			}

			return watcher;
		}

		private void SetEnableRaisingEvents(bool enableRaisingEvents)
		{
			lock (this.watchers.SyncRoot)
			{
				this.enableRaisingEvents = enableRaisingEvents;

				// Turning raising on flushes the backlog while still holding the watchers lock.
				if (enableRaisingEvents)
					FireStoredEvents();
			}
		}

		/// <summary>
		/// Every argument or path error from the FileInfo constructor is wrapped in
		/// MessageException. Access and security errors also carry the file name.
		/// </summary>
		private FileInfo GetFileInfoInstance(string fileName)
		{
			try
			{
				return new FileInfo(fileName);
			}
			catch (ArgumentNullException exception)
			{
				throw new MessageException(ErrorsRes.InvalidFileName, exception);
			}
			catch (ArgumentException exception)
			{
                throw new MessageException(ErrorsRes.InvalidFileName, exception);
			}
			catch (PathTooLongException exception)
			{
				throw new MessageException(ErrorsRes.InvalidFileName, exception);
			}
			catch (NotSupportedException exception)
			{
				throw new MessageException(ErrorsRes.InvalidFileName, exception);
			}
			catch (UnauthorizedAccessException exception)
			{
                throw new MessageException(String.Format(CultureInfo.CurrentCulture, ErrorsRes.AccessDenied,
                    fileName), exception);
			}
			catch (System.Security.SecurityException exception)
			{
                throw new MessageException(String.Format(CultureInfo.CurrentCulture, ErrorsRes.AccessDenied,
                    fileName), exception);
			}
		}

		private bool EqualsFileInfo(FileInfo file1, FileInfo file2)
		{
			if (file1 == null || file2 == null)
				return false;

			// The final argument ignores case, matching the lowered keys stored by AddFile.
			return string.Compare(file1.FullName, file2.FullName, true) == 0;		
		}

		#endregion
		#endregion

		#region Store and fire events region

		private void FireStoredEvents()
		{
			lock(this.changes.SyncRoot)
			{
				try
				{
					// Entries fire in SortedList key order, which is the order of their full
					// paths, not arrival order. The list is cleared only after all of them have
					// been posted.
					for (int i = 0; i < this.changes.Count; i++)
					{
						FileEvent fileEvent = (FileEvent)this.changes.GetByIndex(i);
						if (fileEvent != null)
							this.FireEvent(fileEvent.Method, fileEvent.Watcher, fileEvent.FileEventArgs);
					}

					this.changes.Clear();
				}
				catch (InvalidCastException)
				{
				}
				catch (NullReferenceException)
				{
				}
			}
		}

		/// <summary>
		/// The Synchronized attribute locks on this instance for the whole method, in addition to
		/// the changes lock inside it.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void StoreEvent(object watcher, Delegate method, EventArgs fileEventArgs)
		{
			if (watcher == null)
				return;

			// The key is the affected full path, so repeated notifications for one path share one
			// slot.
			string key = string.Empty;

			if (fileEventArgs is FileSystemEventArgs)
				key = ((FileSystemEventArgs)fileEventArgs).FullPath;
			else if (fileEventArgs is RenamedEventArgs)
				key = ((RenamedEventArgs)fileEventArgs).FullPath;

			if (fileEventArgs.Equals(string.Empty))
				return;

			lock(this.changes.SyncRoot)
			{
				try
				{
					// The earlier entry for this path is removed first, because SortedList.Add
					// throws on a duplicate key; the newest notification wins.
					if (fileEventArgs is FileSystemEventArgs)
						this.changes.Remove(key);

					this.changes.Add(key, new FileEvent(watcher, method, fileEventArgs));
				}
				catch (ArgumentNullException)
				{
				}
				catch (NotSupportedException)
				{
				}
				catch (ArgumentException)
				{
				}
			}
		}

		private void FireEvent(Delegate dlg, params object[] pList)
		{
			// pList is (sender, e), so index 1 is the event arguments.
			FileSystemEventArgs fileSystemArgs = pList[1] as FileSystemEventArgs;

			lock(this.fileEventsToFire.SyncRoot)
			{
				// A notification is dropped if another one for the same full path is currently
				// being posted.
				foreach (object fileEventArgs in this.fileEventsToFire)
				{
					if (((FileSystemEventArgs)fileEventArgs).FullPath.Equals(fileSystemArgs.FullPath))
						return;
				}
			}

			lock(this.fileEventsToFire.SyncRoot)
			{
				this.fileEventsToFire.Add(fileSystemArgs);
			}

			// The post is skipped when there are no subscribers or the synchronizing object is
			// gone or disposed.
			if (dlg != null && this.syncInvoke != null && !this.syncInvoke.IsDisposed)
				this.syncInvoke.BeginInvoke(dlg, pList);
					
			// BeginInvoke only queues the call, so the path leaves the in-progress list as soon as
			// posting returns.
			lock(this.fileEventsToFire.SyncRoot)
			{
				this.fileEventsToFire.Remove(fileSystemArgs);
			}
		}
		#endregion

		#region Events handler

		/// <summary>
		/// Watchers report file name changes, writes and creation-time changes.
		/// </summary>
		private NotifyFilters notifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.CreationTime;
		private string path = string.Empty;

		/// <summary>
		/// Maps each FileInfo key to its FileSystemWatcher; its SyncRoot guards add, remove,
		/// ignore, unload and the raising switch.
		/// </summary>
		private Hashtable watchers = new Hashtable();
		/// <summary>
		/// Backlog of FileEvent entries keyed by full path, filled only while raising is off.
		/// </summary>
		private SortedList changes = new SortedList();

		/// <summary>
		/// Argument objects currently being posted by FireEvent.
		/// </summary>
		private ArrayList fileEventsToFire = new ArrayList();

		#region Private event handlers

		/// <summary>
		/// Each handler either forwards at once or stores the notification, depending on the
		/// current EnableRaisingEvents value.
		/// </summary>
		private void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			if (this.enableRaisingEvents)
				this.FireEvent(FileChanged, sender, e);
			else
				StoreEvent(sender, FileChanged, e);
		}

		private void OnFileDeleted(object sender, FileSystemEventArgs e)
		{
			if (this.enableRaisingEvents)
				this.FireEvent(this.FileDeleted, sender, e);
			else
				StoreEvent(sender, FileDeleted, e);
		}

		private void OnFileRenamed(object sender, RenamedEventArgs e)
		{
			if (this.enableRaisingEvents)
				this.FireEvent(this.FileRenamed, sender, e);
			else
				StoreEvent(sender, FileRenamed, e);
		}
		#endregion

		#endregion

		#region Events

		public event FileSystemEventHandler FileChanged;
		public event FileSystemEventHandler FileDeleted;
		public event RenamedEventHandler FileRenamed;

		#endregion
		#region IService Members

		/// <summary>
		/// Every watcher is switched off and disposed, then the table is emptied. The backlog of
		/// stored notifications is left as it is.
		/// </summary>
		public void Unload()
		{
			lock (this.watchers.SyncRoot)
			{
				foreach (FileSystemWatcher watcher in this.watchers.Values)
				{
					watcher.EnableRaisingEvents = false;
					watcher.Dispose();
				}

				this.watchers.Clear();
			}
		}

		#endregion
	}
}
