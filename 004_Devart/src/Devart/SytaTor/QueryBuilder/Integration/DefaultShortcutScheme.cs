/*
 * Declares the QueryBuilder shortcut scheme add-on keyed "Default", passing its own type and the
 * same key to the base.
 */
using Devart.SytaTor;
using Devart.Shell.Core;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.QueryBuilder.Integration
{
	[ShortcutSchemeAddon("Default", Feature = "QueryBuilder")]
	internal class DefaultShortcutScheme : ShortcutSchemeComponent
	{
		public DefaultShortcutScheme() : base(typeof(DefaultShortcutScheme), "Default")
		{
		}
	}
}
