/*
 * Declares the "Default" shortcut scheme by passing its own type and name to the base.
 */
using Devart.Shell.Core;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.AddOn
{
	[ShortcutSchemeAddon("Default")]
	sealed class KeyScheme : ShortcutSchemeComponent
	{
		public KeyScheme()
			: base(typeof(KeyScheme), "Default")
		{
		}
	}
}
