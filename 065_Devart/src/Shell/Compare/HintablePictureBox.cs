/*
 * Picture box that shows a hint through a private ToolTip, which it owns and disposes. The icon,
 * title and text properties read and write that ToolTip, and the text is bound to this control.
 * Leaving the control clears the hint text and sets it again, so the hint can pop up on the next
 * hover.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Object = System.Object;

namespace Devart.Shell.Compare
{
	public class HintablePictureBox : PictureBox
	{
		private readonly ToolTip hintProvider;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public HintablePictureBox()
		{
			hintProvider = new ToolTip();
			// AutomaticDelay is set before the explicit delays, because setting it recomputes
			// them; the lines below then fix short show delays and a ten-second visible time.
			hintProvider.AutomaticDelay = 100;
			hintProvider.AutoPopDelay = 10000;
			hintProvider.InitialDelay = 100;
			hintProvider.ReshowDelay = 20;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				hintProvider.Dispose();
			}
			base.Dispose(disposing);
		}

		public ToolTipIcon HintIcon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return hintProvider.ToolTipIcon;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				hintProvider.ToolTipIcon = value;
			}
		}

		public String HintTitle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return hintProvider.ToolTipTitle;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				hintProvider.ToolTipTitle = value;
			}
		}

		public String Hint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return hintProvider.GetToolTip(this);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				hintProvider.SetToolTip(this, value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			var s = hintProvider.GetToolTip(this);
			hintProvider.SetToolTip(this, null);
			hintProvider.SetToolTip(this, s);
		}
	}
}
