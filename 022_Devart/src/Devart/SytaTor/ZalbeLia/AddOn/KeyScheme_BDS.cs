/*
 * Declares the "BDS" shortcut scheme by passing its own type and name to the base.
 */
using Devart.Shell.Core;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.AddOn
{
	[ShortcutSchemeAddon("BDS")]
	sealed class KeyScheme_BDS : ShortcutSchemeComponent
	{
		public KeyScheme_BDS()
			: base(typeof(KeyScheme_BDS), "BDS")
		{
		}
	}
}
