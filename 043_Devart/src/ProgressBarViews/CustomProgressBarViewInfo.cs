/*
 * Customizes how a progress bar reacts to a new edit value. When the item's t7UhePttl8 returns
 * zero for EditValue, it stops the value-change animation and sets the position and display text
 * directly. Any other result goes to the base handler.
 */
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using D9BwUITsbLguU9Qxm7;

namespace ProgressBarViews
{
    internal class CustomProgressBarViewInfo : ProgressBarViewInfo
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CustomProgressBarViewInfo(RepositoryItem item)
            : base(item)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEditValueChanged(object value)
        {
            if (((ProgressBarItem)base.Item).t7UhePttl8(((BaseEditViewInfo)this).EditValue) == 0)
            {
                // The zero branch never calls base.OnEditValueChanged, so the position and text
                // are set here straight from EditValue.
                StopValueChangeAnimation();
                UpdatePosition(((BaseEditViewInfo)this).EditValue);
                UpdateDisplayText();
            }
            else
                base.OnEditValueChanged(value);
        }
    }
}
