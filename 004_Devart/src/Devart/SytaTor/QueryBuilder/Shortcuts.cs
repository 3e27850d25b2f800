/*
 * Returns the "Default" keyboard shortcut scheme for the QueryBuilder feature as a stream over the
 * Default.xml resource, searched for in the assembly that holds this class's runtime type.
 */
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Interfaces;
using System.IO;

namespace Devart.SytaTor.QueryBuilder
{
    [ShortcutSchemeAddon("Default", Feature = "QueryBuilder")]	
    internal class Shortcuts : IShortcutSchemeComponent
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream GetScheme()
        {
            return AssemblyUtils.FindResource(this.GetType().Assembly, "Default.xml");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public Shortcuts()
		{
		}
	}
}
