/*
 * Measures elapsed time with a Stopwatch and pushes formatted text, skip-button state and
 * progress-bar updates to the ProgressControl it was built with. Pause, Resume and Reset change
 * the stopwatch only while the control's ElapsedEnabled is true, but Start ignores that flag.
 */
using System;
using System.Diagnostics;
using Devart.SytaTor.Controls;

namespace Devart.SytaTor.Controls.Internals
{
	internal class RemainingTimeInspecter
	{
		private Stopwatch _stopwatch;
		private readonly ProgressControl _control;

		public RemainingTimeInspecter(ProgressControl control)
		{
			_control = control;
			_stopwatch = new Stopwatch();
		}

		public void UpdateElapsed()
		{
			_control.SetElapsedText(FormatTimeSpan(_stopwatch.Elapsed));
		}

		public void UpdateSkipState(TaskViewModel task)
		{
			if (_control.IsPaused)
			{
				_control.SetSkipEnabled(enabled: false);
				return;
			}

			_control.SetSkipEnabled(task.CanSkip);
		}

		public void OnTaskStatusChanged(TaskViewModel task)
		{
			if (task.Status == TaskState.Started && _control.ElapsedEnabled && !_stopwatch.IsRunning)
			{
				_stopwatch.Start();
			}
			if (_control.CanUpdateSkip())
			{
				// Skip is enabled only for a Started task whose CanSkip is true, and only when the
				// control allows skip updates.
				_control.SetSkipEnabled(task.Status == TaskState.Started && task.CanSkip);
			}
		}

		public void OnTaskPositionChanged(TaskViewModel task)
		{
			if (task.Position > 0)
			{
				_control.UpdateProgressBar(task);
			}
		}

		public void Start()
		{
			if (!_stopwatch.IsRunning)
			{
				_stopwatch.Start();
			}
		}

		public void Reset()
		{
			if (_control.ElapsedEnabled)
			{
				_stopwatch.Stop();
				_stopwatch.Reset();
			}
		}

		public void Pause()
		{
			if (_control.ElapsedEnabled)
			{
				_stopwatch.Stop();
			}
		}

		public void Resume()
		{
			if (_control.ElapsedEnabled)
			{
				_stopwatch.Start();
			}
		}

		private static string FormatTimeSpan(TimeSpan span)
		{
			// Example: 90 seconds gives "01 min  30 sec", 1 day 3 hours gives "1 days  03 hours",
			// and zero or two days and more give CompareSR.NA.
			if (span == TimeSpan.Zero || span.Days > 1)
			{
				return CompareSR.NA;
			}
			if (span.Days > 0)
			{
				return $"{span.Days} days  {span.Hours:0#} hours";
			}
			if (span.Hours > 0)
			{
				return $"{span.Hours:0#} hours  {span.Minutes:0#} min";
			}
			if (span.Minutes > 0)
			{
				return $"{span.Minutes:0#} min  {span.Seconds:0#} sec";
			}
			return $"{span.Seconds:0#} sec";
		}
	}
}
