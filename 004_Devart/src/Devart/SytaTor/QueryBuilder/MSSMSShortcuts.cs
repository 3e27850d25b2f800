/*
 * Returns the "MSSMS" keyboard shortcut scheme for the QueryBuilder feature as a stream over the
 * MSSMS.xml resource, searched for in the assembly that holds this class's runtime type.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Interfaces;

namespace Devart.SytaTor.QueryBuilder
{
	[ShortcutSchemeAddon("MSSMS", Feature = "QueryBuilder")]
    internal class MSSMSShortcuts : IShortcutSchemeComponent
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream GetScheme()
        {
            return AssemblyUtils.FindResource(this.GetType().Assembly, "MSSMS.xml");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public MSSMSShortcuts()
		{
		}
	}
}
