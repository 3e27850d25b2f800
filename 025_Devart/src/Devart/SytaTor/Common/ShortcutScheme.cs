/*
 * Provides four shortcut-scheme addons, each tagged with a scheme name through
 * ShortcutSchemeAddon, whose GetScheme returns a stream for that scheme's XML file. Each looks up
 * its own file name with AssemblyUtils.FindResource in the assembly of the running class, and none
 * of them keeps any state.
 */
using System.Runtime.CompilerServices;
using System.IO;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.Common
{
#region Addons
	using Devart.Shell;

	[ShortcutSchemeAddon("Default")]
	internal class DefaultShortcuts: IShortcutSchemeComponent
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetScheme()
		{
			// GetType() is the runtime type, so a subclass defined elsewhere would search its own
			// assembly rather than this one.
			return AssemblyUtils.FindResource(GetType().Assembly, "Default.xml");
		}
	}

	[ShortcutSchemeAddon("BDS")]
	internal class BdsShortcuts: IShortcutSchemeComponent
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetScheme()
		{
			return AssemblyUtils.FindResource(GetType().Assembly, "BDS.xml");
		}
	}

	[ShortcutSchemeAddon("MSSMS")]
	internal class MSSMSShortcuts: IShortcutSchemeComponent
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetScheme()
		{
			return AssemblyUtils.FindResource(GetType().Assembly, "MSSMS.xml");
		}
	}

	[ShortcutSchemeAddon("OracleSqlDeveloper")]
	internal class OracleSqlDeveloperShortcuts: IShortcutSchemeComponent
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetScheme()
		{
			return AssemblyUtils.FindResource(GetType().Assembly, "OracleSqlDeveloper.xml");
		}
	}

#endregion
}
