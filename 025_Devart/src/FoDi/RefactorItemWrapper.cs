/*
 * Adapts a CodeRefactorItem to the IRefactorItem interface. The renaming flag and the address read
 * through to the wrapped item, so changes are visible through both objects. The marker, original
 * text, matched line and replacement text are stored only on the wrapper. The wrapped item is set
 * at construction and has no public setter.
 */
using Devart.Shell;
using Devart.Shell.UI;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Refactor;
namespace FoDi
{
    internal class RefactorItemWrapper : IRefactorItem
    {
        private CodeRefactorItem codeRefactorItem;
        private ITextMarker textMarker;
        private string originalText;
        private string matchTextLine;
        private string renameWithText;

        public RefactorItemWrapper(CodeRefactorItem a)
        {
            SetCodeRefactorItem(a);
        }

        public CodeRefactorItem GetCodeRefactorItem()
        {
            return codeRefactorItem;
        }

        private void SetCodeRefactorItem(CodeRefactorItem a)
        {
            codeRefactorItem = a;
        }

        #region IRefactorItem Members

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

        /// <summary>
        /// Setting this writes straight into the wrapped item, not into a wrapper field; if the
        /// wrapped item is null, both accessors throw.
        /// </summary>
        public bool PerformRenaming
        {
            get { return this.GetCodeRefactorItem().PerformRenaming; }
            set { this.GetCodeRefactorItem().PerformRenaming = value; }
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
            get { return this.GetCodeRefactorItem().Address; }
        }

        #endregion
    }
}
