/*
 * Shortcut context name, the same string as the source control UI context.
 */
namespace Devart.SytaTor.SourceControl
{
	internal static class SourceControlShortcutContexts
	{
		public const string SourceControlShortcut = "SourceControl";
	}
}
