/*
 * Collects controllers, each with a point, and hands them to Perform subscribers in one batch
 * after the timer interval. Adding a controller stops the timer, and Reset restarts it only when
 * the pending set has changed and still holds entries. On a tick the timer stops, the event fires,
 * and the pending set is cleared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    internal class PerformArgs : EventArgs
    {
        public Dictionary<IZalbeLiaController, Point> Controllers;

        public PerformArgs(Dictionary<IZalbeLiaController, Point> controllers)
        {
            this.Controllers = controllers;
        }
    }

    internal class TimeKeeper : IDisposable
    {
        /// <summary>
        /// Lowest interval given to the timer; setting Interval to 5 runs the timer at 10 ms, yet
        /// Interval still reads 5.
        /// </summary>
        const int MinTimerThreshold = 10;
        System.Windows.Forms.Timer timer;
        /// <summary>
        /// Set by AddController and RemoveController, so Reset restarts the timer only after the
        /// pending set has changed.
        /// </summary>
        bool needReset = false;
        int interval;

        List<ZalbeLiaFeature> features;
        Dictionary<IZalbeLiaController, Point> performControllers;

        public event EventHandler<PerformArgs> Perform;

        public TimeKeeper()
        {
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(timer_Tick);

            features = new List<ZalbeLiaFeature>();
            performControllers = new Dictionary<IZalbeLiaController, Point>();
        }

        public int Interval
        {
            get { return interval; }
            set
            {
                timer.Interval = value > MinTimerThreshold ? value : MinTimerThreshold;
                interval = value;
            }
        }

        public List<ZalbeLiaFeature> Features
        {
            get { return features; }
        }

        public void AddController(IZalbeLiaController controller, Point point)
        {
            needReset = true;
            timer.Stop();

            // Removing first replaces an existing entry; Add alone would throw for a controller
            // that is already pending.
            performControllers.Remove(controller);
            performControllers.Add(controller, point);
        }
        public void RemoveController(IZalbeLiaController controller)
        {
            needReset = true;
            performControllers.Remove(controller);
        }

        public void Reset()
        {
            if (needReset)
            {
                needReset = false;
                timer.Stop();

                if (performControllers.Count > 0)
                {
                    timer.Start();
                }
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Stopping here makes each tick fire once; the timer runs again only after a later
            // Reset.
            timer.Stop();

            try
            {
                if (Perform != null)
                {
                    // Handlers get the live dictionary, not a copy, and it is cleared in finally,
                    // so they must read it before returning.
                    Perform(this, new PerformArgs(performControllers));
                }
            }
            catch (Exception ex)
            {
                // An exception from a handler goes to the shared exception handler and does not
                // leave the timer callback.
                ServiceManager.HandleException(this, ex);
            }
            finally
            {
                performControllers.Clear();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            timer.Tick -= new EventHandler(timer_Tick);
            timer.Dispose();
            performControllers.Clear();
        }

        #endregion
    }
}
