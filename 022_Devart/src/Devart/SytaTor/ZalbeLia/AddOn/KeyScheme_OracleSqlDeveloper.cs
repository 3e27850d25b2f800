/*
 * Declares the "OracleSqlDeveloper" shortcut scheme by passing its own type and name to the base
 * class constructor.
 */
using Devart.Shell.Core;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.AddOn
{
	[ShortcutSchemeAddon("OracleSqlDeveloper")]
	sealed class KeyScheme_OracleSqlDeveloper : ShortcutSchemeComponent
	{
		public KeyScheme_OracleSqlDeveloper()
			: base(typeof(KeyScheme_OracleSqlDeveloper), "OracleSqlDeveloper")
		{
		}
	}
}
