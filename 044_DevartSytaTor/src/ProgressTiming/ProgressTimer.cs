/*
 * Times a task with one Stopwatch shared by every method and passes the results to the
 * ProgressControl given at construction. HandleStatusChanged and StartTiming start the stopwatch.
 * StopTiming pauses it, ResumeTiming continues from the time already counted, and ResetTiming
 * zeroes it; these three act only while ElapsedEnabled is set. ShowElapsedTime formats the
 * stopwatch's time at the moment of the call.
 */
#region Imports

using System;
using System.Diagnostics;

using Devart.SytaTor;
using Devart.SytaTor.Controls;

#endregion

namespace ProgressTiming
{
	internal class ProgressTimer
	{
		private Stopwatch _stopwatch;
		private ProgressControl _progressControl;

		#region Methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ProgressTimer(ProgressControl progressControl)
		{
			_progressControl = progressControl;
			_stopwatch = new Stopwatch();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ShowElapsedTime()
		{
			_progressControl.iBVeuqmGH9(FormatElapsed(_stopwatch.Elapsed));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateSkipState(TaskViewModel task)
		{
			// While paused, false goes to ypGeIDfN6C whatever task.CanSkip holds.
			if (_progressControl.IsPaused)
			{
				_progressControl.ypGeIDfN6C(false);

				return;
			}

			_progressControl.ypGeIDfN6C(task.CanSkip);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void HandleStatusChanged(TaskViewModel task)
		{
			// Starts counting on the first Started status seen while ElapsedEnabled is set; later
			// status changes leave a running count alone.
			if (task.Status == TaskState.Started && _progressControl.ElapsedEnabled && !_stopwatch.IsRunning)
			{
				_stopwatch.Start();
			}

			if (_progressControl.hoDe8JaDaK())
			{
				_progressControl.ypGeIDfN6C(task.Status == TaskState.Started && task.CanSkip);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateProgress(TaskViewModel task)
		{
			// A task with Position 0 or below leaves the bar untouched.
			if (task.Position > 0)
			{
				_progressControl.UpdateProgressBar(task);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void StartTiming()
		{
			// Unlike ResumeTiming, this starts the stopwatch even when ElapsedEnabled is off.
			if (!_stopwatch.IsRunning)
			{
				_stopwatch.Start();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ResetTiming()
		{
			if (_progressControl.ElapsedEnabled)
			{
				_stopwatch.Stop();
				// Reset clears the counted time, so ShowElapsedTime shows CompareSR.NA until the
				// stopwatch runs again.
				_stopwatch.Reset();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void StopTiming()
		{
			if (_progressControl.ElapsedEnabled)
			{
				_stopwatch.Stop();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ResumeTiming()
		{
			if (_progressControl.ElapsedEnabled)
			{
				_stopwatch.Start();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string FormatElapsed(TimeSpan elapsed)
		{
			// A zero span, as before any start, and spans of two days or more map to CompareSR.NA;
			// exactly one day still falls through.
			if (elapsed == TimeSpan.Zero || elapsed.Days > 1)
			{
				return CompareSR.NA;
			}

			if (elapsed.Days > 0)
			{
				// The "0#" format pads to two digits, so 1 day 5 hours gives "1 days  05 hours".
				return string.Format("{0} days  {1:0#} hours", elapsed.Days, elapsed.Hours);
			}

			if (elapsed.Hours > 0)
			{
				return string.Format("{0:0#} hours  {1:0#} min", elapsed.Hours, elapsed.Minutes);
			}

			if (elapsed.Minutes > 0)
			{
				// 90 seconds has Minutes 1 and Seconds 30, giving "01 min  30 sec".
				return string.Format("{0:0#} min  {1:0#} sec", elapsed.Minutes, elapsed.Seconds);
			}

			return string.Format("{0:0#} sec", elapsed.Seconds);
		}

		#endregion
	}
}
