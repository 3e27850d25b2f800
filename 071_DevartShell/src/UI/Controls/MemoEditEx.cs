/*
 * Repository items that plug custom view-info classes into DevExpress editors. The memo item pairs
 * MemoEditViewInfoEx with MemoExPainter so that HTML text can be laid out and drawn, and the text
 * item uses TextEditEx for its view info.
 */
using DevExpress.Utils.Text;
using DevExpress.Utils.Text.Internal;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.Shell.UI.Controls
{
    internal class RepositoryMemoItemEx : RepositoryItemMemoEdit
    {
        public override BaseEditViewInfo CreateViewInfo()
        {
            return new MemoEditViewInfoEx(this);
        }

        public override BaseEditPainter CreatePainter()
        {
            return new MemoExPainter();
        }
    }

    /// <summary>
    /// Repository text edit
    /// </summary>
    internal class RepositoryItemTextEditEx : RepositoryItemTextEdit
    {
        /// <summary>
        /// The editor is built with TextEditEx as its view info; no custom painter is supplied.
        /// </summary>
        public override BaseEditViewInfo CreateViewInfo()
        {
            return new TextEditEx(this);
        }
    }

}
