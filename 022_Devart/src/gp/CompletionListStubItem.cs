using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Refactor.Rename;
using Devart.Windows.Forms.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace gp
{
    /// <summary>
    /// Represtes empty list to show when ZalbeLia query's info colecting
    /// </summary>
    internal class CompletionListStubItem : ICompletionItem
    {
        private readonly IIncompletesStorage storage;
        private CompletionTextOptions options;

        /// <summary>
        /// Initializes a new instance of CompletionListStubItem
        /// </summary>
        /// <param name="storage">The storage</param>
        public CompletionListStubItem( IIncompletesStorage storage )
        {
            this.storage = storage;
        }

        /// <summary>
        /// Gets item's image
        /// </summary>
        public ImageResource Image
        {
            get { return null; }
        }

        /// <summary>
        /// Gets item's overlay
        /// </summary>
        public ImageResource Overlay
        {
            get { return null; }
        }

        /// <summary>
        /// Gets incomplete storage
        /// </summary>
        public IIncompletesStorage Storage
        {
            get { return this.storage; }
        }

        public bool CanSelectAsBestMatch => false;

        public bool IsCodeItem => false;

        /// <summary>
        /// Gets the text for the item
        /// </summary>
        public string Text
        {
            get { return ZalbeLiaSR.LoadingNotification; }
        }

        public bool IsFormattingAllowed
        {
            get { return false; }
        }

        /// <summary>
        /// The options are only stored and never read inside this class.
        /// </summary>
        public CompletionTextOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        /// <summary>
        /// Gets the action for the item
        /// </summary>
        /// <param name="position">The position in text item has been completed with</param>
        public TreeCellAction GetAction( int position )
        {
            return TreeCellAction.None;
        }
    }
}
