/*
 * Extends the DevExpress label so that its auto-size result comes from a cached measurement.
 * Setting the text, font, minimum or maximum size, or raising a sizeable change, marks the cache
 * dirty whenever auto-size mode is not None. GetPreferredSize then remeasures once through
 * LabelSizeViewInfo, clamps the result to MaximumSize (each side only when positive) and to
 * MinimumSize, stores it and clears the flag. AdjustSizeCore and non-visual layout changes apply
 * that preferred size to Size.
 */
using System;
using System.Drawing;
using LabelViewInfo;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// label control with dynamyc size handling 
    /// </summary>
    public class CustomLabelControl : DevExpress.XtraEditors.LabelControl
    {
        /// <summary>
        /// True means InnerSize must be remeasured on the next GetPreferredSize call. It is only
        /// set while auto-size mode is not None.
        /// </summary>
        private bool sizeInvalidated;
        /// <summary>
        /// Cached measured size, starting as Size.Empty. While it is empty, GetPreferredSize
        /// returns the proposed size instead.
        /// </summary>
        private Size InnerSize;


        public CustomLabelControl()
        {
        }

        public override Font Font
        {
            get { return base.Font; }
            set
            {
                sizeInvalidated = AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None;
                base.Font = value;
            }
        }

        public override Size MinimumSize
        {
            get { return base.MinimumSize; }
            set
            {
                sizeInvalidated = value != null && AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None;
                base.MinimumSize = value;
            }
        }

        public override Size MaximumSize
        {
            get { return base.MaximumSize; }
            set
            {
                sizeInvalidated = value != null && AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None;
                base.MaximumSize = value;
            }
        }

        protected override DevExpress.XtraEditors.ViewInfo.BaseStyleControlViewInfo CreateViewInfo()
        {
            return new LabelSizeViewInfo(this);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            sizeInvalidated = AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None;
            base.OnTextChanged(e);
        }

        protected override void RaiseSizeableChanged()
        {
            sizeInvalidated = AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None;   
            base.RaiseSizeableChanged();
        }

        protected override void AdjustSizeCore()
        {
            Size = GetPreferredSize(Size);
        }

        protected override void LayoutChanged(bool isVisualUpdate)
        {
            // Only non-visual layout changes resize the label. The base call is always passed
            // true, whatever the argument was.
            if (!isVisualUpdate)
                AdjustSizeCore();
            base.LayoutChanged(true);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            if(sizeInvalidated)
            {
                // The maximum is applied before the minimum, so the minimum wins when they
                // conflict. For example, a measured width of 300 with a maximum of 200 and a
                // minimum of 250 becomes 250.
                ViewInfo.UpdatePaintAppearance();
                InnerSize = ((LabelSizeViewInfo)ViewInfo).MeasureContentSize();
                if (MaximumSize.Width > 0)
                    InnerSize.Width = Math.Min(MaximumSize.Width, InnerSize.Width);
                if (MaximumSize.Height > 0)
                    InnerSize.Height = Math.Min(MaximumSize.Height, InnerSize.Height);

                InnerSize.Width = Math.Max(MinimumSize.Width, InnerSize.Width);
                InnerSize.Height = Math.Max(MinimumSize.Height, InnerSize.Height);
                sizeInvalidated = false;
            }
            // When auto-size is off, or nothing has been measured yet, this returns the caller's
            // proposed size unchanged.
            return AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None && InnerSize != Size.Empty ? InnerSize : proposedSize;
        }
    }
}
