/*
 * Tracks elapsed time and per-task progress on behalf of a ProgressControl. A Stopwatch is driven
 * by the timer methods and by task status changes, and UpdateElapsedTime formats its reading and
 * hands the text to the control's w6f. The task callbacks gate stopwatch start, the value passed
 * to P6V and progress-bar updates on the control's own flags.
 */
using System;
using System.Diagnostics;
using Devart.SytaTor;

namespace Devart.SytaTor.Controls
{
	internal class ProgressDataProvider
	{
		public ProgressDataProvider(ProgressControl c)
		{
			this.progressControl = c;
			this.stopwatch = new Stopwatch();
		}

		public void UpdateElapsedTime()
		{
			this.progressControl.w6f(FormatElapsedTime(this.stopwatch.Elapsed));
		}

		public void UpdateSkipState(TaskViewModel c)
		{
			if (this.progressControl.IsPaused)
			{
				// While the control reports IsPaused, P6V gets false whatever the task's CanSkip
				// is.
				this.progressControl.P6V(false);
				return;
			}
			this.progressControl.P6V(c.CanSkip);
		}

		public void OnTaskStatusChanged(TaskViewModel c)
		{
			if (c.Status == TaskState.Started && this.progressControl.ElapsedEnabled && !this.stopwatch.IsRunning)
			{
				// StartTimer ignores ElapsedEnabled, but this automatic start and the reset, pause
				// and resume paths all respect it.
				this.stopwatch.Start();
			}
			if (this.progressControl.M6y())
			{
				this.progressControl.P6V(c.Status == TaskState.Started && c.CanSkip);
			}
		}

		public void OnTaskProgressChanged(TaskViewModel c)
		{
			if (c.Position > 0 && !this.progressControl.ShowOverallProgress)
			{
				this.progressControl.UpdateProgressBar(c);
			}
		}

		public void StartTimer()
		{
			if (!this.stopwatch.IsRunning)
			{
				this.stopwatch.Start();
			}
		}

		public void ResetTimer()
		{
			if (this.progressControl.ElapsedEnabled)
			{
				this.stopwatch.Stop();
				// After a reset Elapsed is zero, so FormatElapsedTime yields CompareSR.NA until
				// the watch runs again.
				this.stopwatch.Reset();
			}
		}

		public void PauseTimer()
		{
			if (this.progressControl.ElapsedEnabled)
			{
				this.stopwatch.Stop();
			}
		}

		public void ResumeTimer()
		{
			if (this.progressControl.ElapsedEnabled)
			{
				this.stopwatch.Start();
			}
		}

		private static string FormatElapsedTime(TimeSpan c)
		{
			// Only two days or more fall back to NA, so exactly one day still shows as "1 days  03
			// hours". The 0# format pads to two digits, so 75 seconds gives "01 min  15 sec".
			if (c == TimeSpan.Zero || c.Days > 1)
			{
				return CompareSR.NA;
			}
			if (c.Days > 0)
			{
				return string.Format("{0} days  {1:0#} hours", c.Days, c.Hours);
			}
			if (c.Hours > 0)
			{
				return string.Format("{0:0#} hours  {1:0#} min", c.Hours, c.Minutes);
			}
			if (c.Minutes > 0)
			{
				return string.Format("{0:0#} min  {1:0#} sec", c.Minutes, c.Seconds);
			}
			return string.Format("{0:0#} sec", c.Seconds);
		}

		private Stopwatch stopwatch;

		private ProgressControl progressControl;
	}
}
