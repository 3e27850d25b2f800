/*
 * Contract for views that can refresh themselves and react when the default visual style changes.
 */
using Devart.Shell;

namespace Devart.SytaTor.SourceControl.Views
{
	internal interface ISourceControlView
	{
		void DoRefresh();

		void OnDefaultStyleChanged(IVisualStyleService visualStyleService);
	}
}
