using Devart.SytaTor.DeclarationRepository;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor
{
    /// <summary>An entry of the member list (a declaration, a keyword, a snippet): its text and images, and how it is inserted.</summary>
    public interface ICompletionItem
    {
        string Text { get; }

        ImageResource Image { get; }

        ImageResource Overlay { get; }

        CompletionTextOptions Options { get; }

        bool IsFormattingAllowed { get; }

        bool CanSelectAsBestMatch { get; }

        bool IsCodeItem { get; }
    }
}
