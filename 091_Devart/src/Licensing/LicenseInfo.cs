/*
 * Works out the product's licensing state from license files in a folder named in the registry,
 * and falls back to a trial key file when no license is usable. Load checks a product-specific, a
 * general and a variant-specific .lic file, keeps whichever reports the most remaining days, and
 * maps zero days to an expired or incompatible state. Without any license it reads a dated trial
 * key and compares its expiry to the current UTC time. GetStatusMessage and IsExpired turn the
 * stored state into text and a flag.
 */
using System;
using System.IO;
using System.Reflection;
using Devart.SSIS.Common;

namespace Devart.Licensing
{
#region LicenseInfo

  internal class LicenseInfo
  {
    static string LicenseFileMask = "SSIS";
    static string licenseFileMaskDatabase201 = "SSISDatabase";
    static string licenseFileMaskDCC2014 = "SSISCloud";

    protected LicenseInfo(string productName, ProductState state, int daysRemaining, int trialDays, string companyName, string userName, int licenseType, DateTime? expirationDate)
    {
      this.ProductName = productName;
      this.State = state;
      this.DaysRemaining = daysRemaining;
      this.TrialDays = trialDays;
      this.CompanyName = companyName;
      this.UserName = userName;
      this.LicenseType = licenseType;
      this.ExpirationDate = expirationDate;
    }

    /// <summary>
    /// Any file that is missing, fails to load or fails VerifyProduct for its name is treated as
    /// absent; exceptions are swallowed.
    /// </summary>
    internal static LicenseInfo Load(ConnectionManagerBase2 helperVersionInfo)
    {
      ProductState state = ProductState.NotInstalled;
      
      string description = helperVersionInfo.GetCreationName(); 
      int days = 0;
      int trialDays = 0;
      string company = string.Empty;
      string login = string.Empty;
      int count = 0;
      DateTime? expirationDate = null;
        
      string folder = GetLicenseFolder();
      string path = System.IO.Path.Combine(folder, string.Format("{0}.lic", helperVersionInfo.GetCreationName()));
      LicenseFile license = null;
      try
      {
        if (System.IO.File.Exists(path))
          license = LicenseFile.LoadFromFile(path, Assembly.GetExecutingAssembly());

        if (license != null)
          if (!license.VerifyProduct(helperVersionInfo.GetCreationName()))
            license = null;
      }
      catch
      {
      }

      path = System.IO.Path.Combine(folder, string.Format("{0}.lic", LicenseFileMask));

      LicenseFile licenseGeneral = null;
      try
      {
        if (System.IO.File.Exists(path))
          licenseGeneral = LicenseFile.LoadFromFile(path, Assembly.GetExecutingAssembly());

        if (licenseGeneral != null)
          if (!licenseGeneral.VerifyProduct(LicenseFileMask))
            licenseGeneral = null;
      }
      catch
      {
      }

      // The third file is chosen by helper capabilities: SupportsExternalMetadata takes precedence
      // over RequiresSchemaRefresh. The same choice is repeated on the next line as the product
      // name passed to VerifyProduct.
      path = System.IO.Path.Combine(folder, string.Format("{0}.lic", helperVersionInfo.SupportsExternalMetadata() ? licenseFileMaskDCC2014 : helperVersionInfo.RequiresSchemaRefresh() ? licenseFileMaskDatabase201 : ""));
      string licenseFileMaskTarget = helperVersionInfo.SupportsExternalMetadata() ? licenseFileMaskDCC2014 : helperVersionInfo.RequiresSchemaRefresh() ? licenseFileMaskDatabase201 : "";
        
      LicenseFile license201 = null;
      try
      {
        if (System.IO.File.Exists(path))
          license201 = LicenseFile.LoadFromFile(path, Assembly.GetExecutingAssembly());

        if (license201!= null)
          if (!license201.VerifyProduct(licenseFileMaskTarget))
            license201 = null;
      }
      catch
      {
      }

      if (license != null || licenseGeneral != null || license201 != null)//has license
      {
        // Each candidate maps to -1 when absent and to its remaining days clamped at 0 otherwise.
        // Any loaded license, even an expired one, therefore beats a missing one, and
        // license_final is never null below.
        int daysForProduct = ((license != null) ? license.RemainingDays <= 0 ? 0 : license.RemainingDays : -1);
        int daysForGeneral = (licenseGeneral != null) ? licenseGeneral.RemainingDays <= 0 ? 0 : licenseGeneral.RemainingDays : -1;
        int daysFor201 = (license201 != null) ? license201.RemainingDays <= 0 ? 0 : license201.RemainingDays : -1;
        
        LicenseFile license_final;
        // Ties favour the product file over the general one, and the variant file replaces the
        // winner only when its count is strictly larger. For example, product 0, general 45 and
        // variant -1 give 45 days from the general file.
        if (daysForProduct >= daysForGeneral)
        {
          days = daysForProduct;
          license_final = license;
        }
        else
        {
          days = daysForGeneral;
          license_final = licenseGeneral;
        }
        if (days < daysFor201)
        {
          days = daysFor201;
          license_final = license201;
        }
        // Zero days means every loaded license has run out. ExpirationDate is set only here, which
        // is what the Expired and Incompatible messages rely on; Version1 chooses Expired over
        // Incompatible.
        if(days == 0)
        {
          expirationDate = license_final.ExpDate;
          state = license_final.Version1 ? ProductState.Expired : ProductState.Incompatible;
        }
        else
          state = ProductState.Activated;
        company = license_final.Company;
        login = license_final.UserName;
        count = license_final.UsersCount;
      }
      else
      {
        // Trial path: the state starts as TrialExpired with 30 trial days and placeholder names,
        // and only a key file that passes every check below raises it to Trial.
        Guid productGuid = new Guid(helperVersionInfo.GetClassId());
        int productValue = 1000;
        trialDays = 30;
        state = ProductState.TrialExpired;
        path = System.IO.Path.Combine(folder, string.Format("{0}30.key", helperVersionInfo.GetCreationName()));
        company = "CompanyName";
        login = "UserName";
          
        if (System.IO.File.Exists(path))
        {
          TrialKey key = KeyFile.ReadFromFile(path);
          if (key != null)
          {
            // The key must be a trial, match the helper's class GUID, hold value 1000 and carry
            // slot 5; slot 4 is then read as the start and slot 5 as the expiry.
            bool isValid = (key.IsTrial && key.NameGUID == productGuid && key.Value == productValue && key.HasValue(5));
            if (isValid)
            {
              DateTime utcNow = GetUtcNow();
              DateTime start = key.ReadValue<DateTime>(4);
              DateTime expiration = key.ReadValue<DateTime>(5);
              isValid = expiration >= utcNow;
              if (isValid)
              {
                state = ProductState.Trial;
                // Counts whole calendar days: a start on the 1st and an expiry on the 31st give 30
                // trial days. An expiry later today still passes the check above and gives Trial
                // with 0 days remaining.
                trialDays = (int)(expiration.Date - start.Date).TotalDays;
                days = Math.Max(0, (int)(expiration.Date - utcNow.Date).TotalDays);
              }
            }
          }
        }
        else
        {
          // Without a key file the product counts as not installed rather than trial-expired.
          state = ProductState.NotInstalled;
          trialDays = 0;
        }
      }
      return new LicenseInfo(description, state, days, trialDays, company, login, count, expirationDate);
    }

