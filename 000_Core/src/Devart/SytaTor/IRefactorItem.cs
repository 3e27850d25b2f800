using Devart.Shell;

namespace Devart.SytaTor
{
    /// <summary>
    /// An occurrence that a refactoring (rename) changes: where it stands, its marker in an open editor,
    /// its text before the change, the text it is renamed with and whether it takes part.
    /// </summary>
    public interface IRefactorItem
    {
        ITextAddress Address { get; }

        ITextMarker TextMarker { get; set; }

        string OriginalText { get; set; }

        bool PerformRenaming { get; set; }

        string RenameWithText { get; set; }
    }
}
