using System;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Event argument for the item check changing event of the parameters list.
    /// </summary>
    public class ItemCheckedEventArgs : EventArgs
    {
        #region fields

        /// <summary>
        /// Immutable data for one check change in the parameters list.
        /// </summary>
        private ICompletionItem item;
        private int internalIndex;
        private System.Windows.Forms.CheckState checkState;

        #endregion

        #region constructors

        /// <summary>
        /// Creates new ItemCheckedEventArgs object with required parameters.
        /// </summary>
        /// <param name="item">Checked item.</param>
        /// <param name="internalIndex">Checked item internal list index.</param>
        /// <param name="checkState">The state of the item.</param>
        public ItemCheckedEventArgs(ICompletionItem item, int internalIndex, System.Windows.Forms.CheckState checkState)
        {
            this.item = item;
            this.internalIndex = internalIndex;
            this.checkState = checkState;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets checked item.
        /// </summary>
        public ICompletionItem Item
        {
            get { return item;  }
        }

        /// <summary>
        /// Gets internal index of the checked item in the container.
        /// </summary>
        public int InternalIndex
        {
            get { return internalIndex; }
        }

        /// <summary>
        /// Gets the current state of the check box.
        /// </summary>
        public System.Windows.Forms.CheckState CheckState
        {
            get { return checkState; }
        }

        /// <summary>
        /// Gets boolean value indicating whether the item is checked.
        /// </summary>
        public Boolean IsChecked
        {
            // An indeterminate state counts as unchecked; only Checked returns true.
            get { return checkState == System.Windows.Forms.CheckState.Checked; }
        }

        #endregion
    };
}
