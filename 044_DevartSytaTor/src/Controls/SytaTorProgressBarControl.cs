/*
 * Progress bar control registered in the editor registry under its own name, which links it to its
 * repository item and its view info.
 */
#region Using

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.Controls.Internals;

#endregion

namespace Devart.SytaTor.Controls
{
    public class SytaTorProgressBarControl : ProgressBarControl
    {
        static SytaTorProgressBarControl()
        {
            // Runs once for the type. The registered name must equal EditorTypeName here and in
            // IxdeNiaepositoryItemProgressBar, so that this editor gets
            // SytaTorProgressBarViewInfo.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo("SytaTorProgressBarControl", typeof(SytaTorProgressBarControl),
                typeof(IxdeNiaepositoryItemProgressBar), typeof(SytaTorProgressBarViewInfo), new DevExpress.XtraEditors.Drawing.ProgressBarPainter(), true, (EditImageIndexes)13,
                typeof(DevExpress.Accessibility.ProgressBarAccessible)));
        }

        public override string EditorTypeName => "SytaTorProgressBarControl";
    }
}
