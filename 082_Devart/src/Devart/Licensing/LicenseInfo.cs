/*
 * Works out a component's license status and returns it as a LicenseInfo snapshot. Evaluate reads
 * a folder path from the registry and checks up to three .lic files there: one named after the
 * component prefix, one named SSIS, and one edition file. Each file must pass h for its own name.
 * The file with the most remaining days wins. When no file is kept, a trial .key file decides
 * between Trial, TrialExpired and NotInstalled. GetStatusMessage and IsInactive then read the
 * stored state, and every setter except SetExpirationDate runs only from the constructor.
 */
using Devart.SSIS;
using Devart.SSIS.Common;
using System;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using Devart.Common;

namespace Devart.Licensing
{
  internal class LicenseInfo
  {
    private string productName;
    private ProductState state;
    /// <summary>
    /// For a license, this is the winning file's e() value, clamped to at least 0. For a trial, it
    /// is the whole calendar days until the trial end. Otherwise it is 0.
    /// </summary>
    private int daysLeft;
    /// <summary>
    /// Set only on the trial path, so it stays 0 whenever a .lic file wins or no key file exists.
    /// </summary>
    private int totalDays;
    private string companyName;
    private string userName;
    private int seatCount;
    /// <summary>
    /// Evaluate sets this only when the winning license has no days left, so it is null for
    /// Activated, Trial and NotInstalled results.
    /// </summary>
    private DateTime? expirationDate;
    private static string ssisLicenseName = "SSIS";
    private static string databaseLicenseName = "SSISDatabase";
    private static string cloudLicenseName = "SSISCloud";

    protected LicenseInfo(string ProductFamily, ProductState State, int Days, int ValidDays, string CompanyName, string UserName, int SeatCount, DateTime? SubscriptionEnd)
    {
      this.SetProductName(ProductFamily);
      this.SetState(State);
      this.SetDaysLeft(Days);
      this.SetTotalDays(ValidDays);
      this.SetCompanyName(CompanyName);
      this.SetUserName(UserName);
      this.SetSeatCount(SeatCount);
      this.SetExpirationDate(SubscriptionEnd);
    }

    internal string GetProductName()
    {
      return this.productName;
    }

    private void SetProductName(string value)
    {
      this.productName = value;
    }

    internal ProductState GetState()
    {
      return this.state;
    }

    private void SetState(ProductState value)
    {
      this.state = value;
    }

    /// <summary>
    /// True for Expired, TrialExpired and Incompatible. False for Activated, Trial, NotInstalled
    /// and any other state.
    /// </summary>
    internal bool IsInactive()
    {
      if (this.GetState() != ProductState.Expired && this.GetState() != ProductState.TrialExpired)
        return this.GetState() == ProductState.Incompatible;
      return true;
    }

    internal int GetDaysLeft()
    {
      return this.daysLeft;
    }

    private void SetDaysLeft(int value)
    {
      this.daysLeft = value;
    }

    internal int GetTotalDays()
    {
      return this.totalDays;
    }

    private void SetTotalDays(int value)
    {
      this.totalDays = value;
    }

    public string GetCompanyName()
    {
      return this.companyName;
    }

    private void SetCompanyName(string value)
    {
      this.companyName = value;
    }

    public string GetUserName()
    {
      return this.userName;
    }

    private void SetUserName(string value)
    {
      this.userName = value;
    }

    public int GetSeatCount()
    {
      return this.seatCount;
    }

    private void SetSeatCount(int value)
    {
      this.seatCount = value;
    }

    public DateTime? GetExpirationDate()
    {
      return this.expirationDate;
    }

    /// <summary>
    /// This is the only public setter, so the date that GetStatusMessage reads can be replaced
    /// after Evaluate.
    /// </summary>
    public void SetExpirationDate(DateTime? value)
    {
      this.expirationDate = value;
    }

