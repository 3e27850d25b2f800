// Stand-in for the enums and event arguments of DevExpress.XtraBars.Docking: where a dock panel stands, whether it
// shows, and what the dock manager tells about panels being activated, docked, shown and closed.
using System;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.XtraBars.Docking
{
  public enum DockingStyle
  {
    Float,
    Top,
    Bottom,
    Left,
    Right,
    Fill
  }

  public enum DockVisibility
  {
    Visible,
    Hidden,
    AutoHide
  }

  /// <summary>What a panel was doing when a drag was reset.</summary>
  public enum DockPanelState
  {
    Regular,
    Dragging,
    Sizing
  }

  public class DockPanelEventArgs : EventArgs
  {
    public DockPanelEventArgs(DockPanel panel)
    {
      Panel = panel;
    }

    public DockPanel Panel { get; private set; }
  }

  public class DockPanelCancelEventArgs : DockPanelEventArgs
  {
    public DockPanelCancelEventArgs(DockPanel panel)
      : base(panel)
    {
    }

    public bool Cancel { get; set; }
  }

  public class ActivePanelChangedEventArgs : DockPanelEventArgs
  {
    public ActivePanelChangedEventArgs(DockPanel panel, DockPanel oldPanel)
      : base(panel)
    {
      OldPanel = oldPanel;
    }

    public DockPanel OldPanel { get; private set; }
  }

  public class VisibilityChangedEventArgs : DockPanelEventArgs
  {
    public VisibilityChangedEventArgs(DockPanel panel, DockVisibility visibility, DockVisibility oldVisibility)
      : base(panel)
    {
      Visibility = visibility;
      OldVisibility = oldVisibility;
    }

    public DockVisibility Visibility { get; private set; }

    public DockVisibility OldVisibility { get; private set; }
  }

  public class EndDockingEventArgs : DockPanelEventArgs
  {
    public EndDockingEventArgs(DockPanel panel, bool canceled, DockPanel target, DockingStyle dock)
      : base(panel)
    {
      Canceled = canceled;
      TargetPanel = target;
      Dock = dock;
    }

    public bool Canceled { get; private set; }

    public DockPanel TargetPanel { get; private set; }

    public DockingStyle Dock { get; private set; }
  }

  public delegate void DockPanelEventHandler(object sender, DockPanelEventArgs e);

  public delegate void DockPanelCancelEventHandler(object sender, DockPanelCancelEventArgs e);

  public delegate void ActivePanelChangedEventHandler(object sender, ActivePanelChangedEventArgs e);

  public delegate void VisibilityChangedEventHandler(object sender, VisibilityChangedEventArgs e);

  public delegate void EndDockingEventHandler(object sender, EndDockingEventArgs e);
}
