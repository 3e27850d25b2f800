/*
 * Exposes user-settings export, import and reset by forwarding each call to the IOptionService
 * registered with ServiceManager.
 */
using System.Runtime.CompilerServices;
using System.Xml;

namespace Devart.Shell.Common
{
	public class UserSettingsProvider : IUserSettings
	{
		/// <summary>
		/// Each call looks the service up again and casts it to IUserSettings, so the registered
		/// option service must implement that interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ExportSettings(string category, XmlTextWriter writer)
		{
			((IUserSettings)ServiceManager.GetService<IOptionService>()).ExportSettings(category, writer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImportSettings(string category, XmlTextReader reader)
		{
			((IUserSettings)ServiceManager.GetService<IOptionService>()).ImportSettings(category, reader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ResetSettings(string category)
		{
			((IUserSettings)ServiceManager.GetService<IOptionService>()).ResetSettings(category);
		}
	}
}
