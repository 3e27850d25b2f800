namespace Devart.Shell
{
  /// <summary>Where the view buttons of a split document window stand.</summary>
  public enum Alignment
  {
    Beginning,
    Top,
    Bottom,
    Right
  }
}
