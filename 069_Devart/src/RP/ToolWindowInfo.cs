/*
 * Holds one tool window's id, dock name, caption, image index, restore-visibility and pin state;
 * CreateToolWindow chains windows whose Id matches.
 */
using System;

namespace RP {
  /// <summary>
  /// The debugger shows the caption with V for RestoreVisibility and P for Pinned.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("{Caption} (V:{RestoreVisibility} P:{Pinned})")]
  internal class ToolWindowInfo {

    private Guid _id;
    private string _caption;

    public System.Guid Id {
      get { return _id; }
      set { _id = value; }
    }

    private string _dockName;

    public string DockName {
      get { return _dockName; }
      set { _dockName = value; }
    }

    public string Caption { get => _caption; set => _caption = value; }
    public int ImageId { get => _imageId; set => _imageId = value; }
    public bool RestoreVisibility { get => _restoreVisibility; set => _restoreVisibility = value; }
    public bool Pinned { get => _pinned; set => _pinned = value; }

    private int _imageId;
    private bool _restoreVisibility;
    private bool _pinned;
  }
}
