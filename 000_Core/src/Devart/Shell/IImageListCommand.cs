using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// A list command whose items are not set one by one but loaded by an action when the list is
  /// opened (in the background when LoadAsync is set); the items may have images of the image
  /// list.
  /// </summary>
  public interface IImageListCommand : ICommand
  {
    IEnumerable<object> Items { get; }

    bool LoadAsync { get; set; }

    /// <summary>
    /// Fills the items and tells which one to highlight.
    /// </summary>
    Action<IListCommandLoadParams> LoadAction { get; set; }

    object SelectedItem { get; set; }

    object HighlightItem { get; }

    IImageCollection ImageList { get; set; }
  }
}
