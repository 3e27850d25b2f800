namespace Devart.Shell
{
  /// <summary>
  /// Ids of the shell's toolbar glyphs in the image repository (the copy database wizard's Deselect All and
  /// Refresh buttons); the strip that held them was not shipped, so the ids are the studio's own, one an image.
  /// </summary>
  public enum GlyphIndex
  {
    ggDeselectAll = 1201,
    ggRefresh = 1202
  }
}
