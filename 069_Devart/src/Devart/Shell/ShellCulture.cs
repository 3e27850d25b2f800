/*
 * Sets up the thread's formatting culture by copying the user's date, number and list-separator
 * settings onto an invariant culture, picks a culture for region information, and optionally sets
 * the UI culture from the culture app setting. The new culture, the culture found before the
 * change and the region info are stored on ServiceManager.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Threading;

namespace Devart.Shell
{
    /// <summary>
    /// Culture utils for the shell.
    /// </summary>
    internal class ShellCulture
    {
        public static void SetupCulture()
        {
            // A clone is needed because InvariantCulture itself is read-only and its formats
            // cannot be assigned.
            CultureInfo currentCulture = (CultureInfo) CultureInfo.InvariantCulture.Clone();
            
            // Read before the thread culture is replaced, so OriginalCulture keeps the user's own
            // culture.
            CultureInfo curCulture = CultureInfo.CurrentCulture;
            CultureInfo cultureToTakeRegionInfoAndPosix = null;
            if (IsCultureValidForRegionInfo(curCulture))
            {
                cultureToTakeRegionInfoAndPosix = curCulture;
            }
            else if (IsCultureValidForRegionInfo(CultureInfo.CurrentUICulture))
            {
                cultureToTakeRegionInfoAndPosix = CultureInfo.CurrentUICulture;
            }
            else
            {
                // The installed UI culture is used without the validity check.
                cultureToTakeRegionInfoAndPosix = CultureInfo.InstalledUICulture;
            }

            RegionInfo curRegionInfo = new RegionInfo(cultureToTakeRegionInfoAndPosix.LCID);

            currentCulture.DateTimeFormat = curCulture.DateTimeFormat;
            currentCulture.NumberFormat = curCulture.NumberFormat;
            currentCulture.TextInfo.ListSeparator = curCulture.TextInfo.ListSeparator;
            Thread.CurrentThread.CurrentCulture = currentCulture;
            InitializeUICulture();

            ServiceManager.CultureInfo = currentCulture;
            ServiceManager.OriginalCulture = curCulture;
            ServiceManager.OriginalRegionInfo = curRegionInfo;
        }

        /// <summary>
        /// A missing or empty setting, or a name the runtime does not know, leaves the UI culture
        /// unchanged.
        /// </summary>
        private static void InitializeUICulture()
        {
            string cultureName = ConfigurationManager.AppSettings["culture"];
            if (String.IsNullOrEmpty(cultureName))
            {
                return;
            }

            CultureInfo culture = null;
            try
            {
                culture = new CultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                return;
            }

            if (culture != null)
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
            }
        }

        /// <summary>
        /// RegionInfo needs a specific culture, so neutral cultures, user custom cultures and the
        /// invariant culture's identifier 0x7f are rejected.
        /// </summary>
        private static bool IsCultureValidForRegionInfo(CultureInfo culture)
        {
            return ((culture.CultureTypes & CultureTypes.NeutralCultures) == 0) &&
                ((culture.CultureTypes & CultureTypes.UserCustomCulture) == 0) &&
                (culture.LCID != 0x7f);
        }
    }
}
