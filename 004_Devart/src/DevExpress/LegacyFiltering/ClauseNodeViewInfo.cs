/*
 * Gives clause nodes of the filter tree a view info whose height is the control's fixed node
 * height and whose width is the width of its text.
 */
namespace DevExpress.LegacyFiltering {
    using System.Windows.Forms;
    using DevExpress.Data;
    using DevExpress.Data.Access;
    using DevExpress.Data.Filtering;
    using DevExpress.Data.Filtering.Helpers;
    using DevExpress.Utils;
    using DevExpress.Utils.Drawing;
    using DevExpress.Utils.Localization;
    using DevExpress.XtraEditors.Drawing;
    using DevExpress.XtraEditors.Filtering;
    using DevExpress.XtraEditors.Popup;
    using DevExpress.XtraEditors.ViewInfo;
    public class ClauseNodeViewInfo : NodeViewInfo {
        public ClauseNodeViewInfo(Node owner) : base(owner) { }
        /// <summary>
        /// Casts the stored owner back to ClauseNode, so this view info fits only clause nodes.
        /// </summary>
        public new ClauseNode Owner { 
            get { return (ClauseNode)fOwner; }
        }
        public override int Height {
            get { return ControlViewInfo.NodeHeight; }
        }
        public override int Width {
            get { 
                return TextWidth;
            }
        }
        /// <summary>
        /// Left empty, so bounds here come only from the text measuring that CalcSizes triggers.
        /// </summary>
        public override void UpdateBounds() {
        }
    }
}
