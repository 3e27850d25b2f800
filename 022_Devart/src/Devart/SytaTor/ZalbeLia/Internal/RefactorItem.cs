/*
 * Wraps a CodeRefactorItem with editor-side data: the text marker, original text, matched line and
 * replacement text live on the wrapper, while PerformRenaming and Address read through to the
 * wrapped item, so setting PerformRenaming changes the wrapped item itself. RefactorItemComparer
 * orders wrappers by comparing their wrapped items.
 */
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.Interfaces;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Internal
{
  internal class RefactorItem : IRefactorItem
  {
    private CodeRefactorItem item;
    private ITextMarker textMarker;
    private string originalText;
    private string matchTextLine;
    private string renameWithText;

    public RefactorItem(CodeRefactorItem item)
    {
      // Item has a private setter, so the wrapped item stays fixed after construction.
      Item = item;
    }

    public CodeRefactorItem Item
    {
      get { return item; }
      private set { item = value; }
    }

    public ITextMarker TextMarker
    {
      get { return textMarker; }
      set { textMarker = value; }
    }

    public string OriginalText
    {
      get { return originalText; }
      set { originalText = value; }
    }

    public bool PerformRenaming
    {
      get { return Item.PerformRenaming; }
      set { Item.PerformRenaming = value; }
    }

    public string MatchTextLine
    {
      get { return matchTextLine; }
      set { matchTextLine = value; }
    }

    public string RenameWithText
    {
      get { return renameWithText; }
      set { renameWithText = value; }
    }

    public ITextAddress Address
    {
      get { return Item.Address; }
    }
  }

  internal class RefactorItemComparer : System.Collections.Generic.IComparer<RefactorItem>
  {
    /// <summary>
    /// One static CodeRefactorItemComparer is shared by every RefactorItemComparer instance.
    /// </summary>
    private static readonly CodeRefactorItemComparer itemComparer = new CodeRefactorItemComparer();

    public int Compare(RefactorItem x, RefactorItem y)
    {
      return itemComparer.Compare(x.Item, y.Item);
    }
  }

  internal class RefactorItemTag
  {
  }
}
