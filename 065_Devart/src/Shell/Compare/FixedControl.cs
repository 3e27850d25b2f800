/*
 * Control whose bounds pass through a shared helper after the base class applies them, so the
 * helper can change position or size and reapply them.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell.Common;

namespace Devart.Shell.Compare
{
	public class FixedControl : Control
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, height, specified);
			if (FixedControlHelper.NeedBoundsUpdating(this, ref x, ref y, ref width, ref height, specified))
			{
				UpdateBounds(x, y, width, height);
			}
		}
	}
}
