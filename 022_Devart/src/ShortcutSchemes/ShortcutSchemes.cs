/*
 * Four shortcut scheme components each pair an addon name with an XML resource and return that
 * resource as a stream from GetScheme; the classes differ only in the name and the file they look
 * up.
 */
using Devart.Shell.Common.Utils;
using System.IO;
using Devart.Shell;

namespace ShortcutSchemes
{
	#region ShortcutSchemes\Default.cs
	[ShortcutSchemeAddon("Default")]
	class DefaultShortcutScheme : IShortcutSchemeComponent
	{
		#region	IShortcutSchemeComponent Members
		public Stream GetScheme()
		{
			// GetType().Assembly makes the lookup search the assembly that holds this class, so
			// the XML file must be packaged there.
			return AssemblyUtils.FindResource(GetType().Assembly, "Default.xml");
		}
		#endregion
	}
	#endregion
	#region ShortcutSchemes\BDS.cs
	[ShortcutSchemeAddon("BDS")]
	class BdsShortcutScheme : IShortcutSchemeComponent
	{
		#region	IShortcutSchemeComponent Members
		public Stream GetScheme()
		{
			return AssemblyUtils.FindResource(GetType().Assembly, "BDS.xml");
		}
		#endregion
	}
	#endregion
	#region ShortcutSchemes\MSSMS.cs
	[ShortcutSchemeAddon("MSSMS")]
	class SsmsShortcutScheme : IShortcutSchemeComponent
	{
		#region	IShortcutSchemeComponent Members
		public Stream GetScheme()
		{
			return AssemblyUtils.FindResource(GetType().Assembly, "MSSMS.xml");
		}
		#endregion
	}
	#endregion
	#region ShortcutSchemes\OracleSqlDeveloper.cs
	[ShortcutSchemeAddon("OracleSqlDeveloper")]
	class OracleSqlDeveloperShortcutScheme : IShortcutSchemeComponent
	{
		#region	IShortcutSchemeComponent Members
		public Stream GetScheme()
		{
			// As in the other three schemes, the resource name matches the addon name in the
			// attribute.
			return AssemblyUtils.FindResource(GetType().Assembly, "OracleSqlDeveloper.xml");
		}
		#endregion
	}
	#endregion
}
