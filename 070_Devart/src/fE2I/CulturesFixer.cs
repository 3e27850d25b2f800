/*
 * Sets the thread culture to a copy of the invariant culture that carries the user's date, number
 * and list-separator formats, optionally applies a UI culture, and publishes the new culture, the
 * original culture and a region in ServiceManager.
 */
using System.Globalization;
using System.Threading;

namespace fE2I
{
  class CulturesFixer
  {
    public static void FixCultures(string sUiCulture)
    {
      // The clone is writable, so the copied formats and list separator can be set while
      // everything else stays invariant.
      CultureInfo threadCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
      
      CultureInfo currentCulture = CultureInfo.CurrentCulture;
      
      CultureInfo rightCulture = null;
      
      // The region comes from the first specific culture among the current, current UI and
      // installed UI cultures. CreateSpecificCulture gives a specific name for RegionInfo.
      if (IsSpecificCulture(currentCulture))
      {
        rightCulture = currentCulture;
      }
      else if (IsSpecificCulture(CultureInfo.CurrentUICulture))
      {
        rightCulture = CultureInfo.CurrentUICulture;
      }
      else
        rightCulture = CultureInfo.InstalledUICulture;

      var originalRegionInfo = new System.Globalization.RegionInfo(CultureInfo.CreateSpecificCulture(rightCulture.Name).Name);
      
      threadCulture.DateTimeFormat = currentCulture.DateTimeFormat;
      threadCulture.NumberFormat = currentCulture.NumberFormat;

      threadCulture.TextInfo.ListSeparator = currentCulture.TextInfo.ListSeparator;

      Thread.CurrentThread.CurrentCulture = threadCulture;
      if (!string.IsNullOrEmpty(sUiCulture))
      {
        SetDefaultUICulture(sUiCulture);
      }
      Devart.Shell.ServiceManager.CultureInfo = threadCulture;
      Devart.Shell.ServiceManager.OriginalCulture = currentCulture;
      Devart.Shell.ServiceManager.OriginalRegionInfo = originalRegionInfo;
    }

    /// <summary>
    /// An unknown culture name leaves the UI culture unchanged. A valid one applies to this thread
    /// and to threads created later.
    /// </summary>
    private static void SetDefaultUICulture(string value)
    {
      CultureInfo culture = null;

      try
      {
        culture = new CultureInfo(value);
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
    /// A culture counts as specific when it is neither neutral nor user-custom and its LCID is not
    /// 127. The &amp; operator evaluates all three tests.
    /// </summary>
    private static bool IsSpecificCulture(CultureInfo c)
    {
      return 
        ((c.CultureTypes & CultureTypes.NeutralCultures) == 0) &
        ((c.CultureTypes & CultureTypes.UserCustomCulture) == 0) &
        (c.LCID != 127);
    }
  }

}
