/*
 * Declares the QueryBuilder shortcut scheme add-on keyed "OracleSqlDeveloper"; the constructor
 * hands the base its own type and that same key.
 */
using Devart.SytaTor;
using Devart.Shell.Core;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.QueryBuilder.Integration
{
	[ShortcutSchemeAddon("OracleSqlDeveloper", Feature = "QueryBuilder")]
	internal class OracleSqlDeveloperShortcutScheme : ShortcutSchemeComponent
	{
		public OracleSqlDeveloperShortcutScheme() : base(typeof(OracleSqlDeveloperShortcutScheme), "OracleSqlDeveloper")
		{
		}
	}
}
