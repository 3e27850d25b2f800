/*
 * Completion item for a plain string: a keyword item created with the String completion node type,
 * the given text and the default token category.
 */
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common;

public class StringCompletionItem : KeywordItem
{
    public StringCompletionItem(string text)
        : base(CompletionNodeTypes.String, text, TokenCategory.Default)
    {
    }

    /// <summary>
    /// Plain string items show no image.
    /// </summary>
    public override Devart.Windows.Forms.Drawing.ImageResource Image => Devart.Windows.Forms.Drawing.ImageResource.Empty;
}
