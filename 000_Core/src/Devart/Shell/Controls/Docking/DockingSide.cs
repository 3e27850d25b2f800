namespace Devart.Shell.Controls.Docking
{
  /// <summary>
  /// Where a panel is docked. The values are those of the dock manager's docking styles, and
  /// are converted to them by number.
  /// </summary>
  public enum DockingSide
  {
    Float = 0,
    Top = 1,
    Bottom = 2,
    Left = 3,
    Right = 4,
    Fill = 5
  }
}
