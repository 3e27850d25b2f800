/*
 * Declares the QueryBuilder shortcut scheme add-on keyed "MSSMS", passing its own type and that
 * key to the base.
 */
using Devart.SytaTor;
using Devart.Shell.Core;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.QueryBuilder.Integration
{
	[ShortcutSchemeAddon("MSSMS", Feature = "QueryBuilder")]
	internal class SsmsShortcutScheme : ShortcutSchemeComponent
	{
		public SsmsShortcutScheme() : base(typeof(SsmsShortcutScheme), "MSSMS")
		{
		}
	}
}
