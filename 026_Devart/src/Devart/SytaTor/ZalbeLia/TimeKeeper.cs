/*
 * Delays work for controllers with a Windows Forms timer. AddController records a controller and
 * its point and stops the timer. Reset restarts the timer only if something changed and
 * controllers are pending. Each tick fires Perform once with the pending set, then clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;


namespace Devart.SytaTor.ZalbeLia
{
	internal class TimeKeeper : IDisposable
	{
		private Timer timer;
		private bool isResetNeeded;
		private int interval;
		private List<ZalbeLiaFeature> features;
		private Dictionary<IZalbeLiaController, Point> controllers;

		public TimeKeeper()
		{
			timer = new Timer();
			timer.Tick += TimerTick;
			features = new List<ZalbeLiaFeature>();
			controllers = new Dictionary<IZalbeLiaController, Point>();
		}

		public event EventHandler<PerformArgs> Perform;

		public int Interval
		{
			get { return interval; }
			set
			{
				// The timer never runs below 10 ms, while Interval still returns the requested
				// value.
				timer.Interval = value > 10 ? value : 10;
				interval = value;
			}
		}

		public List<ZalbeLiaFeature> Features
		{
			get { return features; }
		}

		public void AddController(IZalbeLiaController controller, Point point)
		{
			isResetNeeded = true;
			timer.Stop();
			// Removing before adding replaces the point of a controller that is already pending,
			// instead of throwing on a duplicate key.
			controllers.Remove(controller);
			controllers.Add(controller, point);
		}

		public void RemoveController(IZalbeLiaController controller)
		{
			isResetNeeded = true;
			controllers.Remove(controller);
		}

		public void Reset()
		{
			if (!isResetNeeded)
                return;
			
			isResetNeeded = false;
			timer.Stop();
			if (controllers.Count > 0)
				timer.Start();
		}

		private void TimerTick(object sender, EventArgs e)
		{
			// Stopping first makes the timer fire once; it waits for the next Reset to start
			// again.
			timer.Stop();
			try
			{
				if (Perform != null)
					Perform(this, new PerformArgs(controllers));
			}
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }
            finally
			{
				controllers.Clear();
			}
		
		}

		public void Dispose()
		{
			timer.Tick -= TimerTick;
			timer.Dispose();
			controllers.Clear();
		}
	}
}
