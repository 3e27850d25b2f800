/*
 * Shows nested wait cursors: Start saves the cursor to restore on a stack and shows the wait
 * cursor, and Stop restores the saved one. When the outermost Stop runs, the wait cursor stays up
 * and a one-shot 100 ms timer resets it to the default on the UI thread through
 * ServiceManager.SyncInvoke. A Start made before then cancels that reset.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

namespace Devart.Shell
{
  class WaitService : IWaitService
  {
    System.Threading.Timer timer;
    Stack cursors = new Stack();
    EventHandler setCurrentCursor;
    Cursor lastWaitCursor = null;

    public WaitService()
    {
      setCurrentCursor += new EventHandler(timer_SetCurrentCursor);
      // Created with an infinite due time, so it does not fire until Stop arms it.
      timer = new System.Threading.Timer(timerCallback, null, Timeout.Infinite, 0);
    }

    public Cursor DefaultWaitCursor
    {
      get
      {
        return Cursors.WaitCursor;
      }
    }

    public void Unload()
    {
      timer.Dispose();
    }

    public void Start()
    {
      this.Start(DefaultWaitCursor);
    }

    public void Start(Cursor waitCursor)
    {
      timer.Change(Timeout.Infinite, 0);
      if (cursors.Count > 0)
      {
        cursors.Push(lastWaitCursor); // рассчет на то, что в стеке нет null
      }
      else
      {
        cursors.Push(Cursors.Default);
      }
      if (Cursor.Current != waitCursor)
      {
        Cursor.Current = waitCursor;
      }
      lastWaitCursor = waitCursor;
    }

    public void Stop()
    {
      if (cursors.Count > 1)
      {
        Cursor current = (Cursor)cursors.Pop();
        lastWaitCursor = current;

        if (Cursor.Current != current)
        {
          Cursor.Current = current;
        }
      }
      else
      {
        cursors.Pop();
        Cursor.Current = Cursors.WaitCursor;
        // Fires once after 100 ms; a period of 0 means no repeat.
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
