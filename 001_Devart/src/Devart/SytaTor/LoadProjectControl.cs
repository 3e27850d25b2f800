/*
 * Holds the load-project control's fields: the layout panel, group box, button and text box, plus
 * the bar manager and popup menu created at runtime.
 */
namespace Devart.SytaTor
{
    partial class LoadProjectControl
    {
        private System.Windows.Forms.TableLayoutPanel tlpLoadProjectPanel;
        private DevExpress.XtraEditors.GroupControl gbTemplate;
        private DevExpress.XtraEditors.DropDownButton btTemplate;
        private DevExpress.XtraEditors.TextEdit edTemplate;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.PopupMenu popupMenu;
    }
}
