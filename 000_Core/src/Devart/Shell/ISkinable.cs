namespace Devart.Shell
{
  /// <summary>
  /// A diagram part (theme element, overview) that takes its colours from the shell's visual style when it changes.
  /// </summary>
  public interface ISkinable
  {
    void UpdateVisualStyle(IVisualStyleService visualStyle);
  }
}
