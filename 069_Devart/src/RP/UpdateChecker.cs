/*
 * Checks for and downloads product updates. isChecking and isDownloading are static, so they are
 * shared by all instances and IsBusy sees work started by any of them. CheckUpdatesIfDue runs a
 * silent check either when the shell reports "checkupdateonstart" or once the check interval has
 * passed since the stored LastCheckUpdates date. CheckUpdates records that date, awaits the check,
 * packs the result into an fb and raises CheckCompleted. DownloadUpdateAsync deletes any old file,
 * downloads through Jbj while relaying progress through DownloadProgressChanged, and returns an
 * hbI built from the path and version.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Studio.CheckUpdate;
using Ionic.Zip;

namespace RP
{
    class UpdateChecker
    {
        static bool isChecking;
        static bool isDownloading;
        private UpdateOptionGroup options;
        public event EventHandler<UpdateDownloadProgressEventArgs> DownloadProgressChanged;
        public event EventHandler<fb> CheckCompleted;
public UpdateChecker()
{
// The options are loaded once per instance and are used to read and save LastCheckUpdates.
options = UpdateOptionGroup.LoadUpdateOptions();
}
        public bool IsBusy
        {
            get
            {
                return isChecking || isDownloading;
            }
        }
        
public void CheckUpdatesIfDue(IProductInfo productInfo)
{
if (((ShellBase)ServiceManager.Shell).P3K().z3v("checkupdateonstart") != null)
{
CheckUpdates(productInfo, true);
return;
}
// A missing or unparsable date leaves the flag true, so a check runs.
bool flag = true;
string text = (string)this.options.GetValue("LastCheckUpdates");
if (!string.IsNullOrEmpty(text))
{
DateTime? dateTime;
dateTime = default;
try
{
dateTime = new DateTime?(DateTime.Parse(text));
}
catch (FormatException)
{
}
if (dateTime != null)
{
// A beta build waits 3 days and any other build waits 7. For example, a last check 5 days ago
// skips a release build but checks a beta.
if (System.DateTime.Now - dateTime.Value < System.TimeSpan.FromDays((double)((productInfo.BuildType == BuildType.Beta) ? 3L : 7L)))
{
flag = false;
}
}
}
if (flag)
{
CheckUpdates(productInfo, true);
}
}
        public async void CheckUpdates(IProductInfo productInfo, bool silent)
        {
            isChecking = true;
            try
            {
                CheckUpdateResult data = null;
                Exception error = null;
                // The date is saved before the check runs, so even a failed check postpones the
                // next automatic one. Only the date is stored, so it parses back as midnight of
                // that day.
                this.options.SetValue("LastCheckUpdates", System.DateTime.Now.ToShortDateString());
                UpdateOptionGroup.SaveUpdateOptions(this.options);
                try
                {
                    var checkUpdate = new Jbj();
                    data = await checkUpdate.y4U(productInfo);
                    if (!string.IsNullOrEmpty(data.Error))
                    {
                        error = new Exception(data.Error);
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // Results are dropped while the shell unloads, or for a silent check when
                // CheckUpdatesOnStartup is off. The finally block still clears isChecking.
                if (ServiceManager.IsUnloading || (silent && !(bool)ServiceManager.Options.GetValue("Shell", "CheckUpdatesOnStartup")))
                {
                    return;
                }
                Version version = null;
                if (data != null)
                {
                    version = data.Version;
                }
                
                var updateEventArgs = new fb();
                updateEventArgs.Lp(productInfo);
                updateEventArgs.xL(version);
                updateEventArgs.Options = this.options;
                updateEventArgs.Error = error;
                updateEventArgs.w8(silent);
                fb checkEventArgs = updateEventArgs;
                if (data != null)
                {
                    checkEventArgs.bi(data.DownloadToken);
                    checkEventArgs.Tw(data.UpdateAllowed);
                }
                // The handler is copied to a local first so the null check and the call see the
                // same delegate. With no subscribers, nothing happens.
                EventHandler<fb> eventHandler = this.CheckCompleted;
                if (eventHandler == null)
                {
                    return;
                }
                eventHandler(this, checkEventArgs);
            }
            finally
            {
                isChecking = false;
            }
        }
        
        public async Task<hbI> DownloadUpdateAsync(string destinationFilePath, Version newVersion, string downloadToken, CancellationToken cancellationToken)
        {
            // Returns null while any instance is already downloading, because the flag is static.
            if (isDownloading)
            {
                return null;
            }
            string filePath = destinationFilePath;
            Jbj downloader = new Jbj();
            downloader.X4O(OnDownloadProgress);
            isDownloading = true;
            try
            {
                if (File.Exists(filePath))
                {
                    // Any file already at the target path is removed before the new download
                    // writes there.
                    File.Delete(filePath);
                }
                await downloader.x4Z(filePath, downloadToken, cancellationToken);
            }
            finally
            {
                // The progress handler is removed and the flag cleared even when the download
                // throws or is cancelled. The exception then reaches the caller.
                downloader.z41(OnDownloadProgress);
                isDownloading = false;
            }
            return new hbI(filePath, newVersion);
        }
        
        /// <summary>
        /// Re-raises the downloader's progress with this checker as the sender.
        /// </summary>
        private void OnDownloadProgress(object sender, UpdateDownloadProgressEventArgs e)
        {
            this.DownloadProgressChanged?.Invoke(this, e);
        }
    }
}
