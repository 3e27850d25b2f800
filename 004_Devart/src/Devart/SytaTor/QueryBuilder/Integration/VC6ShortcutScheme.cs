/*
 * Declares the QueryBuilder shortcut scheme add-on keyed "VC6", passing its own type and that same
 * key to the base.
 */
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Core;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.QueryBuilder.Integration
{
	[ShortcutSchemeAddon("VC6", Feature = "QueryBuilder")]
	internal class VC6ShortcutScheme : ShortcutSchemeComponent
	{
		public VC6ShortcutScheme() : base(typeof(VC6ShortcutScheme), "VC6")
		{
		}
	}
}
