/*
 * Exposes the current DevExpress bar selection state through a single read-only property that
 * implementers supply.
 */
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.ViewInfo;
using DevExpress.XtraEditors;

namespace CommandBarInterop
{
    internal interface IBarSelectionProvider
    {
        BarSelectionInfo Selection
        {
            get;
        }
    }
}