    /// <summary>
    /// Reads the LicenseFolder value under HKLM, adding the Wow6432Node segment when the process is
    /// 64-bit. It returns an empty string if the key or value is missing or reading fails, so paths
    /// built from it become relative to the current directory.
    /// </summary>
    public static string GetLicenseFolder()
    {
      string LicenseFolderRegistryPathSuffix = IntPtr.Size == 8 ? @"\Wow6432Node" : string.Empty;
      string RegistryBaseNode = string.Format(@"SOFTWARE{0}\{1}", LicenseFolderRegistryPathSuffix, @"Devart\SSIS Data Flow Components");

      Microsoft.Win32.RegistryKey regKey = null;
      string licenseFolder = null;
      try
      {
        regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryBaseNode, Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
        if (regKey != null)
          licenseFolder = regKey.GetValue(@"LicenseFolder") as string;
      }
      catch
      {
      }
      finally
      {
        if (regKey != null)
          regKey.Close();
      }

      if (licenseFolder != null)
        return licenseFolder;

      return "";
    }

    /// <summary>
    /// Uses the last-write time of a fresh temp file as the current UTC time. It falls back to
    /// DateTime.UtcNow on I/O, access, argument or not-supported errors and rethrows anything else;
    /// the temp file is deleted in every case.
    /// </summary>
    private static DateTime GetUtcNow()
    {
      string tempFile = null;
      try
      {
        tempFile = System.IO.Path.GetTempFileName();
        DateTime utcNow = File.GetLastWriteTimeUtc(tempFile);
        return utcNow;
      }
      catch(Exception exc)
      {
        if (exc is IOException || exc is UnauthorizedAccessException || exc is ArgumentException || exc is NotSupportedException)
        {
          return DateTime.UtcNow;
        }
        throw;
      }
      finally
      {
        if (!string.IsNullOrEmpty(tempFile) && System.IO.File.Exists(tempFile))
          File.Delete(tempFile);
      }
    }

    /// <summary>
    /// Expired and Incompatible read ExpirationDate.Value, which Load sets whenever it produces
    /// those states; NotInstalled and any other state give an empty string.
    /// </summary>
    public string GetStatusMessage()
    {
      switch (this.State)
      {
        case ProductState.Activated:
          return string.Format("Subscription ends in {0} days", this.DaysRemaining);
        case ProductState.Expired:
        case ProductState.Incompatible:
          return string.Format("Expired. Your key is valid for the product versions released before {0}.", this.ExpirationDate.Value.Date.ToShortDateString());
        case ProductState.Trial:
          return string.Format("Trial ends in {0} days", this.DaysRemaining);
        case ProductState.TrialExpired:
          return "Trial expired";
        default:
          return string.Empty;                
      }
    }

    private string productName;
    private ProductState state;
    private int daysRemaining;
    private int trialDays;
    private string companyName;
    private string userName;
    private int licenseType;
    private DateTime? expirationDate;

    #region Properties

    internal string ProductName
    {
      get { return productName; }
      private set { productName = value; }
    }

    internal ProductState State
    {
      get { return state; }
      private set { state = value; }
    }

    /// <summary>
    /// TrialExpired and Incompatible count as expired alongside Expired.
    /// </summary>
    internal bool IsExpired
    {
      get { return State == ProductState.Expired || State == ProductState.TrialExpired || State == ProductState.Incompatible; }
    }

    internal int DaysRemaining
    {
      get { return daysRemaining; }
      private set { daysRemaining = value; }
    }

    internal int TrialDays
    {
      get { return trialDays; }
      private set { trialDays = value; }
    }

    public string CompanyName
    {
      get { return companyName; }
      private set { companyName = value; }
    }

    public string UserName
    {
      get { return userName; }
      private set { userName = value; }
    }

    public int LicenseType
    {
      get { return licenseType; }
      private set { licenseType = value; }
    }

    public DateTime? ExpirationDate
    {
      get { return expirationDate; }
      set { expirationDate = value; }
    }

    #endregion
  }

#endregion

}
