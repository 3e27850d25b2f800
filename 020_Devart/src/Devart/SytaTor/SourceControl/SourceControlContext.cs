/*
 * Registers the SourceControl shortcut context; its display name comes from SourceControlSR.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
	[ShortcutContext(Id = "SourceControl", Name = "ContextSourceControl", Resource = typeof(SourceControlSR), Feature = "SourceControl")]
	internal class SourceControlContext : IShortcutContextComponent
	{
	}
}
