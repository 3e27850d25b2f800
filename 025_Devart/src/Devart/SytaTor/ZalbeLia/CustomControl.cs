/*
 * Makes a DevExpress label work out and cache its own auto size. The font, minimum and maximum
 * size setters, text changes and sizeable changes all mark the cached size as stale, unless the
 * auto-size mode is None. GetPreferredSize then measures through CustomLabelControlViewInfo,
 * clamps the result to the size limits and clears the flag. LayoutChanged calls AdjustSizeCore on
 * non-visual updates, so the label takes that size.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
	class CustomLabelControlViewInfo: LabelControlViewInfo
	{
		public CustomLabelControlViewInfo(DevExpress.XtraEditors.BaseStyleControl label):
			base(label)
		{ }

		public Size GetTargetSize()
		{
			// HTML text is measured with the view info's own text calculation, limited to the
			// maximum width; plain text goes through TextRenderer, which wraps words only in
			// Vertical auto-size mode.
			if (AllowHtmlString)
				return CalcContentSizeByTextSize(CalcTextSize(OwnerControl.Text, true, OwnerControl.AutoSizeMode, OwnerControl.MaximumSize.Width));
			return TextRenderer.MeasureText(OwnerControl.Text, OwnerControl.Font, OwnerControl.MaximumSize,
				OwnerControl.AutoSizeMode == DevExpress.XtraEditors.LabelAutoSizeMode.Vertical ? TextFormatFlags.WordBreak : 0);
		}
	}

	public class CustomLabelControl: DevExpress.XtraEditors.LabelControl
	{
		/// <summary>
		/// Set by every change that can alter the label's size and cleared once GetPreferredSize
		/// has measured again; preferredSize holds the last result.
		/// </summary>
		bool resizeNeeded;
		Size preferredSize;

		public CustomLabelControl()
		{ }

		public override Font Font
		{
			get { return base.Font; }
			set
			{
				resizeNeeded = AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None;
				base.Font = value;
			}
		}

		public override Size MinimumSize
		{
			get { return base.MinimumSize; }
			set
			{
				resizeNeeded = AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None;
				base.MinimumSize = value;
			}
		}

		public override Size MaximumSize
		{
			get { return base.MaximumSize; }
			set
			{
				resizeNeeded = AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None;
				base.MaximumSize = value;
			}
		}

		protected override DevExpress.XtraEditors.ViewInfo.BaseStyleControlViewInfo CreateViewInfo()
		{
			return new CustomLabelControlViewInfo(this);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			resizeNeeded = AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None;
			base.OnTextChanged(e);
		}

		protected override void RaiseSizeableChanged()
		{
			resizeNeeded = AutoSizeMode != DevExpress.XtraEditors.LabelAutoSizeMode.None;
			base.RaiseSizeableChanged();
		}

		protected override void AdjustSizeCore()
		{
			Size = GetPreferredSize(Size);
		}

		protected override void LayoutChanged(bool isVisualUpdate)
		{
			// Only non-visual layout changes resize the control, and they do it before the base
			// layout runs.
			if (!isVisualUpdate)
				AdjustSizeCore();

			base.LayoutChanged(true);
		}

		/// <summary>
		/// A limit of zero means no limit: a measured size of 300x20 with MaximumSize 200x0 and
		/// MinimumSize 0x16 becomes 200x20. If nothing was ever measured (Size.Empty), or the mode
		/// is None, proposedSize comes back unchanged.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			if (resizeNeeded)
			{
				ViewInfo.UpdatePaintAppearance();
				preferredSize = ((CustomLabelControlViewInfo)ViewInfo).GetTargetSize();
				if (MaximumSize.Width > 0)
					preferredSize.Width = Math.Min(MaximumSize.Width, preferredSize.Width);
				if (MaximumSize.Height > 0)
					preferredSize.Height = Math.Min(MaximumSize.Height, preferredSize.Height);
				preferredSize.Width = Math.Max(MinimumSize.Width, preferredSize.Width);
				preferredSize.Height = Math.Max(MinimumSize.Height, preferredSize.Height);
				resizeNeeded = false;
			}
			if (AutoSizeMode == DevExpress.XtraEditors.LabelAutoSizeMode.None || preferredSize == Size.Empty)
				return proposedSize;
			return preferredSize;
		}
	}
}
