/*
 * Lets an implementer refresh itself and react when the default visual style changes.
 */
using Devart.Shell;

namespace VersionControlStyling
{
	internal interface IStyleRefreshable
	{
		void DoRefresh();
		void OnDefaultStyleChanged(IVisualStyleService visualStyleService);
	}
}
