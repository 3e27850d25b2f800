using System;
using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// The property browser: the objects it shows, which follow the selection of the active window,
  /// and the filter of the components it lists.
  /// </summary>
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
