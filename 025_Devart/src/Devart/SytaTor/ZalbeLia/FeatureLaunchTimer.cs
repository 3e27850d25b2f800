/*
 * Collects controllers with their positions and raises FeatureStarted with all of them as one
 * batch once the interval elapses. Add stops the countdown and replaces any earlier entry for the
 * same controller. Restart must then be called to count again, and it starts the timer only when
 * something changed and at least one controller is queued. Each tick fires once: the timer stops,
 * handlers run, any exception goes to the shell's handler, and the queue is cleared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  internal class FeatureLaunchTimer : IDisposable
  {
    Timer timer;
    bool changed;
    int timerInterval;
    List<ZalbeLiaFeature> forcedFeatures;
    Dictionary<IZalbeLiaController, Point> controllers;

    public event EventHandler<FeatureStartedEventArgs> FeatureStarted;

    public FeatureLaunchTimer()
    {
      this.timer = new Timer();
      this.timer.Tick += new EventHandler(Timer_Tick);
      this.forcedFeatures = new List<ZalbeLiaFeature>();
      this.controllers = new Dictionary<IZalbeLiaController, Point>();
    }

    public int TimerInterval
    {
      get
      {
        return this.timerInterval;
      }

      set
      {
        // The timer never runs below 10 ms, but the getter returns the raw value: setting 5 runs a
        // 10 ms timer while TimerInterval reads 5.
        this.timer.Interval = value > 10 ? value : 10;
        this.timerInterval = value;
      }
    }

    public List<ZalbeLiaFeature> ForcedFeature
    {
      get
      {
        return this.forcedFeatures;
      }
    }

    public void Add(IZalbeLiaController controller, Point position)
    {
      this.changed = true;
      this.timer.Stop();
      this.controllers.Remove(controller);
      this.controllers.Add(controller, position);
    }

    public void Remove(IZalbeLiaController controller)
    {
      this.changed = true;
      this.controllers.Remove(controller);
    }

    public void Restart()
    {
      if (this.changed)
      {
        this.changed = false;
        this.timer.Stop();
        if (controllers.Count > 0)
        {
          this.timer.Start();
        }
      }
    }

    void Timer_Tick(object sender, EventArgs e)
    {
      this.timer.Stop();
      try
      {
        EventHandler<FeatureStartedEventArgs> eventHandler = this.FeatureStarted;
        if (eventHandler != null)
        {
          // Handlers get the live dictionary, which the finally block clears, so they must copy
          // anything they need afterwards.
          eventHandler(this, new FeatureStartedEventArgs(this.controllers));
        }
      }
      catch (Exception ex)
      {
        ServiceManager.HandleException(this, ex);
      }
      finally
      {
        this.controllers.Clear();
      }
    }

    public void Dispose()
    {
      this.timer.Tick -= new EventHandler(Timer_Tick);
      this.timer.Dispose();
      this.controllers.Clear();
    }
  }
}
