/*
 * Runs one shared DocumentsCache per process. It names the cache file after the process id,
 * creates the temporary directory for per-document cache files, and saves on a timer whose
 * interval and on/off state come from the RestoreDocuments option group. A named mutex with the
 * cache file's name exists while this process holds it, so Load treats any doccache file whose
 * mutex can be newly created as left by an ended process, restores it and deletes it. Close stops
 * the timer under the same lock the tick uses before disposing the cache.
 */
using System;
using Devart.Shell.Common.Utils;
using System.IO;
using System.Threading;

namespace Devart.Shell {
  internal class DocumentsCacheManager {
    /// <summary>
    /// Created on first access to Instance.
    /// </summary>
    private static DocumentsCacheManager cacheManager;

    private DocumentsCache documentsCache;
    private System.Timers.Timer timer;
    private string cahceFile;
    /// <summary>
    /// Kept only for its name; while this handle is open the named mutex exists, marking this
    /// process's cache file as in use.
    /// </summary>
    private Mutex documentsCacheMutex;
    private Action saveDelegat;
    private bool isDisposed;

    private DocumentsCacheManager() {
      documentsCache = new DocumentsCache(ServiceManager.Documents, ServiceManager.Windows);

      string fileName = string.Format("doccache{0}.xml", System.Diagnostics.Process.GetCurrentProcess().Id);
      cahceFile = Path.Combine(ServiceManager.Shell.ConfigFolder, fileName);
      documentsCache.CacheFilesDirectory = Path.Combine(FileUtils.GetTempFolderPath(true), ServiceManager.Shell.ApplicationName);
      if (!Directory.Exists(documentsCache.CacheFilesDirectory))
        Directory.CreateDirectory(documentsCache.CacheFilesDirectory);

      documentsCacheMutex = new Mutex(false, fileName);

      // One minute, until UpdateOptions applies the configured interval.
      timer = new System.Timers.Timer(1000 * 60);

      UpdateOptions(ServiceManager.Options.GetOptionGroup("RestoreDocuments"));
      timer.Elapsed += timer_Elapsed;

      ServiceManager.Options.OptionsChanged += Options_OptionsChanged;

      saveDelegat = SaveCache;

      ApplicationCode = CreateApplicationCode();
    }

    public static DocumentsCacheManager Instance {
      get {
        if (cacheManager == null)
          cacheManager = new DocumentsCacheManager();
        return cacheManager;
      }
    }

    public int ApplicationCode { get; private set; }

    /// <summary>
    /// The timer's enabled state doubles as the feature switch: Save and Load do nothing while it
    /// is off.
    /// </summary>
    private bool Enabled {
      get { return timer.Enabled; }
      set { timer.Enabled = value; }
    }

    public void Save() {
      if (!Enabled)
        return;
      SaveCache();
    }

    /// <summary>
    /// Scans the config folder for every doccache*.xml file. The timer is off during the restore
    /// and turned back on afterwards.
    /// </summary>
    public void Load() {
      if (!Enabled)
        return;

      timer.Enabled = false;

      try {
        foreach (string filename in Directory.GetFiles(ServiceManager.Shell.ConfigFolder, "doccache*.xml")) {
          Mutex mutex;
          bool result;
          // Creating the mutex reports createdNew only when no running process holds one with that
          // name, so this process's own file and those of other running instances are skipped. The
          // probe is closed at once, since only that flag matters.
          mutex = new Mutex(false, Path.GetFileName(filename), out result);
          mutex.Close();

          if (result) {
            documentsCache.Load(filename, ApplicationCode);
            try {
              // A file that cannot be deleted is left for the next Load to try again.
              File.Delete(filename);
            }
            catch {
            }
          }
        }
      } finally {
        timer.Enabled = true;
      }
    }

    /// <summary>
    /// Setting isDisposed under the timer lock keeps a concurrent tick from queuing another save; a
    /// save already queued sees the flag in SaveCache.
    /// </summary>
    public void Close() {
      //DO NOT! delete cash files here
      //they will be deleted when all new documents are saved
      lock (timer) {
        isDisposed = true;
        Enabled = false;
      }
      documentsCache.Dispose();
    }

    #region Utils

    /// <summary>
    /// Example: RestorableFileTypes sql|txt becomes {sql, txt}. The extensions are assigned only
    /// when they differ in order or content, because that setter rebuilds the tracking map and can
    /// delete cache files. AutoSaveInterval is in minutes.
    /// </summary>
    private void UpdateOptions(IOptionGroup options) {
      timer.Enabled = false;

      string[] oldExtensions = options.GetValue<string>("RestorableFileTypes").Split('|');
      if (!AreArraysEqual(oldExtensions, documentsCache.FileExtensions))
        documentsCache.FileExtensions = oldExtensions;

      documentsCache.ActivateWindow = options.GetValue<bool>("ActivateLastActiveWindow");
      timer.Interval = options.GetValue<int>("AutoSaveInterval") * 60000;
      timer.Enabled = options.GetValue<bool>("RestoreOpenDocuments");
    }

    /// <summary>
    /// Order-sensitive comparison; both arrays must be non-null.
    /// </summary>
    private bool AreArraysEqual(string[] a, string[] b) {
      if (a.Length != b.Length)
        return false;
      for (int i = 0; i < a.Length; i++)
        if (a[i] != b[i])
          return false;
      return true;
    }

    /// <summary>
    /// Load rejects a cache file whose AppCode differs from this value. The multiplication wraps
    /// silently on overflow in the default unchecked context.
    /// </summary>
    private int CreateApplicationCode() {
      // this code is used to make unsable a layout cache file after
      // an user upgrades a shell application to the other IDE version
      // or make some changes in an application properties like Copyright
      IProductInfo info = ServiceManager.Shell.ProductInfo;
      int ideTypeCode = ServiceManager.Shell.IdeType.ToString().GetHashCode();
      int prodNameCode = ServiceManager.Shell.ApplicationName.GetHashCode();
      int copyrightCode = (info.GetString(ProductInfoString.Copyright) ?? string.Empty).GetHashCode();
      int buildTypeCode = info.BuildType.ToString().GetHashCode();
      // refactoring warning - this algorithm is to be kept the same!
      return ideTypeCode ^ (prodNameCode * copyrightCode) ^ buildTypeCode ^ 0x13C7DF02;
    }

    private void SaveCache() {
      if (isDisposed)
        return;
      documentsCache.Save(cahceFile, ApplicationCode);
    }
    #endregion

    #region On...
    /// <summary>
    /// Stops the timer while queuing so the interval restarts after each tick. The save runs
    /// through SaveCache on the synchronizing thread and is queued only when InvokeRequired is
    /// true.
    /// </summary>
    private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
      lock (timer) {
        if (isDisposed)
          return;
        timer.Stop();
        if (ServiceManager.SyncInvoke.InvokeRequired)
          ServiceManager.SyncInvoke.BeginInvoke(saveDelegat, null);
        timer.Start();
      }
    }

    private void Options_OptionsChanged(object sender, OptionsChangedEventArgs e) {
      if (e.OptionGroupId != "RestoreDocuments")
        return;
      UpdateOptions(e.OptionGroup);
    }
    #endregion
  }
}
