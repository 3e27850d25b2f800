/*
 * Debounces hint refreshes. Controllers register with a point, and after any change a call to
 * Reset starts one countdown of the set interval. Registering stops the timer, so the countdown
 * begins only at the next Reset. On the tick the timer stops, RefreshRequested receives the
 * collected map, and the map is then cleared. A handler therefore sees each batch once and must
 * not keep the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell;
using System.Runtime.CompilerServices;
using Devart.SytaTor.ZalbeLia;
using CompletionEvents;
using Devart.SytaTor;

namespace HintTooltips
{
    internal class HintsTooltipTimer : IDisposable
    {
        #region Private Fields

        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Set by register and unregister so that Reset restarts the timer only after the set of
        /// controllers has changed.
        /// </summary>
        private bool needReset;
        private int delay;
        private List<ZalbeLiaFeature> features;
        private Dictionary<IZalbeLiaController, Point> controllers;

        #endregion

        #region Events

        public event EventHandler<ControllerPositionsEventArgs> RefreshRequested;

        #endregion

        public HintsTooltipTimer()
        {
            timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(OnTimer);
            features = new List<ZalbeLiaFeature>();
            controllers = new Dictionary<IZalbeLiaController, Point>();
        }

        #region Public Members

        public int GetInterval()
        {
            return delay;
        }

        public void SetInterval(int value)
        {
            // The timer never ticks faster than 10 ms, while GetInterval returns the value as
            // given; for example, 5 gives a 10 ms tick but reads back as 5.
            timer.Interval = (value > 10 ? value : 10);
            delay = value;
        }

        public List<ZalbeLiaFeature> GetFeatures()
        {
            return features;
        }

        public void RegisterController(IZalbeLiaController controller, Point point)
        {
            needReset = true;
            timer.Stop();
            // Removing before adding replaces the point of a controller that is already registered
            // instead of throwing on the duplicate key.
            controllers.Remove(controller);
            controllers.Add(controller, point);
        }

        public void UnregisterController(IZalbeLiaController controller)
        {
            needReset = true;
            controllers.Remove(controller);
        }

        public void Reset()
        {
            if (!needReset)
                return;

            needReset = false;
            timer.Stop();
            // With no controllers left the timer stays stopped, so no empty refresh is raised.
            if (controllers.Count > 0)
            {
                timer.Start();
            }
        }

        #endregion

        #region Private Members

        private void OnTimer(object sender, EventArgs e)
        {
            timer.Stop();
            try
            {
                if (RefreshRequested != null)
                {
                    RefreshRequested(this, new ControllerPositionsEventArgs(controllers));
                }
            }
            catch (Exception ex)
            {
                Devart.Shell.ServiceManager.HandleException(this, ex);
            }
            finally
            {
                // Clearing in finally empties the batch even when a handler throws, so the next
                // refresh starts only from new registrations.
                controllers.Clear();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            timer.Tick -= new EventHandler(OnTimer);
            timer.Dispose();
            controllers.Clear();
        }

        #endregion
    }
}
