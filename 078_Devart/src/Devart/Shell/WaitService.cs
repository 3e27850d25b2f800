/*
 * Nests wait cursors: each Start pushes the cursor to restore and each Stop pops one. After the
 * outermost Stop the wait cursor stays on, and a one-shot 100 ms timer posts a switch to the
 * default cursor through ServiceManager.SyncInvoke; a Start in between cancels that switch.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Threading;

namespace Devart.Shell
{
	internal class WaitService : IWaitService
	{
		private System.Threading.Timer timer;
		EventHandler setCurrentCursor;
		private Stack cursors = new Stack();
		Cursor lastWaitCursor;

		public WaitService()
		{
			setCurrentCursor += new EventHandler(timer_SetCurrentCursor);
			// Due time -1 keeps the timer off until Stop arms it; period 0 makes it fire once.
			timer = new System.Threading.Timer(new TimerCallback(timerCallback), null, -1, 0);
		}
		
		public Cursor DefaultWaitCursor
		{
			get { return Cursors.WaitCursor; }
		}

		public void Unload()
		{
			timer.Dispose();
		}

		public void Start()
		{
			Start(DefaultWaitCursor);
		}

		public void Start(Cursor waitCursor)
		{			
			timer.Change(-1, 0);
			if (cursors.Count > 0)
				cursors.Push(lastWaitCursor);
			else
				cursors.Push(Cursors.Default);
				
			if (Cursor.Current != waitCursor)
				Cursor.Current = waitCursor;
				
			lastWaitCursor = waitCursor;
		}

		/// <summary>
		/// Calls have to pair with Start: with an empty stack, Pop throws.
		/// </summary>
		public void Stop()
		{
			if (cursors.Count > 1)
			{
				Cursor cursor = (Cursor)cursors.Pop();
				lastWaitCursor = cursor;
				if (Cursor.Current != cursor)
					Cursor.Current = cursor;
			}
			else
			{
				cursors.Pop();
				Cursor.Current = Cursors.WaitCursor;
				timer.Change(100, 0);
			}
		}

		void timer_SetCurrentCursor(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.Default;
		}

		void timerCallback(object state)
		{
			ServiceManager.SyncInvoke.BeginInvoke(setCurrentCursor, new object[] { this, EventArgs.Empty });
		}
	}
}
