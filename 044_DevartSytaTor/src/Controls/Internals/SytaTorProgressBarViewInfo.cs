/*
 * Progress-bar view info that jumps straight to a value of zero instead of animating to it; every
 * other value takes the base animated path.
 */
#region Using

using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

#endregion

namespace Devart.SytaTor.Controls.Internals
{
    internal class SytaTorProgressBarViewInfo : ProgressBarViewInfo
    {
        public SytaTorProgressBarViewInfo(RepositoryItem item)
            : base(item)
        {
        }

        protected override void OnEditValueChanged(object oldVal)
        {
            // Example: a new value of 0 stops any running animation and sets the position and text
            // at once, so the bar empties immediately.
            if (((IxdeNiaepositoryItemProgressBar)Item).ConvertEditValue(EditValue) == 0)
            {
                StopValueChangeAnimation();
                UpdatePosition(EditValue);
                UpdateDisplayText();
            }
            else
            {
                base.OnEditValueChanged(oldVal);
            }
        }
    }
}