    internal static LicenseInfo Evaluate(CommonConnectionManagerBase helper)
    {
      ProductState state = ProductState.NotInstalled;
      string productName = helper.GetComponentPrefix();
      int Days = 0;
      int ValidDays = 0;
      string CompanyName = string.Empty;
      string UserName = string.Empty;
      int SeatCount = 0;
      DateTime? expirationDate = new DateTime?();
      // When the registry gives an empty folder, each path below is a bare file name, which is
      // resolved against the process's current directory.
      string licenseFolder = LicenseInfo.GetLicenseFolder();
      string path = Path.Combine(licenseFolder, string.Format("{0}.lic", (object) helper.GetComponentPrefix()));
      LicenseFile productLicense = (LicenseFile) null;
      // Any exception while reading or checking a file leaves that candidate null, so a broken
      // file counts the same as a missing one.
      try
      {
        if (File.Exists(path))
          productLicense = LicenseFile.czp(path, Assembly.GetExecutingAssembly());
        if (productLicense != null && !productLicense.h(helper.GetComponentPrefix()))
          productLicense = (LicenseFile) null;
      }
      catch
      {
      }
      path = Path.Combine(licenseFolder, string.Format("{0}.lic", (object) LicenseInfo.ssisLicenseName));
      LicenseFile familyLicense = (LicenseFile) null;
      try
      {
        if (File.Exists(path))
          familyLicense = LicenseFile.czp(path, Assembly.GetExecutingAssembly());
        if (familyLicense != null && !familyLicense.h(LicenseInfo.ssisLicenseName))
          familyLicense = (LicenseFile) null;
      }
      catch
      {
      }
      // SupportsMetadata is checked before SupportsTransactions, so a helper reporting both looks
      // for the SSISCloud file.
      path = Path.Combine(licenseFolder, string.Format("{0}.lic", (object) (helper.SupportsMetadata() ? LicenseInfo.cloudLicenseName : (helper.SupportsTransactions() ? LicenseInfo.databaseLicenseName : ""))));
      string editionName = helper.SupportsMetadata() ? LicenseInfo.cloudLicenseName : (helper.SupportsTransactions() ? LicenseInfo.databaseLicenseName : "");
      LicenseFile editionLicense = (LicenseFile) null;
      try
      {
        if (File.Exists(path))
          editionLicense = LicenseFile.czp(path, Assembly.GetExecutingAssembly());
        if (editionLicense != null && !editionLicense.h(editionName))
          editionLicense = (LicenseFile) null;
      }
      catch
      {
      }
      if (productLicense != null || familyLicense != null || editionLicense != null)
      {
        // An absent file scores -1 and a present one at least 0. A present file therefore always
        // beats an absent one, and bestLicense is never null below.
        int num1 = productLicense == null ? -1 : (productLicense.e() <= 0 ? 0 : productLicense.e());
        int num2 = familyLicense == null ? -1 : (familyLicense.e() <= 0 ? 0 : familyLicense.e());
        int num3 = editionLicense == null ? -1 : (editionLicense.e() <= 0 ? 0 : editionLicense.e());
        LicenseFile bestLicense;
        // Ties keep the earlier candidate, in the order product, family, edition. For example,
        // product e() = -5 scores 0, family is absent at -1, and edition e() = 20 scores 20.
        // Product beats family, then edition replaces it, giving Days 20 and Activated.
        if (num1 >= num2)
        {
          Days = num1;
          bestLicense = productLicense;
        }
        else
        {
          Days = num2;
          bestLicense = familyLicense;
        }
        if (Days < num3)
        {
          Days = num3;
          bestLicense = editionLicense;
        }
        // A winning score of 0 means every present file had e() at or below zero. In that case o()
        // chooses between Incompatible and Expired.
        if (Days == 0)
        {
          expirationDate = new DateTime?(bestLicense.f());
          state = bestLicense.o() ? ProductState.Incompatible : ProductState.Expired;
        }
        else
          state = ProductState.Activated;
        CompanyName = bestLicense.d();
        UserName = bestLicense.n();
        SeatCount = bestLicense.m();
      }
      else
      {
        // The class id must parse as a GUID. This and LicenseFileReader.b run outside any try, so
        // their exceptions reach the caller.
        Guid productFamily = new Guid(helper.GetComponentClassId());
        int keyVersion = 1000;
        ValidDays = 30;
        state = ProductState.TrialExpired;
        path = Path.Combine(licenseFolder, string.Format("{0}30.key", (object) helper.GetComponentPrefix()));
        CompanyName = "CompanyName";
        UserName = "UserName";
        if (File.Exists(path))
        {
          LicenseRecord key = LicenseFileReader.b(path);
          // The key counts only when e() is true, d() equals the class id, c() equals 1000 and
          // b(5) is true. Otherwise the result stays TrialExpired with 30 total days and 0 left.
          if (key != null && key.e() && !(key.d() != productFamily || key.c() != keyVersion) && key.b(5))
          {
            DateTime currentUtc = LicenseInfo.GetCurrentUtcTime();
            DateTime trialStart = key.a<DateTime>(4);
            DateTime trialEnd = key.a<DateTime>(5);
            if (!(trialEnd < currentUtc))
            {
              state = ProductState.Trial;
              // Only date parts count. With a start at day 0 10:00, an end at day 30 09:00 and now
              // at day 12 23:00, ValidDays is 30 and Days is 18. An end equal to now still counts
              // as Trial.
              ValidDays = (int) ((trialEnd.Date - trialStart.Date).TotalDays);
              Days = Math.Max(0, (int) ((trialEnd.Date - currentUtc.Date).TotalDays));
            }
          }
        }
        else
        {
          // With no key file, the result is NotInstalled. IsInactive is then false and
          // GetStatusMessage returns an empty string.
          state = ProductState.NotInstalled;
          ValidDays = 0;
        }
      }
      return new LicenseInfo(productName, state, Days, ValidDays, CompanyName, UserName, SeatCount, expirationDate);
    }

