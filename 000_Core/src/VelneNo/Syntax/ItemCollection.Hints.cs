using System.Collections.Generic;
using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The completion list's view of an item list (CompletionDropDown reads these): the
  /// description shown in the detail popup, the parent list a sub list was opened from (the
  /// detail popup's second part leads back to it), per-item hints and their font style.
  /// </summary>
  internal partial class ItemCollection
  {
    private IItemCollection parent;

    private readonly List<string> hints = new List<string>();

    private FontStyle textStyle = FontStyle.Regular;

    public string Description
    {
      get { return GetDescription(); }
    }

    /// <summary>The parent list's description (empty for a top list).</summary>
    public string DescriptionFormat
    {
      get { return parent != null ? parent.Description : string.Empty; }
    }

    public bool HasHints
    {
      get { return hints.Count > 0; }
    }

    public IList<string> Hints
    {
      get { return hints; }
    }

    public FontStyle TextStyle
    {
      get { return textStyle; }
      set { textStyle = value; }
    }

    public IItemCollection Parent
    {
      get { return parent; }
      set { parent = value; }
    }
  }
}
