/*
 * Runs actions on background threads. If they have not all finished within about one second, it
 * shows a modal wait box with a Cancel button. A WinForms timer polls the threads every 100 ms and
 * closes the box once all have ended. However the box closes, its handler disposes the timer and
 * aborts any thread still running. Run returns true when the work finished, including when no box
 * was needed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.CompilerServices;
using Timer = System.Windows.Forms.Timer;

namespace Devart.Shell.Compare
{
    public class WaitExecutor
    {
        readonly CustomMessageBox msgBox;
        readonly List<Thread> executedThreads;
        /// <summary>
        /// Only timer_Tick sets actionCompleted, so it stays false when the box is closed through
        /// Cancel.
        /// </summary>
        bool actionCompleted;
        Timer timer;

        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        private WaitExecutor(string title, string message, List<Thread> executedThreads)
        {
            this.executedThreads = executedThreads;
            msgBox = new CustomMessageBox();
            msgBox.Initialize(message, title, global::Resources.Loader, CustomMessageBoxButtons.Cancel,
                CustomMessageBoxButtons.Cancel, false, 350);
        }

        #endregion

        #region Public Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Run(string title, string message, Point windowMiddlePoint, params Action[] actions)
        {
            // One deadline is shared by all threads. If the first Join takes 700 ms, the next
            // thread gets only about 300 ms.
            var absoluteTimeout = Environment.TickCount + 1000;
            var threads = LaunchThreads(actions);
            WaitExecutor executor = null;

            foreach (var thread in threads)
            {
                var awaitTime = absoluteTimeout - Environment.TickCount;
                // Once the deadline has passed the wait is zero, so Join only checks whether the
                // thread has finished.
                if (thread.Join(Math.Max(awaitTime, 0)))
                    continue;

                // Only the first late thread opens the box, and the box then watches all the
                // threads, not just that one.
                executor = new WaitExecutor(title, message, threads);
                executor.ShowDialog(windowMiddlePoint);
                break;
            }

            // True when every thread joined in time, or when the timer saw them all end. False
            // after Cancel.
            return executor == null || executor.actionCompleted;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RunSilently(Action[] actions)
        {
            var threads = LaunchThreads(actions);
            foreach (var thread in threads)
                thread.Join();
        }

        #endregion

        #region Private Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        static List<Thread> LaunchThreads(params Action[] args)
        {
            if (args.Length == 0)
                throw new ArgumentException("args are empty, nothing to launch.");
            var threads = new List<Thread>();

            foreach (var action in args)
            {
                // Background threads do not keep the process running when it exits.
                var thread = new Thread(action.Invoke) { IsBackground = true };
                threads.Add(thread);
                thread.Start();
            }
            return threads;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void timer_Tick(object sender, EventArgs e)
        {
            // Any thread still alive keeps the box open until the next tick.
            foreach (var executedThread in executedThreads)
            {
                if (executedThread.IsAlive)
                    return;
            }
            actionCompleted = true;
            msgBox.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void msgBox_FormClosed(object sender, FormClosedEventArgs e)
        {
            timer.Dispose();
            foreach (var executedThread in executedThreads)
            {
                // This also runs after timer_Tick closes the box, but by then no thread is alive.
                if (executedThread != null && executedThread.IsAlive)
                    executedThread.Abort();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShowDialog(Point windowMiddlePoint)
        {
            timer = new Timer();
            timer.Interval = 100;
            timer.Tick += timer_Tick;
            timer.Start();

            msgBox.FormClosed += msgBox_FormClosed;

            msgBox.ControlBox = false;
            msgBox.TopMost = true;
            msgBox.StartPosition = FormStartPosition.Manual;
            Screen screen = Screen.FromPoint(windowMiddlePoint);
            // Centres the box on the working area of the screen that contains windowMiddlePoint,
            // not on the point itself.
            msgBox.Location = new Point(screen.WorkingArea.X + screen.WorkingArea.Width / 2 - msgBox.Width / 2,
                                        screen.WorkingArea.Y + screen.WorkingArea.Height / 2 - msgBox.Height / 2);
            // Blocks in a modal loop. The Forms timer ticks on this loop, which is how timer_Tick
            // can close the box.
            DialogHelper.ShowDialog(msgBox);
        }

        #endregion
    }
}
