/*
 * Declares a settings provider for server describing options, tagged for the general user settings
 * category, which adds no behavior to its base class.
 */
namespace Devart.SytaTor.CommonServices
{
    /// <summary>
    /// Name and Description hold resource key strings, with ProviderSR given as their Resource
    /// type.
    /// </summary>
    [Devart.Shell.UserSettingsOptionAttribute(
         "ServerDescribing",
         Resource = typeof(Devart.SytaTor.ProviderSR),
         Name = "UserSettings_ServerDescribingCaption",
         Description = "UserSettings_ServerDescrbingDescription",
         Order = -1
     )]
     [Devart.Shell.GeneralUserSettingsCategory]
     [Devart.Shell.UserSettingsProvider]
    public class ServerDescribingSettingsProvider : Devart.Shell.Common.UserSettingsProvider
    {
        public ServerDescribingSettingsProvider() : base() { }
    }
}
