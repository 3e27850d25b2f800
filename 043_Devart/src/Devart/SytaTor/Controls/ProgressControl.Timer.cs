/*
 * Tracks elapsed time with a single Stopwatch and mirrors task state in the owning
 * ProgressControl. Task and progress events drive the stopwatch: it starts when a task reaches
 * Started, if elapsed display is enabled, or when a task completes. Pausing stops it, resuming
 * starts it, and cancelling stops and resets it. Update pushes the formatted time to the control.
 * The same events enable the skip button from the pause state and the task's CanSkip, and forward
 * per-task progress to the bar when overall progress is not shown.
 */
using DevExpress.Utils;
using DevExpress.Utils.Animation;
using DevExpress.XtraEditors;
using Devart.Shell;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Devart.SytaTor.Controls
{
    /// <summary>
    /// Measures the execution time of the current task and reflects the task state in the progress control
    /// </summary>
    internal class StopwatchUpdater
    {
        /// <summary>
        /// Reset only in OnProgressCancelled, so elapsed time accumulates across tasks rather than
        /// restarting per task.
        /// </summary>
        private Stopwatch timer;
        private ProgressControl container;

        public StopwatchUpdater(ProgressControl control)
        {
            container = control;
            timer = new Stopwatch();
        }

        public void Update()
        {
            container.DisplayCurrentTaskTime(GetStopWatchElapsedTime(timer.Elapsed));
        }

        public void OnTaskStarted(TaskViewModel task)
        {
            // While paused the skip button stays disabled whatever CanSkip says.
            if (container.IsPaused)
            {
                container.SetSkipButtonEnabled(false);
            }
            else
            {
                container.SetSkipButtonEnabled(task.CanSkip);
            }
        }

        public void OnTaskStateChanged(TaskViewModel task)
        {
            if (task.Status == TaskState.Started && container.ElapsedEnabled && !timer.IsRunning)
            {
                timer.Start();
            }
            if (container.CanUpdateSkipButton())
            {
                // Enabled only for a Started task that allows skipping, and only when the control
                // permits updating the button.
                container.SetSkipButtonEnabled(task.Status == TaskState.Started && task.CanSkip);
            }
        }

        public void OnTaskProgressUpdate(TaskViewModel task)
        {
            // A position of zero is not forwarded, and neither is any position when the overall
            // progress is shown instead.
            if (task.Position > 0 && !container.ShowOverallProgress)
            {
                container.UpdateProgressBar(task);
            }
        }

        public void OnTaskCompleted()
        {
            // Unlike the other handlers, this one does not check ElapsedEnabled.
            if (!timer.IsRunning)
            {
                timer.Start();
            }
        }

        public void OnProgressCancelled()
        {
            if (container.ElapsedEnabled)
            {
                timer.Stop();
                timer.Reset();
            }
        }

        public void OnProgressPaused()
        {
            if (container.ElapsedEnabled)
            {
                timer.Stop();
            }
        }

        public void OnProgressResumed()
        {
            if (container.ElapsedEnabled)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// Zero or more than one day gives CompareSR.NA; exactly one day gives "1 days  HH hours".
        /// Otherwise the two largest nonzero units are shown, padded to two digits by "0#", so 1 h
        /// 5 min 3 s gives "01 hours  05 min".
        /// </summary>
        private static string GetStopWatchElapsedTime(TimeSpan elapsed)
        {
            if (elapsed == TimeSpan.Zero || elapsed.Days > 1)
            {
                return CompareSR.NA;
            }
            else if (elapsed.Days > 0)
            {
                return $"{elapsed.Days} days  {elapsed.Hours:0#} hours";
            }
            else if (elapsed.Hours > 0)
            {
                return $"{elapsed.Hours:0#} hours  {elapsed.Minutes:0#} min";
            }
            else if (elapsed.Minutes > 0)
            {
                return $"{elapsed.Minutes:0#} min  {elapsed.Seconds:0#} sec";
            }
            else
            {
                return $"{elapsed.Seconds:0#} sec";
            }
        }
    }
}
