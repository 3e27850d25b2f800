namespace Devart.Shell
{
  /// <summary>
  /// Image ids of the shell's image strip that the forms name rather than number, looked up
  /// through ServiceManager.Images.GetImageIndex. Warning is the id the main form helper uses for
  /// the same warning glyph.
  /// </summary>
  internal static class ImageIndexes
  {
    public const int Warning = 21;
  }
}
