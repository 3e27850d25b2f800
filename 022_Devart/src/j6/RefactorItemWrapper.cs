/*
 * Wraps a code refactor item so that it can be used as an IRefactorItem. The address and the
 * renaming flag pass straight through to the wrapped item. The text marker, original text, matched
 * line and replacement text are stored on the wrapper itself.
 */
using Devart.SytaTor.ZalbeLia.Refactor;
namespace j6
{
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia.Refactor;
    using Devart.Shell;

    class RefactorItemWrapper : IRefactorItem
    {
        private CodeRefactorItem item;
        private ITextMarker textMarker;
        private string originalText;
        private string matchTextLine;
        private string renameWithText;

        public RefactorItemWrapper(CodeRefactorItem c)
        {
            this.Item = c;
        }

        public CodeRefactorItem Item { get => this.item; private set => this.item = value; }

        public ITextMarker TextMarker { get => this.textMarker; set => this.textMarker = value; }
        public string OriginalText { get => this.originalText; set => this.originalText = value; }
        /// <summary>
        /// Reads and writes go to the wrapped item's flag, not to a field of the wrapper.
        /// </summary>
        public bool PerformRenaming { get => this.Item.PerformRenaming; set => this.Item.PerformRenaming = value; }
        public string MatchTextLine { get => this.matchTextLine; set => this.matchTextLine = value; }
        public string RenameWithText { get => this.renameWithText; set => this.renameWithText = value; }

        public ITextAddress Address => this.Item.Address;
    }
}
