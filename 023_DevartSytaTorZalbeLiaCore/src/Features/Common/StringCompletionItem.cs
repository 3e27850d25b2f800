using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common;

public class StringCompletionItem : KeywordItem
{
    public StringCompletionItem(string text)
        : base(CompletionNodeTypes.String, text, TokenCategory.Default)
    {
    }

    /// <summary>
    /// -1 shows no image for plain string items.
    /// </summary>
    public override int ImageIndex => -1;
}
