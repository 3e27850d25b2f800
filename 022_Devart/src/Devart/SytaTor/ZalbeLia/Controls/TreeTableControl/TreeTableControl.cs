/*
 * Two event-argument classes for the tree table control. ItemCompletedEventArgs pairs a row with
 * the load result its item produced, and both stay fixed once constructed. ExpandedEventArgs has
 * no constructor inputs, and its expansion details are set afterwards through public setters.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
    internal class ItemCompletedEventArgs : System.EventArgs
    {
        readonly LoadUpResult _result;
        readonly TreeTableRow _row;

        public ItemCompletedEventArgs(TreeTableRow row, LoadUpResult result)
        {
            _result = result;
            _row = row;
        }

        public LoadUpResult Result
        {
            get { return _result; }
        }

        public TreeTableRow Row
        {
            get { return _row; }
        }
    }

    internal class ExpandedEventArgs : System.EventArgs
    {
        /// <summary>
        /// These three values start at zero and false until someone sets them, because the
        /// constructor leaves them at their defaults.
        /// </summary>
        int _expandedCount;
        int _expandedRowIndex;
        bool _loading;

        public ExpandedEventArgs()
        {
        }

        public int ExpandedCount
        {
            get { return _expandedCount; }
            set { _expandedCount = value; }
        }

        public int ExpandedRowIndex
        {
            get { return _expandedRowIndex; }
            set { _expandedRowIndex = value; }
        }

        public bool IsLoading
        {
            get { return _loading; }
            set { _loading = value; }
        }
    }
}
