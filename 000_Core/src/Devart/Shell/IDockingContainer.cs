namespace Devart.Shell
{
  /// <summary>
  /// A form that holds docked windows and tracks which of them is active.
  /// </summary>
  public interface IDockingContainer
  {
    IWindow ActiveWindow { get; set; }
  }
}
