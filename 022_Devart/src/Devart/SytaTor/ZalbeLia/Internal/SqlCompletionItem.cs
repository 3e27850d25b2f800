/*
 * The base completion item, holding display text, filter parts, kind, optional images and mutable
 * text options.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Windows.Forms.Drawing;
using System.Diagnostics;
using System.Runtime.CompilerServices;

#nullable enable
namespace Devart.SytaTor.ZalbeLia.Internal
{
  [DebuggerDisplay("{Text} ({ItemType})")]
  internal class SqlCompletionItem : IFilterableItem, ICompletionItem
  {
    private readonly CompletionItemKind itemType;
    /// <summary>
    /// Always true, since it is readonly and only ever set by this initializer.
    /// </summary>
    private readonly bool canSelectAsBestMatch = true;
    private readonly string[] filterParts;
    private readonly ImageResource? image;
    private readonly ImageResource? overlay;
    private readonly string text;
    private CompletionTextOptions options;
    private readonly string? startText;

    /// <summary>
    /// This constructor uses the text as the only filter part and keeps a start text. The other
    /// constructor leaves the start text null.
    /// </summary>
    public SqlCompletionItem(
      string text,
      string startText,
      CompletionItemKind itemType,
      ImageResource? image,
      ImageResource? overlay)
      : this(text, new string[1]{ text }, itemType, image, overlay)
    {
      this.startText = startText;
    }

    public SqlCompletionItem(
      string text,
      string[] filterParts,
      CompletionItemKind itemType,
      ImageResource? image,
      ImageResource? overlay)
    {
      this.text = text;
      this.itemType = itemType;
      this.filterParts = filterParts;
      this.image = image;
      this.overlay = overlay;
    }

    [SpecialName]
    public CompletionItemKind GetItemType() => this.itemType;

    public bool CanSelectAsBestMatch => this.canSelectAsBestMatch;

    public string[] FilterParts => this.filterParts;

    public ImageResource? Image => this.image;

    public ImageResource? Overlay => this.overlay;

    /// <summary>
    /// Through ICompletionItem, null images are replaced by ImageResource.Empty, while the public
    /// properties still return null.
    /// </summary>
    ImageResource ICompletionItem.Image => this.image ?? ImageResource.Empty;

    ImageResource ICompletionItem.Overlay => this.overlay ?? ImageResource.Empty;

    public virtual bool IsCodeItem => false;

    public string Text => this.text;

    public virtual bool IsFormattingAllowed => true;

    /// <summary>
    /// The only state that can change after construction, for example set to ForInteractiveOnly by
    /// CompletionItemsBuilder.
    /// </summary>
    public CompletionTextOptions Options
    {
      get => this.options;
      set => this.options = value;
    }

    [SpecialName]
    public string? GetStartText() => this.startText;

    public virtual TreeCellAction GetAction(int key) => TreeCellAction.None;
  }
}
