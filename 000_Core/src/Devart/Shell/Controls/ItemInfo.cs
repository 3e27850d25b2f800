namespace Devart.Shell.Controls
{
  /// <summary>
  /// One entry of a category list view: its key name, the text shown, the description shown
  /// under the list and its place in the order (-1: sorted by display name after the ordered ones).
  /// </summary>
  public class ItemInfo
  {
    protected ImagePair images;

    public string Name;
    public string DisplayName;
    public string Description;
    public int DisplayOrder = -1;

    /// <summary>The entry's images; null when it has none.</summary>
    public virtual ImagePair Images
    {
      get { return images; }
    }

    public override string ToString()
    {
      return DisplayName ?? Name ?? string.Empty;
    }
  }
}
