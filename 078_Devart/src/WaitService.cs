/*
 * Shows a wait cursor for nested busy sections. Start pushes the cursor to restore later and shows
 * the requested one; Stop pops back to the previous cursor. When the outermost section ends, Stop
 * arms a 100 ms one-shot timer whose callback posts SetCursorToDefault through
 * ServiceManager.SyncInvoke, so the cursor is reset later through that invoker rather than on the
 * timer thread.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using Devart.Shell;

internal class WaitService : IWaitService
{
	private System.Threading.Timer FUp;
	private System.EventHandler FOnUp;
	private Cursor FCursor;
	private Stack FStack = new Stack();

	public WaitService()
	{
		FOnUp += new EventHandler(SetCursorToDefault);
		FUp = new System.Threading.Timer(new TimerCallback(SetUpEvent), null, Timeout.Infinite, 0);
	}

	public Cursor DefaultWaitCursor
	{
		get { return Cursors.WaitCursor; }
	}



	public void Unload()
	{
		FUp.Dispose();
	}

	public void Start()
	{
		Start(DefaultWaitCursor);
	}

	public void Start(Cursor waitCursor)
	{   
		// Cancels any pending reset, so a quick Stop followed by Start keeps the wait cursor
		// shown.
		FUp.Change(Timeout.Infinite, 0);
		if (FStack.Count > 0)
			FStack.Push(FCursor);
		else
			FStack.Push(Cursors.Default);
		if (Cursor.Current != waitCursor)
			Cursor.Current = waitCursor;
		FCursor = waitCursor;
	}

	public void Stop()
	{
		if (FStack.Count > 1)
		{
			Cursor cursor = (Cursor)FStack.Pop();
			FCursor = cursor;
			if (Cursor.Current != cursor)
				Cursor.Current = cursor;
		}
		else
		{
			FStack.Pop();
			Cursor.Current = Cursors.WaitCursor;
			FUp.Change(100, 0);
		}
	}

	private void SetCursorToDefault(object sender, EventArgs e)
	{ Cursor.Current = Cursors.Default; }

	private void SetUpEvent(object state)
	{
		ServiceManager.SyncInvoke.BeginInvoke(FOnUp, new object[] { this, EventArgs.Empty });
	}
}
