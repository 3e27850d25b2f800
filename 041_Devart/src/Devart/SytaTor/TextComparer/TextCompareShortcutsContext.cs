/*
 * Empty marker class whose attribute declares the "TextComparer" shortcut context and its
 * resource-based name.
 */
using Devart.SytaTor.TextCompare;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{	
	[ShortcutContext(Id = "TextComparer", Name = nameof(TextCompareSR.ContextTextComparer),
		Resource = typeof(TextCompareSR))]
	internal sealed class TextCompareShortcutsContext : IShortcutContextComponent
	{
	}
}
