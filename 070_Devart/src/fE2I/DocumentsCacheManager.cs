/*
 * Owns the process's single DocumentsCache, writes this process's layout file doccache<process
 * id>.xml to the shell output folder on a timer, and restores layouts left by other processes. A
 * named mutex with the same name as the layout file marks it as belonging to a running instance,
 * and RestoreDocuments restores and deletes only files whose mutex no longer exists. The
 * RestoreDocuments option group drives the timer interval, whether saving is on, the file-type
 * filter and active-window handling, and Close stops all of it for good.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Timers;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace fE2I
{
	class DocumentsCacheManager
	{
		static DocumentsCacheManager instance;

		private DocumentsCache cache;
		private System.Timers.Timer timer;
		private string layoutFileName;
		private Mutex instanceMutex;

		private DocumentsCacheManager()
		{
			cache = new DocumentsCache(ServiceManager.Documents, ServiceManager.Windows);

			string name = string.Format("doccache{0}.xml", Process.GetCurrentProcess().Id);
			layoutFileName = Path.Combine(ServiceManager.Shell.GetDirectory(ShellDirectoryType.Output), name);
			cache.SetCacheDirectory(Path.Combine(FileUtils.GetTempFolderPath(true), ServiceManager.Shell.ApplicationName));
			if (!Directory.Exists(cache.GetCacheDirectory()))
			{
				Directory.CreateDirectory(cache.GetCacheDirectory());
			}

			// Held for the life of the process so other instances treat this layout file as in
			// use.
			instanceMutex = new Mutex(false, name);

			// One-minute default; ApplyOptions replaces it right away with the configured
			// interval.
			timer = new System.Timers.Timer(1000 * 60);

			ApplyOptions(ServiceManager.Options.GetOptionGroup("RestoreDocuments"));
			timer.Elapsed += OnTimerElapsed;

			ServiceManager.Options.OptionsChanged += OnOptionsChanged;
			saveAction = SaveCache;

			SetAppCode(CalculateAppCode());
		}

		public static DocumentsCacheManager GetInstance()
		{
			if (instance == null)
			{
				instance = new DocumentsCacheManager();
			}
			return instance;
		}

		private int appCode;
		public int GetAppCode()
		{
			return appCode;
		}

		private void SetAppCode(int value)
		{
			appCode = value;
		}

		/// <summary>
		/// Mirrors the timer, so Save and RestoreDocuments do nothing while document restore is off
		/// in the options.
		/// </summary>
		private bool Enabled
		{
			get
			{
				return timer.Enabled;
			}
			set
			{
				timer.Enabled = value;
			}
		}

		public void Save()
		{
			if (Enabled)
				SaveCache();
		}

		public void RestoreDocuments()
		{
			if (Enabled)
			{
				// The timer is stopped so an autosave cannot run while layouts are being restored;
				// finally turns it back on.
				timer.Enabled = false;
				try
				{
					foreach (string s in Directory.GetFiles(ServiceManager.Shell.GetDirectory(ShellDirectoryType.Output), "doccache*.xml"))
					{
						bool isNewInstance;
						// If this call creates the mutex, no running process holds that name, so
						// the file was left by an instance that has exited; this process's own
						// file is skipped because its mutex exists.
						Mutex mutex = new Mutex(false, Path.GetFileName(s), out isNewInstance);
						mutex.Close();
						if (isNewInstance)
						{
							cache.Restore(s, GetAppCode());
							try
							{   // There may be a sharing violation if another app uses the file
								File.Delete(s);
							}
							catch { }
						}
					}
				}
				finally
				{
					timer.Enabled = true;
				}
			}
		}

		private bool closed;
		/// <summary>
		/// After Close, timer callbacks and SaveCache do nothing, and the disposed cache ignores
		/// Save.
		/// </summary>
		public void Close()
		{
			closed = true;
			Enabled = false;
			cache.Dispose();
		}

		private void ApplyOptions(IOptionGroup og)
		{
			// stop the timer
			timer.Enabled = false;

			// update supported file types if changed
			string[] docTypes = og.GetValue<string>("RestorableFileTypes").Split('|');
			if (!ArraysEqual(docTypes, cache.GetRestorableFileTypes()))
			{
				cache.SetRestorableFileTypes(docTypes);
			}

			cache.SetActivateLastActiveWindow(og.GetValue<bool>("ActivateLastActiveWindow"));

			// update timer
			timer.Interval = og.GetValue<int>("AutoSaveInterval") * 1000 * 60;
			timer.Enabled = og.GetValue<bool>("RestoreOpenDocuments");
		}

		#region Private methods

		/// <summary>
		/// Order matters: the same types in a different order count as a change and make every
		/// document re-register.
		/// </summary>
		private bool ArraysEqual(string[] ss1, string[] ss2)
		{
			if (ss1.Length == ss2.Length)
			{
				for (int i = 0; i < ss1.Length; i++)
				{
					if (ss1[i] != ss2[i])
						return false;
				}
				return true;
			}
			return false;
		}

		private int CalculateAppCode()
		{
			IProductInfo info = ServiceManager.Shell.ProductInfo;

			int idHash = ServiceManager.Shell.IdeType.ToString().GetHashCode();
			int appHash = ServiceManager.Shell.ApplicationName.GetHashCode();
			int editionHash = (info.GetString(ProductInfoString.EditionName) ?? "").GetHashCode();
			int buildHash = info.BuildType.ToString().GetHashCode();

			// Mixes hashes of shell type, application name, edition and build type so Restore
			// refuses layouts from another setup. Because * binds tighter than ^, the application
			// and edition hashes are multiplied before the XORs.
			return idHash ^ appHash * editionHash ^ buildHash ^ 331865858;
		}

		private void SaveCache()
		{
			if (closed)
				return;
			cache.Save(layoutFileName, GetAppCode());
		}

		/// <summary>
		/// Timers.Timer fires on a pool thread, so the save is posted to the UI thread through
		/// SyncInvoke; the timer is stopped while posting and restarted so the next interval counts
		/// from here.
		/// </summary>
		private void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			if (!closed)
			{
				timer.Stop();
				if (ServiceManager.SyncInvoke.InvokeRequired)
				{
					ServiceManager.SyncInvoke.BeginInvoke(saveAction, null);
				}
				timer.Start();
			}
		}

		private void OnOptionsChanged(object sender, Devart.Shell.OptionsChangedEventArgs e)
		{
			// restore documents
			if (e.OptionGroupId == "RestoreDocuments")
				ApplyOptions(e.OptionGroup);
		}

		private Action saveAction;
		#endregion
	}
}
