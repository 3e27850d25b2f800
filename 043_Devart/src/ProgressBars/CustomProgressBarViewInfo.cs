/*
 * Updates a progress bar instantly, with no animation, when the item's CompareValue reports a
 * match (zero) for the new edit value; any other result goes to the base handler.
 */
using System.Runtime.CompilerServices;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace ProgressBars
{
    internal class CustomProgressBarViewInfo : ProgressBarViewInfo
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CustomProgressBarViewInfo(RepositoryItem item) : base(item)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEditValueChanged(object obj)
        {      
            // The cast requires Item to be a ProgressItem; any other repository item throws
            // InvalidCastException here.
            if (((ProgressItem)this.Item).CompareValue(EditValue) == 0)
            {
                StopValueChangeAnimation();
                // Position and display text are set directly from EditValue, since the stopped
                // animation will not deliver them.
                UpdatePosition(EditValue);
                UpdateDisplayText();
            }
            else base.OnEditValueChanged(obj);               
        }        
    }
}
