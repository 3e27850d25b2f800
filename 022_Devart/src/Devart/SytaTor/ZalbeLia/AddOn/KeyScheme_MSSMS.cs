/*
 * Declares the "MSSMS" shortcut scheme by passing its own type and name to the base.
 */
using Devart.Shell.Core;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.AddOn
{
	[ShortcutSchemeAddon("MSSMS")]
	sealed class KeyScheme_MSSMS : ShortcutSchemeComponent
	{
		public KeyScheme_MSSMS()
			: base(typeof(KeyScheme_MSSMS), "MSSMS")
		{
		}
	}
}
