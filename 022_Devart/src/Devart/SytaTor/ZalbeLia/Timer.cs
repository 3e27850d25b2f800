/*
 * Collects one pending point per controller and raises OnTimer after the timer fires. Add and
 * Remove mark the timer suspended, and Add also stops it. Resume then restarts it only if points
 * are pending. On a tick the timer stops, handlers get a copy of the map, and the map is cleared
 * even when a handler throws.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using WinTimer = System.Windows.Forms.Timer;

namespace Devart.SytaTor.ZalbeLia
{
	internal class TimerEventArgs : EventArgs
	{
		public readonly Dictionary<IZalbeLiaController, System.Drawing.Point> TextViewsMap;

		public TimerEventArgs(Dictionary<IZalbeLiaController, System.Drawing.Point> textViewsMap)
		{
			// Copies the map so handlers keep their entries after the timer clears its own.
			this.TextViewsMap = new Dictionary<IZalbeLiaController, System.Drawing.Point>(textViewsMap);
		}
	}

	internal class FeatureTimer : IDisposable
	{
		private readonly WinTimer m_timer;
		private bool m_isSuspended;
		private int m_interval;
		private Dictionary<IZalbeLiaController, System.Drawing.Point> m_matchMap;
		private EventHandler<TimerEventArgs> m_onTimer;
		private readonly List<ZalbeLiaFeature> m_features;

		public event EventHandler<TimerEventArgs> OnTimer
		{
			add
			{
				EventHandler<TimerEventArgs> previous;
				EventHandler<TimerEventArgs> current = m_onTimer;

				// Retries when another thread swapped the delegate between the read and the
				// exchange, so no handler is lost.
				do
				{
					previous = current;
					var combined = (EventHandler<TimerEventArgs>)Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_onTimer, combined, previous);
				} while (current != previous);
			}
			remove
			{
				EventHandler<TimerEventArgs> previous;
				EventHandler<TimerEventArgs> current = m_onTimer;

				do
				{
					previous = current;
					var removed = (EventHandler<TimerEventArgs>)Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref m_onTimer, removed, previous);
				} while (current != previous);
			}
		}

		public FeatureTimer()
		{
			m_timer = new WinTimer();
			m_timer.Tick += Timer_OnTimer;
			m_features = new List<ZalbeLiaFeature>();
			m_matchMap = new Dictionary<IZalbeLiaController, System.Drawing.Point>();
		}

		public int Interval
		{
			get { return m_interval; }
			set 
			{
				// The timer gets at least 10 ms, but the property keeps the raw value: setting 5
				// ticks every 10 ms and reads back 5.
				m_timer.Interval = (value > 10) ? value : 10;
				m_interval = value;
			}
		}

		public List<ZalbeLiaFeature> Features
		{
			get { return m_features; }
		}

		public void Add(IZalbeLiaController model, System.Drawing.Point loc)
		{
			m_isSuspended = true;
			m_timer.Stop();
			// Removing first lets a repeated controller replace its point instead of throwing on a
			// duplicate key.
			m_matchMap.Remove(model);
			m_matchMap.Add(model, loc);
		}

		public void Remove(IZalbeLiaController model)
		{
			m_isSuspended = true;
			m_matchMap.Remove(model);
		}

		public void Resume()
		{
			if (m_isSuspended)
			{
				m_isSuspended = false;

				m_timer.Stop();
				if (m_matchMap.Count > 0)
				{
					m_timer.Start();
				}
			}
		}

		private void Timer_OnTimer(object sender, EventArgs e)
		{
			m_timer.Stop();
			try
			{
				if (m_onTimer != null)
				{
					m_onTimer(this, new TimerEventArgs(new Dictionary<IZalbeLiaController, 
						System.Drawing.Point>(m_matchMap)));
				}
			}
			catch (Exception x)
			{
				ServiceManager.HandleException(this, x);
			}
			finally
			{
				// Runs even when a handler throws, so a batch is not raised again on a later tick.
				m_matchMap.Clear();
			}
		}


		#region IDisposable Members

		public void Dispose()
		{
			m_timer.Tick -= Timer_OnTimer;
			m_timer.Dispose();

			m_matchMap.Clear();
		}

		#endregion

		#region public void Suspend()

		public void Suspend()
		{
			// Only stops the timer and leaves the flag Resume checks, so Resume restarts it only
			// after a later Add or Remove.
			m_timer.Stop();
		}
		#endregion

		#region public void Start()
		public void Start()
		{
			m_timer.Start();
		}
		#endregion

	}
}
