/*
 * Returns the "BDS" keyboard shortcut scheme for the QueryBuilder feature as a stream over the
 * BDS.xml resource, searched for in the assembly that holds this class's runtime type.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Interfaces;

namespace Devart.SytaTor.QueryBuilder
{
	[ShortcutSchemeAddon("BDS", Feature = "QueryBuilder")]
    internal class BdsShortcuts : IShortcutSchemeComponent
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream GetScheme()
        {
            return AssemblyUtils.FindResource(this.GetType().Assembly, "BDS.xml");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public BdsShortcuts()
		{
		}
	}
}
