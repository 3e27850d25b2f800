using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Windows.Forms.Drawing;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#nullable enable
namespace Devart.SytaTor.ZalbeLia.Internal
{
  /// <summary>
  /// A completion item for a join suggestion that carries its own filter parts and text colors. It
  /// always reports itself as a code item.
  /// </summary>
  internal class JoinSuggestionCompletionItem : SqlCompletionItem, IColoredCompletionItem
  {
    private readonly List<TextColor> textColors;

    public JoinSuggestionCompletionItem(string text, string[] filterParts, List<TextColor> textColors, ImageResource? image)
      : base(text, filterParts, CompletionItemKind.JoinSuggestion, image, (ImageResource?) null)
    {
      // The color list is stored as given, not copied.
      this.textColors = textColors;
    }

    public override bool IsCodeItem => true;

    [SpecialName]
    public List<TextColor> GetTextColors() => this.textColors;
  }
}
