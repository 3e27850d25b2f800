/*
 * Keeps a per-user cache of the open documents, so that a later session can reopen them. A single
 * lazily created service wraps a DocumentStore and reads settings from the "RestoreDocuments"
 * option group. It runs a WinForms timer that writes a new timestamped doccache folder on each
 * tick and then deletes every other entry in the cache root. Restore loads the newest folder whose
 * cache passes a hash check against cacheHashes. A named mutex keeps a second process from
 * restoring or writing while this one owns it, and the mutex is held until Dispose.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Devart.Shell;
using Devart.Shell.Common;

namespace CommandBarInterop
{
    internal class DocumentRestoreService : IDisposable
    {
        /// <summary>
        /// Created on the first GetInstance call and returned unchanged after that.
        /// </summary>
        private static DocumentRestoreService instance;

        /// <summary>
        /// The "RestoreDocuments" folder under the user data folder; each save adds one doccache
        /// subfolder here.
        /// </summary>
        private readonly string cacheRootDirectory;
        private readonly DocumentStore documentStore;
        private readonly System.Windows.Forms.Timer autoSaveTimer;

        /// <summary>
        /// Null until IsLockedByOtherInstance acquires the named mutex; a non-null value means this
        /// process owns the lock.
        /// </summary>
        private Mutex instanceMutex;
        /// <summary>
        /// Index 0 is the current hash and the only one used for writing; every entry is accepted
        /// when a cache is read.
        /// </summary>
        private readonly int[] cacheHashes;
        /// <summary>
        /// Built from the last segment of the user data folder path, so processes whose folders end
        /// in the same name contend for one lock.
        /// </summary>
        private readonly string mutexName;

        /// <summary>
        /// Set only after Restore has acquired the lock and loaded a cache, which lets
        /// SaveDocuments skip its own lock check.
        /// </summary>
        private bool isRestored;
        private bool isEnabled;

        private DocumentRestoreService()
        {
            this.documentStore = new DocumentStore(ServiceManager.Documents, ServiceManager.Windows);
            string documentCacheDir = ServiceManager.Shell.GetDirectory(ShellDirectoryType.UserDataFolder);
            this.cacheRootDirectory = Path.Combine(documentCacheDir, "RestoreDocuments");
            bool exists = Directory.Exists(this.cacheRootDirectory);
            if (exists == false)
            {
                Directory.CreateDirectory(this.cacheRootDirectory);
            }
            // The one-minute interval is a placeholder; ApplyOptions replaces it and may enable
            // the timer before the Tick handler is attached.
            this.autoSaveTimer = new System.Windows.Forms.Timer
            {
                Enabled = false,
                Interval = 60000
            };
            this.ApplyOptions(ServiceManager.Options.GetOptionGroup("RestoreDocuments"));
            this.autoSaveTimer.Tick += new EventHandler(this.OnAutoSaveTimerTick);
            ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(this.OnOptionsChanged);
            this.mutexName = Path.GetFileName(documentCacheDir) + " RestoreDocuments";
            // The current-format hash must stay first because SaveDocuments writes with
            // cacheHashes[0].
            List<int> hashes = new List<int>(3)
            {
                this.ComputeHash(false)
            };
            this.AddLegacyHashes(hashes);
            this.cacheHashes = hashes.ToArray();
        }

        public void Dispose()
        {
            // A new delegate over the same method and target compares equal to the one added, so
            // this unsubscribes the handler.
            ServiceManager.Options.OptionsChanged -= new EventHandler<OptionsChangedEventArgs>(this.OnOptionsChanged);
            this.autoSaveTimer.Dispose();
            this.documentStore.Dispose();
            this.ReleaseInstanceMutex();
        }

        public static DocumentRestoreService GetInstance()
        {
            DocumentRestoreService result = instance;
            if (result == null)
            {
                result = new DocumentRestoreService();
                instance = result;
            }

            return result;
        }

        public bool GetIsEnabled()
        {
            return this.isEnabled;
        }

        private void SetIsEnabled(bool value)
        {
            this.isEnabled = value;
        }

        public string[] GetOpenDocuments()
        {
            return this.documentStore.IkKW9ovVZl();
        }

        public void Restore()
        {
            try
            {
                // When another process holds the lock, nothing is loaded and isRestored stays
                // false.
                bool isLocked = this.IsLockedByOtherInstance();
                if (isLocked == true)
                {
                    return;
                }

                // Folders are sorted by creation time, newest first, and the first one whose
                // doccache*.xml passes the hash check is loaded.
                var cacheDirectories
                    = Directory.GetDirectories(this.cacheRootDirectory, "doccache*")
                    .OrderByDescending(dir => Directory.GetCreationTimeUtc(dir));
                // The sequence is lazy, so HasValidCache runs on folders newest first and stops at
                // the first match.
                string diskCacheDir
                    = cacheDirectories.FirstOrDefault(dir => this.HasValidCache(dir));
                if (diskCacheDir != null)
                {
                    this.documentStore.yCqWfoDkLu(diskCacheDir);
                }
                else
                {
                    // Fallback for a cache file stored directly in the user data folder; if that
                    // is invalid too, the store gets the root folder itself.
                    string userDataDir = ServiceManager.Shell.GetDirectory(ShellDirectoryType.UserDataFolder);
                    this.documentStore.yCqWfoDkLu(this.HasValidCache(userDataDir) ? userDataDir : this.cacheRootDirectory);
                }

                this.isRestored = true;
            }
            finally
            {
                // Runs in every outcome, including the early return when locked and any exception
                // thrown while loading.
                this.autoSaveTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Returns false once this instance holds the mutex. WaitOne(0) never blocks. An abandoned
        /// mutex is taken over; any other exception while opening or waiting is treated as locked.
        /// </summary>
        private bool IsLockedByOtherInstance()
        {
            // A repeat call after the lock is already held reports unlocked without waiting again.
            if (this.instanceMutex != null)
            {
                return false;
            }

            Mutex mutex = null;
            try
            {
                // The mutex is created without initial ownership, and WaitOne(0) then polls for it
                // without blocking.
                mutex = new Mutex(false, this.mutexName);
                bool owned = mutex.WaitOne(0);
                if (owned)
                {
                    this.instanceMutex = mutex;
                    return false;
                }
            }
            catch (AbandonedMutexException)
            {
                // The previous owner exited without releasing, and the wait still gives this
                // thread ownership, so the mutex is kept.
                this.instanceMutex = mutex;
                return false;
            }
            catch
            {
                // ignored
            }
            finally
            {
                // The handle is closed only when it was not stored, so a kept mutex stays open.
                if (this.instanceMutex == null && mutex != null)
                {
                    mutex.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Only the first doccache*.xml returned is checked; with several matches, which one that
        /// is depends on the enumeration order.
        /// </summary>
        private bool HasValidCache(string directoryPath)
        {
            string[] cacheFiles
                = Directory.GetFiles(directoryPath, "doccache*.xml", SearchOption.TopDirectoryOnly);
            string diskCacheFilePath = cacheFiles.FirstOrDefault();
            return diskCacheFilePath != null && this.documentStore.yTwWRrjCn5(diskCacheFilePath, this.cacheHashes);
        }

        /// <summary>
        /// ReleaseMutex throws unless the calling thread owns the mutex, so this must run on the
        /// thread that acquired it.
        /// </summary>
        private void ReleaseInstanceMutex()
        {
            Mutex mutex = this.instanceMutex;
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Close();
                this.instanceMutex = null;
            }
        }

        /// <summary>
        /// Stops autosave without restarting it, then writes one last snapshot only when the
        /// feature is enabled.
        /// </summary>
        public void Save()
        {
            this.autoSaveTimer.Stop();
            if (this.GetIsEnabled() == true)
            {
                this.SaveDocuments();
            }
        }

        /// <summary>
        /// The timer stays off while settings change and is switched back on only if
        /// RestoreOpenDocuments is true.
        /// </summary>
        private void ApplyOptions(IOptionGroup optsRestore)
        {
            this.autoSaveTimer.Enabled = false;
            this.SetIsEnabled(optsRestore.GetValue<bool>("RestoreOpenDocuments"));
            string restorableFileTypes
                = optsRestore.GetValue<string>("RestorableFileTypes");
            // For example, "a|b" gives ["a","b"], and an empty string gives one empty element.
            string[] fileTypes = restorableFileTypes.Split('|');
            var supportedFileTypes = this.documentStore.IkKW9ovVZl();
            // The store is updated through qNIW5LrVF8 only when the configured list differs from
            // what IkKW9ovVZl returns.
            bool changedSupportedFiles = AreEqual(fileTypes, supportedFileTypes) == false;
            if (changedSupportedFiles == true)
            {
                this.documentStore.qNIW5LrVF8(fileTypes);
            }

            bool showLastActiveDoc = optsRestore.GetValue<bool>("ActivateLastActiveWindow");
            this.documentStore.goHW1WhgxP(showLastActiveDoc);
            int autoSaveIntervalInMinutes = optsRestore.GetValue<int>("AutoSaveInterval");
            // For example, 5 minutes gives 300000 ms; a value below 1 makes Interval throw
            // ArgumentOutOfRangeException.
            this.autoSaveTimer.Interval = autoSaveIntervalInMinutes * 60 * 1000; // minutes to ms
            this.autoSaveTimer.Enabled = this.GetIsEnabled();
        }

        /// <summary>
        /// Comparison is position by position and ordinal, so the same types in a different order
        /// count as different.
        /// </summary>
        private bool AreEqual(string[] left, string[] right)
        {
            bool result;
            if (left.Length == right.Length)
            {
                for (int i = 0; i < left.Length; i++)
                {
                    if (left[i] != right[i])
                    {
                        return false;
                    }
                }

                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// XORs the hashes of the IDE type, ConfigFolderName and build type with a fixed constant.
        /// With includeBv, the product part is first multiplied by the ProductEdition hash, and
        /// overflow wraps in the default unchecked context.
        /// </summary>
        private int ComputeHash(bool includeBv = false)
        {
            IProductInfo productInfo = ServiceManager.Shell.ProductInfo;
            
            int ideHash = ServiceManager.Shell.IdeType.ToString().GetHashCode();
            int productHash = (productInfo.GetString("ConfigFolderName") ?? string.Empty).GetHashCode();
            if (includeBv == true)
            {
                productHash *= (productInfo.GetString("ProductEdition") ?? string.Empty).GetHashCode();
            }

            int buildTypeHash = productInfo.BuildType.ToString().GetHashCode();
            int hash = ideHash ^ productHash ^ buildTypeHash ^ 331865858;
            return hash;
        }

        /// <summary>
        /// Always adds the edition-weighted hash. When the application name contains "Studio", it
        /// also adds two variants with "Studio 2019" and "Studio 2020" substituted. Because * binds
        /// tighter than ^, appNameHash*productHash is computed before the XORs.
        /// </summary>
        private void AddLegacyHashes(List<int> hashes)
        {
            hashes.Add(this.ComputeHash(true));

            if (ServiceManager.Shell.ApplicationName.Contains("Studio") == true)
            {
                IProductInfo productInfo = ServiceManager.Shell.ProductInfo;
                var ideType = ServiceManager.Shell.IdeType;
                int ideHash = ideType.ToString().GetHashCode();
                var productEdition = productInfo.GetString("ProductEdition");
                int productHash = (productEdition ?? string.Empty).GetHashCode();
                int buildTypeHash = productInfo.BuildType.ToString().GetHashCode();
                int appNameHash = ServiceManager.Shell.ApplicationName.Replace("Studio", "Studio 2019").GetHashCode();
                int hash2019
                    = ideHash ^ appNameHash * productHash ^ buildTypeHash ^ 331865858;
                hashes.Add(hash2019);
                appNameHash = ServiceManager.Shell.ApplicationName.Replace("Studio", "Studio 2020").GetHashCode();

                int hash2020 = ideHash ^ appNameHash * productHash ^ buildTypeHash ^ 331865858;
                hashes.Add(hash2020);
            }
        }

        private void OnAutoSaveTimerTick(object s, EventArgs e)
        {
            // Stopping before the save and starting in finally makes the next interval count from
            // the end of the save, even after an exception.
            this.autoSaveTimer.Stop();
            try
            {
                this.SaveDocuments();
            }
            finally
            {
                this.autoSaveTimer.Start();
            }
        }

        private void SaveDocuments()
        {
            if (this.isRestored == false) 
            {
                // Before a successful Restore, a save happens only when the store's KN6W8DHx64
                // returns true and this process can take the lock.
                bool firstTimeInSession = this.documentStore.KN6W8DHx64();
                if (firstTimeInSession == false || this.IsLockedByOtherInstance() == true)
                {
                    return;
                }
            }

            try
            {
                string diskCacheDir;
                // The name has one-second resolution plus the process ID, so a second save in the
                // same second finds the folder already there and is skipped.
                bool saveWasPerformed = this.TryCreateCacheDirectory(out diskCacheDir);
                if (saveWasPerformed == true)
                {
                    this.documentStore.Save(diskCacheDir, this.cacheHashes[0]);

                    // Older caches are removed only after the new one has been written, so a
                    // failed write leaves the previous cache in place.
                    this.DeleteOldCaches(diskCacheDir);
                }
            }

            catch (IOException ex)
            {
                Tracer.WriteException(ex);
            }
        }

        private bool TryCreateCacheDirectory(out string diskCacheDir)
        {
            diskCacheDir = Path.Combine(
                this.cacheRootDirectory, 
                string.Format(
                    "doccache{0:dd_MM_yyyy_HHmmss}@{1}", DateTime.Now, System.Diagnostics.Process.GetCurrentProcess().Id));
            bool isNew = Directory.Exists(diskCacheDir) == false;
            if (isNew == true)
            {
                try
                {
                    Directory.CreateDirectory(diskCacheDir);

                    return true;
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(ex);
                }
            }

            return false;
        }

        private void DeleteOldCaches(string currentDcDir)
        {
            // Every subfolder except the new one is deleted, whatever its name.
            foreach (string dir in Directory.GetDirectories(this.cacheRootDirectory))
            {
                bool isOld = dir != currentDcDir;
                if (isOld == true)
                {
                    try
                    {
                        Directory.Delete(dir, true);
                    }
                    catch (IOException ex)
                    {
                        Tracer.WriteException(ex);
                    }
                }
            }

            // Loose files in the root are removed, and so are doccache*.xml files left directly in
            // the user data folder.
            this.DeleteFiles(Directory.GetFiles(this.cacheRootDirectory));
            this.DeleteFiles(
                Directory.GetFiles(
                    ServiceManager.Shell.GetDirectory(ShellDirectoryType.UserDataFolder), 
                    "doccache*.xml", 
                    SearchOption.TopDirectoryOnly));
        }

        /// <summary>
        /// Each file is attempted separately; an IOException is logged and the loop goes on.
        /// </summary>
        private void DeleteFiles(string[] files)
        {
            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException ex)
                {
                    Tracer.WriteException(ex);
                }
            }
        }

        private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            // Changes to other option groups are ignored.
            if (e.OptionGroupId == "RestoreDocuments")
            {
                this.ApplyOptions(e.OptionGroup);
            }
        }
    }
}
