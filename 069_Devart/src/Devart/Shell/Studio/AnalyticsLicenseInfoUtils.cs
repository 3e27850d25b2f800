/*
 * Sends one "LicenseInfo" analytics event. The type is "Express" when unlicensed, "Trial" with the
 * evaluation days left when evaluation is enabled, and otherwise "Licensed"; days left stays 0
 * except for trials.
 */
namespace Devart.Shell.Studio
{
    public static class AnalyticsLicenseInfoUtils
    {
        public static void TrackLicenseInfo(ILicenseInfo licInfo)
        {
            string licenseType = "Express";
            int daysLeft = 0;
            if (licInfo.Licensed)
            {
                if (licInfo.EvaluationEnabled)
                {
                    licenseType = "Trial";
                    daysLeft = licInfo.EvaluationDaysLeft;
                }
                else
                {
                    licenseType = "Licensed";
                }
            }
            ServiceManager.Analytics.Track("LicenseInfo", new { Type = licenseType, DaysLeft = daysLeft });
        }
    }
}
