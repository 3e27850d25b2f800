using System.Drawing;

namespace Devart.Shell.Controls.Docking
{
  /// <summary>
  /// Adds panels to the main window's dock manager and removes them.
  /// </summary>
  public interface IDockingManager
  {
    IDockPanel AddPanel(DockingSide side);

    /// <summary>Adds a floating panel at the given screen location.</summary>
    IDockPanel AddPanel(Point location);

    void RemovePanel(IDockPanel dockPanel);
  }
}
