/*
 * Subclasses the DevExpress tree list to change its keyboard, click and editor behaviour. Left and
 * Right without modifiers collapse or expand the focused node, and Ctrl+Space toggles its
 * selection. A click on the node that was already focused starts a wait of one system double-click
 * interval. During that wait, editor requests are cancelled and further clicks are counted. After
 * the wait, the editor opens only if exactly one click happened and an editor request was
 * cancelled. The three fields `_isWaitingExtraClick`, `_doubleClickCounter` and `_showOnDelay`
 * carry this state between `OnMouseUp`, `RaiseShowingEditor` and `HandleExtraClick`.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using System.Threading.Tasks;

namespace Devart.SytaTor
{
    public class FixedTreeList : TreeList
    {
        private bool _isEditorPressed;


        private bool _isWaitingExtraClick;
        private bool _showOnDelay;
        private int _doubleClickCounter;
        private TreeListNode _nodeFocusedOnLastMouseUp;
        /// <summary>
        /// While the active editor is a text editor, it is painted with the row appearance instead
        /// of the base highlight.
        /// </summary>
        protected override AppearanceObject GetActiveEditorHighAppearance()
        {
            if (_isEditorPressed)
            return ViewInfo.PaintAppearance.Row;
            return base.GetActiveEditorHighAppearance();
        }

        protected override RepositoryItem RequestCellEditor(CellInfo cell)
        {
            RepositoryItem editor = base.RequestCellEditor(cell);
            // This flag is refreshed on every editor request and read by
            // `GetActiveEditorHighAppearance`.
            _isEditorPressed = editor is RepositoryItemTextEdit;
            return editor;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var handled = false;
            TreeListNode node = FocusedNode;
            if (node != null)
            {
                // Ctrl+Space is checked only when the key was not a plain Left or Right.
                handled = HandleExpanding(node, e);
                if (!handled)
                    handled = HandleSelecting(node, e);
            }

            e.Handled = handled;
            base.OnKeyDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                base.OnMouseUp(e);
                return;
            }

            // A release over a different focused node only records that node and drops any pending
            // delayed show; the base handler is skipped in this case.
            if (FocusedNode != _nodeFocusedOnLastMouseUp)
            {
                _showOnDelay = false;
                _nodeFocusedOnLastMouseUp = FocusedNode;
                return;
            }

            // While waiting, each extra release raises the counter, so a double click makes it 2
            // and the editor stays closed.
            if (_isWaitingExtraClick)
                _doubleClickCounter++;
            else
                HandleExtraClick();
            base.OnMouseUp(e);
        }

        protected override void RaiseShowingEditor(ref bool cancel)
        {
            base.RaiseShowingEditor(ref cancel);
            // Requests made during the wait are cancelled and remembered; outside the wait, the
            // flag is reset to false.
            cancel |= _isWaitingExtraClick;
            _showOnDelay = _isWaitingExtraClick;
        }

        private bool HandleExpanding(TreeListNode node, KeyEventArgs e)
        {
            if (e.Modifiers != Keys.None)
                return false;

            switch (e.KeyCode)
            {
                case Keys.Left:
                    if (node.Expanded)
                        node.Expanded = false;
                    break;
                case Keys.Right:
                    if (!node.Expanded)
                        node.Expanded = true;
                    break;
                default:
                    return false;
            }

            return true;
        }

        private bool HandleSelecting(TreeListNode node, KeyEventArgs e)
        {
            var result = e.Modifiers == Keys.Control && e.KeyCode == Keys.Space;
            if (result)
                node.Selected = !node.Selected;
            return result;
        }

        private async void HandleExtraClick()
        {
            _doubleClickCounter = 1;
            _isWaitingExtraClick = true;
            try
            {
                // Because the method is `async void`, `OnMouseUp` returns at once and the rest
                // runs after the delay.
                await Task.Delay(SystemInformation.DoubleClickTime);
            }
            finally
            {
                _isWaitingExtraClick = false;
            }

            try
            {
                // For example, one click plus a cancelled request gives counter 1 and
                // `_showOnDelay` true, so the editor opens.
                if (_doubleClickCounter == 1 && _showOnDelay)
                    ShowEditor();
            }
            finally
            {
                _doubleClickCounter = 0;
                _showOnDelay = false;
            }
        }
    }
}
