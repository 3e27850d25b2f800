/*
 * Tracks individual files through the Visual Studio file change service and turns its callbacks
 * into FileSystemWatcher-style events. AddFile registers each file and stores its advise cookie in
 * a table keyed by lower-cased path. RemoveFile, IgnoreFile and Unload use that cookie to unadvise
 * or pause notifications. EnableRaisingEvents switches ignoring on or off for every tracked file,
 * and FilesChanged maps each reported change's flags to a deleted, renamed or changed event.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using SolutionEvents = EnvDTE.SolutionEvents;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs {
  internal sealed class VsFileChangeService : IFileChangeService, IVsFileChangeEvents, IService {
    /// <summary>
    /// Null if the provider has no such service or it is not IVsFileChangeEx.
    /// </summary>
    private IVsFileChangeEx fileChanges;
    private FileSystemEventHandler onFileChanged;
    private FileSystemEventHandler onFileDeleted;
    private RenamedEventHandler onFileRenamed;
    private bool eventsEnabled = true;

    /// <summary>
    /// Maps each lower-cased file name to its TrackFile; lookups lower-case too, so paths that
    /// differ only in case share one entry.
    /// </summary>
    private Hashtable files = new Hashtable();

    public VsFileChangeService(IVsServiceProvider serviceProvider) {
      fileChanges = serviceProvider.GetService(typeof(SVsFileChangeEx)) as IVsFileChangeEx;
    }

    /// <summary>
    /// Returns null for a file that is not tracked.
    /// </summary>
    private TrackFile GetFile(string fileName) {
      return files[fileName.ToLower()] as TrackFile;
    }

    #region IFileChangeService

    #region IFileChangeService implementation
    public bool EnableRaisingEvents {
      get {
        return eventsEnabled;
      }
      set {
        eventsEnabled = value;
        OnEnabledRaisingEventsChanged(eventsEnabled);
      }
    }

    /// <summary>
    /// A file already tracked is skipped. If advising fails, the file is not added, and later calls
    /// treat it as unknown.
    /// </summary>
    public void AddFile(string fileName) {
      if (GetFile(fileName) != null)
        return;
      uint cookie = 0;
      int res = fileChanges.AdviseFileChange(fileName, (uint)(_VSFILECHANGEFLAGS.VSFILECHG_Attr |
                                            _VSFILECHANGEFLAGS.VSFILECHG_Add |
                                            _VSFILECHANGEFLAGS.VSFILECHG_Del |
                                            _VSFILECHANGEFLAGS.VSFILECHG_Size |
                                            _VSFILECHANGEFLAGS.VSFILECHG_Time), this, out cookie);
      if (res != VSConstants.S_OK)
        return;
      TrackFile file = new TrackFile(fileName, cookie);
      files.Add(fileName.ToLower(), file);
    }

    public void RemoveFile(string fileName) {
      TrackFile file = GetFile(fileName);
      if (file == null)
        return;
      fileChanges.UnadviseFileChange(file.Cookie);
      files.Remove(fileName.ToLower());
    }

    public void IgnoreFile(string fileName, bool ignore) {
      TrackFile file = GetFile(fileName);
      if (file == null)
        return;
      // Passes the name as first added, not the lower-cased key.
      fileChanges.IgnoreFile(file.Cookie, file.FileName, ignore ? 1 : 0);
    }

    /// <summary>
    /// Leaves no files tracked; the eventsEnabled flag keeps its value.
    /// </summary>
    public void Unload() {
      foreach (TrackFile file in files.Values) {
        fileChanges.UnadviseFileChange(file.Cookie);
      }
      files.Clear();
    }
    #endregion IFileChangeService implementation

    /// <summary>
    /// Iterates the table's keys, so the names passed on are lower-cased, and IgnoreFile looks each
    /// one up again.
    /// </summary>
    private void OnEnabledRaisingEventsChanged(bool eventsEnabled) {
      if (eventsEnabled) {
        foreach (string fileName in files.Keys) {
          // Each file is synced before ignoring is lifted so changes made while events were off
          // are not reported later.
          fileChanges.SyncFile(fileName);
          IgnoreFile(fileName, false);
        }
      }
      else {
        foreach (string fileName in files.Keys) {
          IgnoreFile(fileName, true);
        }
      }
    }

    #region Events
    public event FileSystemEventHandler FileChanged {
      // Synchronized locks the instance, so concurrent subscribe and unsubscribe calls do not lose
      // handlers.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        onFileChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        onFileChanged -= value;
      }
    }

    public event FileSystemEventHandler FileDeleted {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        onFileDeleted += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        onFileDeleted -= value;
      }
    }

    public event RenamedEventHandler FileRenamed {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        onFileRenamed += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        onFileRenamed -= value;
      }
    }
    #endregion Events

    #endregion IFileChangeService

    #region IVsFileChangeEvents Members

    /// <summary>
    /// Directory changes are acknowledged with S_OK and raise nothing.
    /// </summary>
    public int DirectoryChanged(string pszDirectory) {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// The flags are checked in priority order: delete wins over add, and add wins over everything
    /// else. A change carrying only the attribute flag raises nothing. An add is reported as a
    /// rename whose old and new names are both the full path.
    /// </summary>
    public int FilesChanged(uint cChanges, string[] rgpszFile, uint[] rggrfChange) {
      for (int i = 0; i < cChanges; i++) {
        string file = rgpszFile[i];
        uint attrs = rggrfChange[i];

        if ((attrs & (uint)_VSFILECHANGEFLAGS.VSFILECHG_Del) != 0) {
          if (onFileDeleted != null)
            onFileDeleted(this, new FileSystemEventArgs(WatcherChangeTypes.Deleted, Path.GetDirectoryName(file), Path.GetFileName(file)));
        }
        else if ((attrs & (uint)_VSFILECHANGEFLAGS.VSFILECHG_Add) != 0) {
          if (onFileRenamed != null)
            onFileRenamed(this, new RenamedEventArgs(WatcherChangeTypes.Renamed, Path.GetDirectoryName(file), file, file));
        }
        else if (attrs != (uint)_VSFILECHANGEFLAGS.VSFILECHG_Attr) {
          if (onFileChanged != null)
            onFileChanged(this, new FileSystemEventArgs(WatcherChangeTypes.Changed, Path.GetDirectoryName(file), Path.GetFileName(file)));
        }
      }
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Pairs the name as passed to AddFile with the cookie needed to unadvise or ignore that file.
    /// </summary>
    private class TrackFile {
      public string FileName;
      public uint Cookie;

      public TrackFile(string fileName, uint cookie) {
        this.FileName = fileName;
        this.Cookie = cookie;
      }
    }
    #endregion

  }
}
