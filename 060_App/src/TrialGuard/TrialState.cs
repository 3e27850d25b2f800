/*
 * Sets the license flags once per process, in the singleton's constructor. Load starts with
 * isActive and isUnlicensed true, then clears isUnlicensed only when a license file in the
 * machine-wide application-data folder passes every check. Its expiry date must also lie ahead of
 * the current time. Any exception leaves the flags as they stand at that point. GetCurrentTime
 * takes the time from the write time of a new temporary file.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace TrialGuard
{
	internal sealed class TrialState
	{
		private static readonly Guid productGuid = new Guid("A78E55F8-FB0A-42C8-81FF-C114529180BC");

		private static TrialState instance = new TrialState();

		private bool isUnlicensed;

		private bool isActive;

		private int daysRemaining;

		internal bool GetIsActive()
		{
			return this.isActive;
		}

		internal bool IsValid()
		{
			return this.GetIsActive() && this.isUnlicensed;
		}

		internal int GetDaysElapsed()
		{
			return this.daysRemaining;
		}

		internal static TrialState GetInstance()
		{
			return TrialState.instance;
		}

		private TrialState()
		{
			this.Load();
		}

		private void Load()
		{
			this.isActive = true;
			this.isUnlicensed = true;
			this.daysRemaining = 0;
			try
			{
				string text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LinqInsight.settings");
				if (File.Exists(text))
				{
					Storage.LicenseRecord license = Storage.LicenseReader.LoadFile(text);
					if (license != null)
					{
						// Any single failed check leaves isUnlicensed true.
						this.isUnlicensed = (!license.YUlrVoksYC() || license.CCurNiDifF() != TrialState.productGuid || license.CcBrk3osUG() != 3500 || !license.UCKrCFu5R9(5));
						if (!this.isUnlicensed)
						{
							DateTime now = TrialState.GetCurrentTime();
							license.B8lrZ0oq8F<DateTime>(4);
							DateTime dateTime = license.B8lrZ0oq8F<DateTime>(5);
							this.isUnlicensed = (dateTime < now);
							if (!this.isUnlicensed)
							{
								// Counts whole calendar days, e.g. expiry on the 10th at 09:00 and
								// now on the 7th at 23:00 gives 3.
								this.daysRemaining = Math.Max(0, (int)(dateTime.Date - now.Date).TotalDays);
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private static DateTime GetCurrentTime()
		{
			string text = null;
			DateTime result;
			try
			{
				text = Path.GetTempFileName();
				result = File.GetLastWriteTimeUtc(text);
				return result;
			}
			catch (Exception ex)
			{
				// Only these file-system exception types fall back to DateTime.UtcNow; any other
				// is rethrown and caught by Load.
				if (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
				{
					result = DateTime.UtcNow;
					return result;
				}
				throw;
			}
			finally
			{
				// The temporary file is removed whether or not reading its time succeeded.
				if (!string.IsNullOrEmpty(text) && File.Exists(text))
				{
					File.Delete(text);
				}
			}
		}
	}
}
