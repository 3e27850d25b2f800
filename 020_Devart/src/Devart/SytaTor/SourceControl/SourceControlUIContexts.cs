/*
 * UI context name, the same string as the source control shortcut context.
 */
using Devart.Shell.UI;

namespace Devart.SytaTor.SourceControl
{
	internal static class SourceControlUIContexts
	{
		public const string SourceControl = "SourceControl";
	}
}
