/*
 * Keeps an editor session restorable. A singleton owns a DocumentsCache and saves its index of
 * open documents to a per-process XML file, both on a timer and in Close. RestoreDocuments reopens
 * documents from index files whose owning process no longer holds the named mutex. Options in the
 * "RestoreDocuments" group set the timer interval, the file-type filter and whether saving happens
 * at all, and they are applied again whenever that group changes. Each index file carries an
 * application code, and Load accepts only files whose code appears in appCodes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.Versioning;
using Devart.Shell;

namespace Devart.Shell.Studio
{
    internal class DocumentRestoreManager
    {
        /// <summary>
        /// Created on first access to Instance and then reused for the rest of the process.
        /// </summary>
        private static DocumentRestoreManager instance;
        private readonly DocumentsCache cache;
        private readonly Timer timer;
        private readonly string cacheFileName;
        private readonly System.Threading.Mutex cacheMutex;
        /// <summary>
        /// Index 0 is this build's own code, which Save and Close write into the index. The other
        /// entries are extra codes that Load also accepts.
        /// </summary>
        private readonly int[] appCodes;
        private bool restoreOpenDocuments;

        /// <summary>
        /// Order matters here. The timer must exist before ApplyOptions sets its interval and
        /// enabled state, and the cache directory is created first so later saves have somewhere to
        /// write.
        /// </summary>
        private DocumentRestoreManager()
        {
            cache = new DocumentsCache(ServiceManager.Documents, ServiceManager.Windows);
            // The process id makes the name unique for each running instance; for example, process
            // 4120 gets "doccache4120.xml". The same string names the mutex, so RestoreDocuments
            // can match a file to its owner.
            string fileName = string.Format("doccache{0}.xml", Process.GetCurrentProcess().Id);
            // Held while this instance runs so other instances leave its cache file alone.
            cacheMutex = new System.Threading.Mutex(false, fileName);

            cacheFileName = global::System.IO.Path.Combine(ServiceManager.Shell.GetDirectory(ShellDirectoryType.User), fileName);
            cache.CacheDirectory = global::System.IO.Path.Combine(ServiceManager.Shell.GetDirectory(ShellDirectoryType.User), "RestoreDocuments");

            if (!global::System.IO.Directory.Exists(cache.CacheDirectory))
            {
                global::System.IO.Directory.CreateDirectory(cache.CacheDirectory);
            }

            // Starts disabled with a one-minute interval; ApplyOptions then replaces both from the
            // saved options.
            timer = new Timer() { Enabled = false, Interval = 60 * 1000 };
            ApplyOptions(ServiceManager.Options.GetOptionGroup("RestoreDocuments"));
            timer.Tick += new EventHandler(OnTimerTick);
            ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(OnOptionsChanged);

            List<int> codes = new List<int> { GetAppCode() };
            AddCompatibleAppCodes(codes);
            appCodes = codes.ToArray();
        }

        /// <summary>
        /// The constructor subscribes to option changes and document events, so nothing is tracked
        /// until something first reads this property.
        /// </summary>
        public static DocumentRestoreManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DocumentRestoreManager();
                }
                return instance;
            }
        }

        public bool RestoreOpenDocuments
        {
            get
            {
                return restoreOpenDocuments;
            }
            private set
            {
                restoreOpenDocuments = value;
            }
        }
        public string[] RestorableFileTypes
        {
            get
            {
                return cache.RestorableFileTypes;
            }
        }

        /// <summary>
        /// Scans the user directory for every doccache*.xml index, including files left by
        /// processes that exited without deleting theirs.
        /// </summary>
        public void RestoreDocuments()
        {
            try
            {
                foreach (string file in global::System.IO.Directory.GetFiles(ServiceManager.Shell.GetDirectory(ShellDirectoryType.User), "doccache*.xml"))
                {
                    bool createdNew;
                    // Creating the mutex by the file's name reports createdNew only when no live
                    // process holds it, so the file's owner is gone. The handle is closed straight
                    // away because it only serves as a probe. This instance's own file never
                    // qualifies, since its constructor holds that mutex.
                    new System.Threading.Mutex(false, global::System.IO.Path.GetFileName(file), out createdNew).Close();
                    if (createdNew)
                    {
                        // Load traces and skips an index whose AppCode matches none of appCodes.
                        cache.Load(file, appCodes);
                        try
                        {
                            // The file is deleted after loading so a later start does not restore
                            // the same documents again. A failed delete is ignored.
                            global::System.IO.File.Delete(file);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            finally
            {
                // Autosave is switched on even when the scan throws, so the session keeps being
                // saved.
                timer.Enabled = true;
            }
        }
        /// <summary>
        /// The timer stops before the final save so a tick cannot write the same file at the same
        /// moment. The mutex is released last.
        /// </summary>
        public void Close()
        {
            timer.Stop();
            if (RestoreOpenDocuments)
            {
                cache.Save(cacheFileName, appCodes[0]);
            }
            cache.Dispose();
            cacheMutex.Close();
        }

        /// <summary>
        /// The timer is off while settings change and comes back on only when restoring is enabled,
        /// so turning the option off also stops autosave.
        /// </summary>
        private void ApplyOptions(IOptionGroup options)
        {
            timer.Enabled = false;

            RestoreOpenDocuments = options.GetValue<bool>("RestoreOpenDocuments");

            // The option is a '|'-separated list of extensions without the dot; for example,
            // "sql|txt" becomes ["sql", "txt"].
            string[] fileTypes = options.GetValue<string>("RestorableFileTypes").Split(new char[] { '|' });

            // Assigning RestorableFileTypes rebuilds every registration and may delete cache
            // files, so the assignment happens only when the list differs.
            if (!AreEqual(fileTypes, cache.RestorableFileTypes))
            {
                cache.RestorableFileTypes = fileTypes;
            }

            cache.ActivateLastActiveWindow = options.GetValue<bool>("ActivateLastActiveWindow");
            // The option is in minutes: 5 gives 5 * 60 * 1000 = 300000 ms.
            timer.Interval = options.GetValue<int>("AutoSaveInterval") * 60 * 1000;
            timer.Enabled = RestoreOpenDocuments;
        }
        /// <summary>
        /// The comparison is order-sensitive, so the same extensions in another order count as
        /// different and trigger a rebuild.
        /// </summary>
        private bool AreEqual(string[] first, string[] second)
        {
            if (first.Length == second.Length)
            {
                for (int i = 0; i < first.Length; i++)
                {
                    if (first[i] != second[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Builds an integer for this product build from the hashes of the IDE type, product name,
        /// version and build type. A missing name or version is hashed as an empty string.
        /// </summary>
        private int GetAppCode()
        {
            IProductInfo _productInfo = ServiceManager.Shell.ProductInfo;
            int ideTypeHashCode = ServiceManager.Shell.IdeType.ToString().GetHashCode();
            int productNameHashCode = (_productInfo.GetString(ProductInfoString.ProductName) ?? string.Empty).GetHashCode();

            int versionHashCode = (_productInfo.GetString(ProductInfoString.Version) ?? string.Empty).GetHashCode();
            int buildTypeHashCode = _productInfo.BuildType.ToString().GetHashCode();

            // The name and version hashes are multiplied, then XORed with the other hashes and a
            // fixed constant. Unless overflow checking is enabled, the product wraps on overflow.
            return ideTypeHashCode ^ (productNameHashCode * versionHashCode) ^ buildTypeHashCode ^ 0x13C7DF02;
        }
        /// <summary>
        /// Runs only when the application name contains "Studio", and adds two more codes so that
        /// index files carrying them load here.
        /// </summary>
        private void AddCompatibleAppCodes(List<int> codes)
        {
            if (ServiceManager.Shell.ApplicationName.Contains("Studio"))
            {
                IProductInfo _productInfo = ServiceManager.Shell.ProductInfo;
                int hashCode3 = ServiceManager.Shell.IdeType.ToString().GetHashCode();
                int valHashCode = (_productInfo.GetString(ProductInfoString.Version) ?? string.Empty).GetHashCode();
                int buildTypeHashCode = _productInfo.BuildType.ToString().GetHashCode();
                // Unlike GetAppCode, this uses the application name with "Studio" replaced by
                // "Studio 2019" (and then "Studio 2020") in place of the product name. The IDE
                // type, version and build type are this build's own.
                int hashCode4 = ServiceManager.Shell.ApplicationName.Replace("Studio", "Studio 2019").GetHashCode();

                codes.Add(hashCode3 ^ (hashCode4 * valHashCode) ^ buildTypeHashCode ^ 0x13C7DF02);

                hashCode4 = ServiceManager.Shell.ApplicationName.Replace("Studio", "Studio 2020").GetHashCode();

                codes.Add(hashCode3 ^ (hashCode4 * valHashCode) ^ buildTypeHashCode ^ 0x13C7DF02);
            }
        }
        /// <summary>
        /// Stopping first keeps ticks from queueing behind a slow save, and the restart in finally
        /// keeps autosave running afterwards.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            timer.Stop();

            try
            {
                cache.Save(cacheFileName, appCodes[0]);
            }
            finally
            {
                timer.Start();
            }
        }
        /// <summary>
        /// Only changes to the "RestoreDocuments" group reach ApplyOptions.
        /// </summary>
        private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroupId == "RestoreDocuments")
            {
                ApplyOptions(e.OptionGroup as IOptionGroup);
            }
        }
    }
}
