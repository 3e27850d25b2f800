using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// The property browser: the objects it shows, which follow the selection of the active window,
  /// and the filter of the components it lists.
  /// </summary>
  [Guid("35E35955-274C-4D11-B439-64B0B77871A3")]
  public interface IPropertyBrowserService
  {
    bool AllowShowDescription { get; set; }

    object SelectedObject { get; set; }

    ICollection SelectedObjects { get; set; }

    /// <summary>The property browser's tool window.</summary>
    IWindow Window { get; }

    event BrowseObjectChangedEventHandler SelectionChanged;

    event EventHandler<SelectableListFilterEventArgs> SelectableListFilter;

    void ClearSelectedObject();

    /// <summary>Takes the selection of the active window again; forced, at once and even when unchanged.</summary>
    void UpdateSelectedObject(bool forceRefreshProperties);
  }
}
