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

    /// <summary>The clause editors' button glyphs (move, add, sort): no strip of the tree holds them, so the buttons show none.</summary>
    public const int Forward = -1, Backward = -1, Up = -1, Down = -1, Add = -1, Asc = -1, Desc = -1;
  }
}
