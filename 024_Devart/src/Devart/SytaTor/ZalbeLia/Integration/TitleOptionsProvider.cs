/*
 * Registers the TitleOptions group as a user-settings option in the Options category, and does so
 * only under the ChangeSSMSCaptionOptionsPage feature. All of this registration comes from
 * attributes, and the class adds no members of its own.
 */
namespace Devart.SytaTor.ZalbeLia.Integration
{
    using Devart.Shell;
    using Devart.Shell.Common;
    using System.ComponentModel;
    using Devart.SytaTor.Integration;

    [UserSettingsProvider(Feature = "ChangeSSMSCaptionOptionsPage")]
    [LicenseProvider(typeof(AddinLicenseProvider))]
    [UserSettingsCategory("Options", Name = "UserSettings_OptionsCaption", Resource = typeof(Devart.Shell.ShellSR), Order = 1)]
    [UserSettingsOption("TitleOptions", Name = "SSMSCaption", Category = "Options", Description = "UserSettings_SSMSCaptionDescription", Resource = typeof(Devart.SytaTor.SqlServer.ZalbeLiaAddinSR), Order = 110)]
    public class TitleOptionsProvider : UserSettingsProvider
    {
        /// <summary>
        /// Validation runs once per type; with no valid license it throws and the provider cannot
        /// be used.
        /// </summary>
        static TitleOptionsProvider()
        {
            LicenseManager.Validate(typeof(TitleOptionsProvider));
        }

        public TitleOptionsProvider()
        {
        }
    }
}
