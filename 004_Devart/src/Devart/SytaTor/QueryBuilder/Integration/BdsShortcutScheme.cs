/*
 * Declares the QueryBuilder shortcut scheme add-on keyed "BDS", passing its own type and that key
 * to the base.
 */
using Devart.SytaTor;
using Devart.Shell.Core;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.QueryBuilder.Integration
{
	[ShortcutSchemeAddon("BDS", Feature = "QueryBuilder")]
	internal class BdsShortcutScheme : ShortcutSchemeComponent
	{
		public BdsShortcutScheme() : base(typeof(BdsShortcutScheme), "BDS")
		{
		}
	}
}
