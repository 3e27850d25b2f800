/*
 * Hooks the query builder into the shell's settings and shortcut systems through attributes: one
 * class adds a user settings provider, and three classes each supply a shortcut scheme as an XML
 * resource stream from this assembly.
 */
using Devart.Shell;
using Devart.Shell.Layout;
using Devart.Shell.Options;

namespace Devart.SytaTor.QueryBuilder
{	
	/// <summary>
	/// Has no members of its own; the attributes place it under Options with order 70, taking its
	/// caption and description from QueryBuilderSR.
	/// </summary>
	[OptionsUserSettingsCategory]
	[UserSettingsOption("QueryBuilder", Category = "Options", Name = "UserSettings_QueryBuilderCaption", Description = "UserSettings_QueryBuilderDescription", Order = 70, Resource=typeof(QueryBuilderSR))]
	[UserSettingsProvider(Feature = "QueryBuilder")]
	internal class QueryBuilderUserProvider : Shell.Common.UserSettingsProvider
	{
	}
	
	[ShortcutSchemeAddon("Default", Feature="QueryBuilder")]
	internal class KeyScheme_Default : IShortcutSchemeComponent
	{
		#region IShortcutSchemeComponent implementation

		public System.IO.Stream	GetScheme()
		{
			// GetType().Assembly is the assembly holding this class. The other two schemes differ
			// only in scheme key and resource name.
			return Shell.Common.Utils.AssemblyUtils.FindResource(GetType().Assembly, "Default.xml");
		}

		#endregion IShortcutSchemeComponent implementation
	}
	
	[ShortcutSchemeAddon("BDS", Feature="QueryBuilder")]
	internal class KeyScheme_BDS : IShortcutSchemeComponent
	{
		#region IShortcutSchemeComponent implementation

		public System.IO.Stream	GetScheme()
		{
			return Shell.Common.Utils.AssemblyUtils.FindResource(GetType().Assembly, "BDS.xml");
		}

		#endregion IShortcutSchemeComponent implementation
	}

	[ShortcutSchemeAddon("OracleSqlDeveloper", Feature="QueryBuilder")]
	internal class KeyScheme_OracleSqlDeveloper : IShortcutSchemeComponent
	{
		#region IShortcutSchemeComponent implementation

		public System.IO.Stream	GetScheme()
		{
			return Shell.Common.Utils.AssemblyUtils.FindResource(GetType().Assembly, "OracleSqlDeveloper.xml");
		}

		#endregion IShortcutSchemeComponent implementation
	}
}
