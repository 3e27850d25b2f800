/*
 * Batches repaint requests for the panes of a text compare control and flushes them when the
 * outermost update scope ends. Callers queue controls or compare units through Refresh. Each
 * request passes through component_DirtyChanged, which opens its own BeginUpdate/EndUpdate scope,
 * so a request made outside any batch is flushed at once, while one made inside a batch waits for
 * the outer EndUpdate. RefreshAll suspends painting of the compare control until that outer
 * EndUpdate resumes it. Invalidate works apart from the batch and delays invalidation per control
 * with a timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.SytaTor.TextComparer
{
  public class CompareDrawManager
  {
    /// <summary>
    /// Pending requests keyed by the wrapped control or unit; the value is true when any request
    /// for that object asked for a synchronous repaint rather than an invalidation.
    /// </summary>
    Dictionary<DrawObject, bool> drawObjects = new Dictionary<DrawObject, bool>();
    Dictionary<Control, Timer> invalidatingControls = new Dictionary<Control, Timer>();
    /// <summary>
    /// Set by RefreshAll after it suspends painting and cleared by the outermost EndUpdate when
    /// painting resumes, so painting is suspended at most once per batch.
    /// </summary>
    bool parentAlreadyRegistered;
    readonly TextCompareControl compareControl;
    int updateCount;

    public CompareDrawManager(TextCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    #region Private Classes

    /// <summary>
    /// Lets controls and units share one pending dictionary: equality and hashing go through the
    /// wrapped object's reference, so two wrappers of the same object merge into one entry.
    /// </summary>
    private abstract class DrawObject : IComparable<DrawObject>
    {
      public abstract object InternalObject { get; }
      public abstract void Refresh(bool redraw);

      #region Overriades
      public override bool Equals(object obj)
      {
        return (obj as DrawObject).InternalObject == InternalObject;
      }

      public override int GetHashCode()
      {
        return InternalObject.GetHashCode();
      }
      #endregion

      #region IComparable<DrawObject> Members

      /// <summary>
      /// Orders by whether the object wraps a unit; false sorts before true, so plain controls are
      /// refreshed before compare units in each flush pass.
      /// </summary>
      public int CompareTo(DrawObject other)
      {
        return (this is UnitDrawObject).CompareTo(other is UnitDrawObject);
      }
      #endregion
    }

    private class ControlDrawObject : DrawObject
    {
      readonly Control control;

      public ControlDrawObject(Control value)
      {
        control = value;
      }

      public override object InternalObject
      {
        get { return control; }
      }

      public override void Refresh(bool redraw)
      {
        if (control.Visible)
        {
          if (redraw)
            control.Refresh();
          else
            control.Invalidate();
        }
      }
    }

    private class UnitDrawObject : DrawObject
    {
      readonly CompareUnit unit;

      public UnitDrawObject(CompareUnit value)
      {
        unit = value;
      }

      public override object InternalObject
      {
        get { return unit; }
      }

      public override void Refresh(bool redraw)
      {
        if (unit.HostPanel != null && unit.HostPanel.Visible && unit.Editor != null)
          unit.Editor.Redraw(redraw);
      }
    }
    #endregion

    #region Public methods

    public void BeginUpdate()
    {
      BeginUpdate(false);
    }

    /// <summary>
    /// The count is raised before RefreshAll runs, so the suspension it starts lasts until this
    /// batch's EndUpdate and not only until RefreshAll's own nested pair.
    /// </summary>
    public void BeginUpdate(bool fullRefresh)
    {
      updateCount++;
      if (fullRefresh)
        RefreshAll();
    }

    public void EndUpdate()
    {
      try
      {
        if (updateCount == 1)
        {
          Dictionary<DrawObject, bool> updatedObjects = new Dictionary<DrawObject, bool>();
          // Synchronous repaints are allowed only when more than 1000 ms have passed since the
          // control's last update tick; otherwise every request only invalidates. Example: last
          // update at tick 5000 and now 5800 gives 800, so even a request queued with redraw true
          // only invalidates.
          bool excesTime = Environment.TickCount - compareControl.GetLastUpdateTickCount() > 1000;
          while (drawObjects.Count > 0)
          {
            // The dictionary is swapped before refreshing because a refresh may queue new
            // requests; their own EndUpdate sees a count above 1 and does not flush, so they land
            // in the fresh dictionary and are handled by the next pass, while updatedObjects keeps
            // any object from being refreshed twice in one flush.
            Dictionary<DrawObject, bool> oldDrawObjects = drawObjects;
            drawObjects = new Dictionary<DrawObject, bool>();
            List<DrawObject> l = new List<DrawObject>(oldDrawObjects.Keys);
            l.Sort();
            foreach (DrawObject drawObject in l)
            {
              bool redraw = oldDrawObjects[drawObject];
              if (!updatedObjects.ContainsKey(drawObject))
              {
                drawObject.Refresh(excesTime && redraw);
                updatedObjects.Add(drawObject, redraw);
              }
            }
          }
          if (parentAlreadyRegistered)
          {
            parentAlreadyRegistered = false;
            UnsafeNativeMethods.SendMessage(compareControl.Handle, 0xB, 1, 0);
            compareControl.Refresh();
          }
        }
      }
      finally
      {
        // Runs even when a refresh throws, which keeps the nesting count balanced.
        updateCount--;
      }
    }

    public void Refresh(CompareUnit unit, bool redraw)
    {
      component_DirtyChanged(new UnitDrawObject(unit), redraw);
    }

    public void Refresh(Control control, bool redraw)
    {
      component_DirtyChanged(new ControlDrawObject(control), redraw);
    }

    /// <summary>
    /// Each call with a positive timeout restarts the control's timer, so the control is
    /// invalidated once, timeOut milliseconds after the last call. A zero or negative timeout stops
    /// any running timer and invalidates at once.
    /// </summary>
    public void Invalidate(Control control, int timeOut)
    {
      Timer oldTimer;
      invalidatingControls.TryGetValue(control, out oldTimer);
      if (oldTimer == null)
      {
        if (timeOut > 0)
        {
          oldTimer = new Timer();
          invalidatingControls.Add(control, oldTimer);
          oldTimer.Tick += delegate
          {
            oldTimer.Stop();
            control.Invalidate();
          };
        }
      }
      else
        oldTimer.Stop();
      if (timeOut > 0)
      {
        oldTimer.Interval = timeOut;
        // A Win32Exception from Start is swallowed, and then no delayed invalidation happens.
        try
        {
          oldTimer.Start();
        }
        catch (Win32Exception)
        { }
      }
      else
        control.Invalidate();
    }

    /// <summary>
    /// Does nothing before the handle exists or while painting is already suspended. Called outside
    /// a batch, its own BeginUpdate makes the count 1, so the EndUpdate in the finally resumes
    /// painting at once; inside BeginUpdate(true) the count reaches 2, and painting stays suspended
    /// until the outer EndUpdate.
    /// </summary>
    public void RefreshAll()
    {
      if (!parentAlreadyRegistered && compareControl.IsHandleCreated)
      {
        BeginUpdate();
        try
        {
          UnsafeNativeMethods.SendMessage(compareControl.Handle, 0xB, 0, 0);
          parentAlreadyRegistered = true;
        }
        finally
        {
          EndUpdate();
        }
      }
    }
    #endregion

    /// <summary>
    /// Merges a request by OR-ing the redraw flags: true followed by false for the same object
    /// keeps true.
    /// </summary>
    private void component_DirtyChanged(DrawObject drawObject, bool redraw)
    {
      BeginUpdate();
      try
      {
        bool oldRedraw;
        if (drawObjects.TryGetValue(drawObject, out oldRedraw))
          redraw |= oldRedraw;
        drawObjects[drawObject] = redraw;
      }
      finally
      {
        EndUpdate();
      }
    }
  }
}
