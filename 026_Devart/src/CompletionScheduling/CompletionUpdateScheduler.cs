/*
 * Batches caret positions per controller and reports them once, after a quiet period measured by a
 * WinForms timer. SetPosition and RemoveController edit the shared dictionary and mark it dirty,
 * and Reset restarts the countdown only when something changed and a position remains. When the
 * timer ticks, it stops, raises PositionsReady with the live dictionary, and clears the dictionary
 * in a finally block. Handlers therefore see the dictionary only during the event call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using ZalbeLiaEvents;

namespace CompletionScheduling
{
    internal class CompletionUpdateScheduler : IDisposable
    {
        private System.Windows.Forms.Timer timer;
        private bool needReset;
        private int interval;
        private List<ZalbeLiaFeature> features;
        private Dictionary<IZalbeLiaController, Point> positions;

        public event EventHandler<ControllerPositionsEventArgs> PositionsReady;

        public CompletionUpdateScheduler()
        {
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(OnTimerTick);
            features = new List<ZalbeLiaFeature>();
            positions = new Dictionary<IZalbeLiaController, Point>();
        }

        public int Interval
        {
            get { return interval; }
            set
            {
                // The timer never runs faster than 10 ms, but the getter returns the raw value:
                // setting 5 gives a 10 ms timer while Interval still reads 5.
                timer.Interval = value > 10 ? value : 10;
                interval = value;
            }
        }

        public List<ZalbeLiaFeature> Features
        {
            get { return features; }
        }

        public void SetPosition(IZalbeLiaController controller, Point position)
        {
            needReset = true;
            // Stopping here cancels any pending tick, so no event fires until Reset restarts the
            // countdown from the full interval.
            timer.Stop();
            // Dictionary.Add throws on a duplicate key, so the old entry is removed first and a
            // repeated call replaces the point.
            positions.Remove(controller);
            positions.Add(controller, position);
        }

        public void RemoveController(IZalbeLiaController controller)
        {
            needReset = true;
            positions.Remove(controller);
        }

        /// <summary>
        /// Does nothing unless SetPosition or RemoveController ran since the last Reset, and it
        /// leaves the timer stopped when no positions are left to report.
        /// </summary>
        public void Reset()
        {
            if (needReset)
            {
                needReset = false;
                timer.Stop();
                if (positions.Count > 0)
                    timer.Start();
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopping first makes each Reset produce at most one tick.
            timer.Stop();
            try
            {
                if (PositionsReady != null)
                    PositionsReady(this, new ControllerPositionsEventArgs(positions));
            }
            catch (Exception ex)
            {
                // A handler exception is routed to the shell instead of escaping the timer
                // callback.
                ServiceManager.HandleException(this, ex);
            }
            finally
            {
                // Clearing in finally empties the batch even when a handler throws, so the next
                // batch starts fresh.
                positions.Clear();
            }
        }

        public void Dispose()
        {
            timer.Tick -= new EventHandler(OnTimerTick);
            timer.Dispose();
            positions.Clear();
        }
    }
}