    /// <summary>
    /// A 64-bit process reads under Wow6432Node, which is the key a 32-bit process reaches through
    /// registry redirection. This returns the LicenseFolder string. It returns an empty string when
    /// the key is missing, the value is missing or not a string, or opening fails.
    /// </summary>
    public static string GetLicenseFolder()
    {
      RegistryKey registryKey = (RegistryKey) null;
      string str = (string) null;
      try
      {
        registryKey = Registry.LocalMachine.OpenSubKey(string.Format("SOFTWARE{0}\\{1}", IntPtr.Size != 8 ? (object) string.Empty : (object) "\\Wow6432Node", (object) "Devart\\SSIS Data Flow Components"), RegistryKeyPermissionCheck.ReadSubTree);
        if (registryKey != null)
          str = registryKey.GetValue("LicenseFolder") as string;
      }
      catch
      {
      }
      finally
      {
        if (registryKey != null)
          registryKey.Close();
      }
      if (str != null)
        return str;
      return "";
    }

    /// <summary>
    /// Takes the current time from the last-write time of a new temporary file. It falls back to
    /// DateTime.UtcNow only for the four listed exception types and rethrows any other.
    /// </summary>
    private static DateTime GetCurrentUtcTime()
    {
      string path = (string) null;
      try
      {
        path = Path.GetTempFileName();
        return File.GetLastWriteTimeUtc(path);
      }
      catch (Exception ex)
      {
        if (ex is IOException || ex is UnauthorizedAccessException || (ex is ArgumentException || ex is NotSupportedException))
          return DateTime.UtcNow;
        throw;
      }
      finally
      {
        // GetTempFileName leaves an empty file on disk, so the file is deleted on both paths. path
        // stays null if creation failed.
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
          File.Delete(path);
      }
    }

    /// <summary>
    /// Expired and Incompatible read GetExpirationDate().Value, so they need a non-null date, and
    /// Evaluate sets one for both states. The date uses the current culture's short format.
    /// </summary>
    public string GetStatusMessage()
    {
      switch (this.GetState())
      {
        case ProductState.Activated:
          return string.Format("Subscription ends in {0} days", (object) this.GetDaysLeft());
        case ProductState.Expired:
        case ProductState.Incompatible:
          return string.Format("Expired. Your key is valid for the product versions released before {0}.", (object) this.GetExpirationDate().Value.Date.ToShortDateString());
        case ProductState.Trial:
          return string.Format("Trial ends in {0} days", (object) this.GetDaysLeft());
        case ProductState.TrialExpired:
          return "Trial expired";
        default:
          return string.Empty;
      }
    }
  }
}
