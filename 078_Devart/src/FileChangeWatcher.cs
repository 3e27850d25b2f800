/*
 * Tracks files through the Visual Studio file-change service and re-raises its notifications as
 * FileSystemWatcher-style events. Each tracked file is stored in a hashtable under its lower-cased
 * path, together with its advise cookie. AddFile advises and records a file, while RemoveFile and
 * Unload unadvise. FilesChanged maps the service's flag bits to deleted, renamed or changed
 * events. EnableRaisingEvents switches ignoring on or off for every tracked file.
 */
using System.IO;
using System.Collections;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell;
using Devart.Shell.Vs;

internal sealed class FileChangeWatcher : IFileChangeService, IVsFileChangeEvents, IService
{
	IVsFileChangeEx _fileChange;

	#region Events

	private FileSystemEventHandler _fileChanged;
	private FileSystemEventHandler _fileDeleted;
	private RenamedEventHandler _fileRenamed;

	#endregion

	private bool _enableRaisingEvents = true;
	/// <summary>
	/// Keys are lower-cased paths, so "C:\A.txt" and "c:\a.txt" share one entry.
	/// </summary>
	private Hashtable _filesList = new Hashtable();

	public FileChangeWatcher(IVsServiceProvider serviceProvider)
	{
		this._fileChange = serviceProvider.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx;
	}

	private WatchedFile GetFileChangeInfo(string fileName)
	{
		// This returns null for a file that is not tracked.
		return this._filesList[fileName.ToLower()] as WatchedFile;
	}

	#region IFileChangeService Members

	private int Advise(string fileName, out uint cookie)
	{
		cookie = 0;
		// The watch covers add, time, size, delete and attribute changes. The result is an
		// HRESULT, where 0 means success.
		return this._fileChange.AdviseFileChange(fileName, (uint)(_VSFILECHANGEFLAGS.VSFILECHG_Add | _VSFILECHANGEFLAGS.VSFILECHG_Time | _VSFILECHANGEFLAGS.VSFILECHG_Size | _VSFILECHANGEFLAGS.VSFILECHG_Del | _VSFILECHANGEFLAGS.VSFILECHG_Attr), this, out cookie);
	}

	public bool EnableRaisingEvents
	{
		get
		{
			return this._enableRaisingEvents;
		}
		set
		{
			this._enableRaisingEvents = value;
			// Setting the same value again still reruns the update for every file.
			this.UpdateFilesAdvise(this._enableRaisingEvents);
		}
	}

	/// <summary>
	/// When turning events off, each file is ignored and synced; when turning them on, each file is
	/// synced before it stops being ignored, so changes made while ignored are not reported later.
	/// </summary>
	private void UpdateFilesAdvise(bool enable)
	{
		if (enable)
		{
			foreach (string key in this._filesList.Keys)
			{
				this._fileChange.SyncFile(key);
				this.IgnoreFile(key, false);
			}
		}
		else
		{
			foreach (string key in this._filesList.Keys)
			{
				this.IgnoreFile(key, true);
				this._fileChange.SyncFile(key);
			}
		}
	}

	public void AddFile(string fileName)
	{
		// A second add of a tracked path, in any letter case, does nothing.
		if (this.GetFileChangeInfo(fileName) != null)
			return;

		uint cookie;
		// A file is recorded only when advising succeeds; on failure it stays untracked and no
		// error is raised.
		if (this.Advise(fileName, out cookie) == 0)
			this._filesList.Add(fileName.ToLower(), new WatchedFile(fileName, cookie));
	}

	public void RemoveFile(string fileName)
	{
		WatchedFile info = this.GetFileChangeInfo(fileName);
		if (info != null)
		{
			this._fileChange.UnadviseFileChange(info.Cookie);
			this._filesList.Remove(fileName.ToLower());
		}
	}

	public void IgnoreFile(string fileName, bool ignore)
	{
		WatchedFile info = this.GetFileChangeInfo(fileName);
		if (info != null)
			this._fileChange.IgnoreFile(info.Cookie, info.FilePath, ignore ? 1 : 0);
	}

	public void Unload()
	{
		foreach (WatchedFile info in this._filesList.Values)
			this._fileChange.UnadviseFileChange(info.Cookie);
		this._filesList.Clear();
	}

	public event FileSystemEventHandler FileChanged
	{
		add
		{
			this._fileChanged += value;
		}
		remove
		{
			this._fileChanged -= value;
		}
	}

	public event FileSystemEventHandler FileDeleted
	{
		add
		{
			this._fileDeleted += value;
		}
		remove
		{
			this._fileDeleted -= value;
		}
	}

	public event RenamedEventHandler FileRenamed
	{
		add
		{
			this._fileRenamed += value;
		}
		remove
		{
			this._fileRenamed -= value;
		}
	}

	#endregion

	#region IVsFileChangeEvents Members

	/// <summary>
	/// Directory notifications are not reported; 0 means success.
	/// </summary>
	public int DirectoryChanged(string pszDirectory)
	{
		return 0;
	}

	public int FilesChanged(uint cChanges, string[] rgpszFile, uint[] rggrfChange)
	{
		// The two arrays are parallel, so entry i of each describes the same file.
		for (int i = 0; i < cChanges; i++)
		{
			string fileName = rgpszFile[i];
			uint flags = rggrfChange[i];
			// A delete bit wins over any other bits set in the same entry.
			if ((flags & (uint)_VSFILECHANGEFLAGS.VSFILECHG_Del) != 0)
			{
				if ((this._fileDeleted != null))
					this._fileDeleted(this, new FileSystemEventArgs(WatcherChangeTypes.Deleted,
						Path.GetDirectoryName(fileName), Path.GetFileName(fileName)));
			}
			else
			{
				// An add is reported as a rename whose old and new names are both the reported
				// path.
				if ((flags & (uint)_VSFILECHANGEFLAGS.VSFILECHG_Add) != 0)
				{
					if ((this._fileRenamed != null))
						this._fileRenamed(this, new RenamedEventArgs(WatcherChangeTypes.Renamed,
							Path.GetDirectoryName(fileName), fileName, fileName));
				}
				else
				{
					if ((this._fileChanged != null))
					{
						// The subscription is dropped while handlers run, so a handler writing the
						// file does not trigger this event again; the finally block re-advises a file
						// still tracked and stores the new cookie even if a handler throws.
						WatchedFile info = this.GetFileChangeInfo(fileName);
						this._fileChange.UnadviseFileChange(info.Cookie);
						try
						{
							this._fileChanged(this, new FileSystemEventArgs(WatcherChangeTypes.Changed,
								Path.GetDirectoryName(fileName), Path.GetFileName(fileName)));
						}
						finally
						{
							// If a handler removed the file, or removed and re-added it, the entry
							// differs and no new advise is made here. A re-added file already has
							// its own cookie.
							if (this.GetFileChangeInfo(fileName) == info)
							{
								uint newCookie;
								this.Advise(fileName, out newCookie);
								info.Cookie = newCookie;
							}
						}
					}
				}
			}
		}
		return 0;
	}

	#endregion

	#region Nested type: WatchedFile

	/// <summary>
	/// Holds the path as first given, in its original case, plus the current advise cookie.
	/// </summary>
	private class WatchedFile
	{
		public WatchedFile(string fileName, uint cookie)
		{
			this.FilePath = fileName;
			this.Cookie = cookie;
		}

		public string FilePath;
		public uint Cookie;
	}

	#endregion
}
