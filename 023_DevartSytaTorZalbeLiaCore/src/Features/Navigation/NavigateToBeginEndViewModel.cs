/*
 * Carries the caret position chosen by begin/end navigation.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Navigation
{
	public class NavigateToBeginEndViewModel
	{
		public Point Point { get; set; }
	}
}
