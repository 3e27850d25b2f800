#region Using

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;

#endregion

namespace Devart.SytaTor.Controls.Internals
{
    /// <summary>
    /// Repository item for SytaTorProgressBarControl; its EditorTypeName must match the name
    /// registered in that control's static constructor.
    /// </summary>
    internal class IxdeNiaepositoryItemProgressBar : RepositoryItemProgressBar
    {
        public override string EditorTypeName => "SytaTorProgressBarControl";

        /// <summary>
        /// Exposes the protected ConvertValue so the view info can test the numeric value of an
        /// edit value.
        /// </summary>
        public int ConvertEditValue(object EditValue)
        {
            return ConvertValue(EditValue);
        }
    }
}
