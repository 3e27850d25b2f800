using System;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Provides arguments for ItemChecked event. 
    /// </summary>
    public class ItemCheckedEventArgs : EventArgs
    {
        private ICompletionItem _item;
        /// <summary>
        /// The index is supplied by whoever raises the event; this class neither checks nor
        /// interprets it.
        /// </summary>
        private int _internalIndex;
        private CheckState _checkState;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemCheckedEventArgs"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="internalIndex">The internalIndex of the item</param>
        /// <param name="checkState">State of the check.</param>
        public ItemCheckedEventArgs(ICompletionItem item, int internalIndex, CheckState checkState)		
        {
            this._item = item;
            this._internalIndex = internalIndex;
            this._checkState = checkState;
        }


        /// <summary>
        /// Gets an item that raised ItemChecked event.
        /// </summary>
        /// <value>The item.</value>
        public ICompletionItem Item
        {
            get { return _item; }
        }
        /// <summary>
        /// Gets an internal index of the item that raised ItemChecked event. This id may used as internal field for clients
        /// </summary>
        /// <value>The item.</value>
        public int InternalIndex
        {
            get { return _internalIndex; }
        }
        /// <summary>
        /// Gets a value indicating the state of the item.
        /// </summary>
        /// <value>The state of the check.</value>
        public CheckState CheckState
        {
            get { return this._checkState; }
        }

        /// <summary>
        /// Gets a value indicating whether an item is checked.
        /// </summary>
        /// <value><c>true</c> if this instance is checked; otherwise, <c>false</c>.</value>
        public bool IsChecked
        {
            // Indeterminate counts as not checked; read CheckState to tell it apart from
            // Unchecked.
            get { return this._checkState == CheckState.Checked; }
        }
    }

}
