using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>A view of the objects of a collection (the security manager's list of users or roles).</summary>
  public interface IDbObjectCollectionViewer
  {
    /// <summary>The object chosen in the view; null when none is.</summary>
    object SelectedObject { get; }

    /// <summary>Raised when the chosen object changes.</summary>
    event EventHandler SelectionChanged;

    /// <summary>Raised when an object is opened (double-clicked or Enter).</summary>
    event EventHandler ObjectSelected;

    /// <summary>Shows the objects of the collection.</summary>
    void Reload(IDbObjectCollection collection);
  }
}
