using System.Drawing;

namespace Devart.Shell
{
  /// <summary>The selection of a search target, for searching within the selection.</summary>
  public interface ITargetSelection
  {
    /// <summary>True when there is no selection to search within.</summary>
    bool IsEmpty { get; }

    /// <summary>The selected area in text coordinates (columns and lines).</summary>
    Rectangle ContentRect { get; }

    /// <summary>The selected area in screen coordinates, to keep the find dialog off it.</summary>
    Rectangle ScreenRect { get; }
  }
}
