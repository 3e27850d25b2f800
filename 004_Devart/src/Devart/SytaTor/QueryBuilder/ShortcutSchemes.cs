/*
 * Declares three shortcut scheme add-ons for the QueryBuilder feature, named Default, MSSMS and
 * VC6; each class only passes its own type and the matching scheme name to the
 * ShortcutSchemeComponent base constructor.
 */
using Devart.Shell;
using Devart.Shell.Core;

namespace Devart.SytaTor.QueryBuilder
{
	[ShortcutSchemeAddon("Default", Feature = "QueryBuilder")]
	internal class DefaultShortcutScheme : ShortcutSchemeComponent
	{
		public DefaultShortcutScheme():
			base(typeof(DefaultShortcutScheme), "Default")
		{
		}
	}

	[ShortcutSchemeAddon("MSSMS", Feature = "QueryBuilder")]
	internal class MssmsShortcutScheme : ShortcutSchemeComponent
	{
		public MssmsShortcutScheme():
			base(typeof(MssmsShortcutScheme), "MSSMS")
		{
		}
	}

	[ShortcutSchemeAddon("VC6", Feature = "QueryBuilder")]
	internal class Vc6ShortcutScheme : ShortcutSchemeComponent
	{
		public Vc6ShortcutScheme():
			base(typeof(Vc6ShortcutScheme), "VC6")
		{
		}
	}
}
