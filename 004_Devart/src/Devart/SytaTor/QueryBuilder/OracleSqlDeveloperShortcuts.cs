/*
 * Returns the "OracleSqlDeveloper" keyboard shortcut scheme for the QueryBuilder feature by
 * opening the OracleSqlDeveloper.xml resource, searched for in the assembly that holds this
 * class's runtime type, and handing it back as a stream.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Interfaces;

namespace Devart.SytaTor.QueryBuilder
{
	[ShortcutSchemeAddon("OracleSqlDeveloper", Feature = "QueryBuilder")]
    internal class OracleSqlDeveloperShortcuts : IShortcutSchemeComponent
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream GetScheme()
        {
            return AssemblyUtils.FindResource(this.GetType().Assembly, "OracleSqlDeveloper.xml");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public OracleSqlDeveloperShortcuts()
		{
		}
	}
}
