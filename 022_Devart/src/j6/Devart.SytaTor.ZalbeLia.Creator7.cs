/*
 * Collects a position for each controller and raises Elapsed once, after a timer delay, with a
 * copy of all of them. Schedule stores or replaces a controller's position and stops the timer,
 * and Cancel drops it; neither one starts the timer. Commit starts the timer, but only when
 * something changed since the last commit and positions are still pending. On a tick the timer
 * stops, handlers get a snapshot dictionary, and the pending set is always cleared afterwards,
 * even when a handler throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Timer = System.Windows.Forms.Timer;
using Devart.SytaTor;

namespace j6
{
  internal class DelayedPositionNotifier : IDisposable
  {
    private Timer timer;
    private bool changed;
    private int delay;
    private List<ZalbeLiaFeature> features;
    private Dictionary<IZalbeLiaController, Point> pendingPositions;

    public event EventHandler<l6n> Elapsed;

    public DelayedPositionNotifier()
    {
      this.timer = new Timer();
      this.timer.Tick += new EventHandler(this.OnTimerTick);
      this.features = new List<ZalbeLiaFeature>();
      this.pendingPositions = new Dictionary<IZalbeLiaController, Point>();
    }

    public int Delay
    {
      get
      {
        return this.delay;
      }
      set
      {
        // The timer never runs faster than 10 ms, while Delay returns the value as set: setting 0
        // gives an interval of 10 but Delay still reads 0.
        this.timer.Interval = value > 10 ? value : 10;
        this.delay = value;
      }
    }

    public List<ZalbeLiaFeature> Features
    {
      get
      {
        return this.features;
      }
    }

    public void Schedule(IZalbeLiaController controller, Point position)
    {
      this.changed = true;
      this.timer.Stop();
      // Removing before adding replaces an earlier position for the same controller, where Add
      // alone would throw.
      this.pendingPositions.Remove(controller);
      this.pendingPositions.Add(controller, position);
    }

    public void Cancel(IZalbeLiaController controller)
    {
      this.changed = true;
      this.pendingPositions.Remove(controller);
    }

    public void Commit()
    {
      if (!this.changed)
        return;
      this.changed = false;
      this.timer.Stop();
      if (this.pendingPositions.Count <= 0)
        return;
      this.timer.Start();
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
      this.timer.Stop();
      try
      {
        if (this.Elapsed == null)
          return;
        // Handlers get a copy, so clearing the pending set in finally does not empty the
        // dictionary they hold.
        this.Elapsed((object) this, new l6n(new Dictionary<IZalbeLiaController, Point>((IDictionary<IZalbeLiaController, Point>) this.pendingPositions)));
      }
      catch (Exception ex)
      {
        // Handler exceptions are passed to ServiceManager.HandleException instead of leaving the
        // tick handler.
        ServiceManager.HandleException((object) this, ex);
      }
      finally
      {
        this.pendingPositions.Clear();
      }
    }

    public void Dispose()
    {
      this.timer.Tick -= new EventHandler(this.OnTimerTick);
      this.timer.Dispose();
      this.pendingPositions.Clear();
    }

    public void Stop()
    {
      this.timer.Stop();
    }

    public void Start()
    {
      this.timer.Start();
    }
  }
}
