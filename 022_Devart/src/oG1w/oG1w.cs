/*
 * Collects the latest position of each controller and reports them in one batch after a quiet
 * period. SetPosition and RemovePosition only record changes, and SetPosition also pauses the
 * Windows Forms timer. ApplyChanges restarts the timer when something changed and positions
 * remain. On the tick, PositionsChanged receives a copy before the store is cleared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.SytaTor;

namespace oG1w
{
	internal class ControllerPositionsEventArgs : EventArgs
	{
		public readonly Dictionary<IZalbeLiaController, Point> Positions;

		public ControllerPositionsEventArgs(Dictionary<IZalbeLiaController, Point> positions)
		{
			// The copy is needed because the notifier clears its dictionary right after raising
			// the event.
			Positions = new Dictionary<IZalbeLiaController, Point>(positions);
		}
	}

	internal class DelayedPositionNotifier : IDisposable
	{
		private readonly Timer timer;

		private bool changed;

		private int delay;

		private Dictionary<IZalbeLiaController, Point> positions;

		private readonly List<ZalbeLiaFeature> features;

		public event EventHandler<ControllerPositionsEventArgs> PositionsChanged;

		public DelayedPositionNotifier()
		{
			timer = new Timer();
			timer.Tick += OnTimerTick;
			features = new List<ZalbeLiaFeature>();
			positions = new Dictionary<IZalbeLiaController, Point>();
		}

		public int Delay
		{
			get
			{
				return delay;
			}
			set
			{
				// The interval never drops below 10 ms, though Delay returns the value as given: a
				// Delay of 0 ticks after 10 ms.
				timer.Interval = ((value > 10) ? value : 10);
				delay = value;
			}
		}

		public List<ZalbeLiaFeature> Features
		{
			get
			{
				return features;
			}
		}

		public void SetPosition(IZalbeLiaController sender, Point position)
		{
			changed = true;
			timer.Stop();
			// Removing first lets this replace an existing entry, where Add alone would throw on a
			// duplicate key.
			positions.Remove(sender);
			positions.Add(sender, position);
		}

		public void RemovePosition(IZalbeLiaController sender)
		{
			changed = true;
			positions.Remove(sender);
		}

		public void ApplyChanges()
		{
			if (changed)
			{
				changed = false;
				timer.Stop();
				if (positions.Count > 0)
				{
					timer.Start();
				}
			}
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			// Stopping first makes each batch fire once.
			timer.Stop();
			try
			{
				PositionsChanged?.Invoke(this, new ControllerPositionsEventArgs(positions));
			}
			catch (Exception e2)
			{
				ServiceManager.HandleException(this, e2);
			}
			finally
			{
				// The store is cleared even if a handler throws, so a failed batch is not sent
				// again.
				positions.Clear();
			}
		}

		public void Dispose()
		{
			timer.Tick -= OnTimerTick;
			timer.Dispose();
			positions.Clear();
		}

		public void Stop()
		{
			timer.Stop();
		}

		public void Start()
		{
			timer.Start();
		}
	}
}
