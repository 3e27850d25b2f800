/*
 * Holds the add-in's names, links, version, icon and logo, and runs a time-limited license check.
 * The constructor builds the display, build and company names from the assembly's
 * ProductInfoAttribute; derived classes then set links and identifiers through the protected
 * setters, and GetString returns any of them by key. License state sits in a static four-slot
 * array shared by every instance. InitLaysenseState fills in the GUIDs and data file path once;
 * ReadLaysenseStatus decodes a timestamp from that file and may rewrite it; CheckLaysense reports
 * the status and ends the run when its low half is zero.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;

using Devart.Shell;

internal class ProductInfo : IProductInfo, ILaysenseInfo
{
  protected const string StudioName = "sytaTor Studio";

  /// <summary>
  /// Slots: [0] cached status (0 means not yet computed), [1] product GUID, [2] express GUID, [3]
  /// data file path; because the array is static, the first instance to initialize it fixes the
  /// path for all.
  /// </summary>
  private static object[] laysenseState;

  protected string Edition;

  private string reserved;
  private string homePage;
  private string homePageUrl;
  private string supportEmail;
  private string supportEmailUrl;
  private string supportPage;
  private string supportPageUrl;
  private string orderingPage;
  private string orderingPageUrl;
  private string forumUrl;
  private string blogUrl;
  private string communityUrl;
  private string feedbackUrl;
  private string downloadUrl;
  private string feedbackForumUrl;
  private string licenseUrl;
  private string extraLink;
  private string productTag;
  private string configFolderName;
  private Version version;
  private Icon icon;
  private Guid productGuid;
  private Guid expressGuid;
  /// <summary>
  /// Appended to the data file name; SetIdentifiers replaces this initial value.
  /// </summary>
  private string laysenseVersion = string.Empty;
  private string productPath;
  private string vsVersion;
  private string productCode;
  private string productKey;
  private string displayName;
  private string productName;
  private string buildName;
  private string companyName;
  private string imageResourceName;
  private string iconResourceName;

  static ProductInfo()
  {
    laysenseState = new object[4];
    // ReadLaysenseStatus keeps scanning while slot 0 is still this 0.
    laysenseState[0] = 0;
  }

  public ProductInfo()
  {
    SetImageResourceName("Images.App.png");
    SetIconResourceName("Images.App.ico");

    Assembly assembly = Assembly.GetExecutingAssembly();
    // The assembly must carry ProductInfoAttribute; without it attribute is null and the next line
    // throws.
    ProductInfoAttribute attribute = Attribute.GetCustomAttribute(assembly, typeof(ProductInfoAttribute)) as ProductInfoAttribute;

    SetProductName(attribute.ProductName);

    // Example: product "X", edition "Pro" and prefix "P" give display name "X Pro P"; the build
    // name uses the build type in place of the edition, and the company name puts the attribute's
    // company name in front.
    SetDisplayName(GetProductName());
    if (!string.IsNullOrEmpty(attribute.ProductEdition))
      SetDisplayName(string.Format("{0} {1}", GetDisplayName(), attribute.ProductEdition));
    if (!string.IsNullOrEmpty(attribute.ProductPrefix))
      SetDisplayName(string.Format("{0} {1}", GetDisplayName(), attribute.ProductPrefix));

    SetBuildName(GetProductName());
    if (!string.IsNullOrEmpty(attribute.BuildType))
      SetBuildName(string.Format("{0} {1}", GetBuildName(), attribute.BuildType));
    if (!string.IsNullOrEmpty(attribute.ProductPrefix))
      SetBuildName(string.Format("{0} {1}", GetBuildName(), attribute.ProductPrefix));

    SetCompanyName(string.Format("{0} {1}", attribute.CompanyName, GetProductName()));
    if (!string.IsNullOrEmpty(attribute.BuildType))
      SetCompanyName(string.Format("{0} {1}", GetCompanyName(), attribute.BuildType));
    if (!string.IsNullOrEmpty(attribute.ProductPrefix))
      SetCompanyName(string.Format("{0} {1}", GetCompanyName(), attribute.ProductPrefix));

    configFolderName = attribute.ConfigFolderName;
    // Defaults to the executing assembly's version; SetVersion can replace it.
    version = assembly.GetName().Version;
    Edition = "Professional";
    SetSupportEmail("support@vendor.example");
  }

  protected Icon LoadIcon()
  {
    // Returns null when the resource is missing, so the Icon property keeps retrying on each
    // access.
    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetIconResourceName());
    if (stream != null)
      return new Icon(stream);
    return null;
  }

  protected string GetDisplayName()
  {
    return displayName;
  }

  private void SetDisplayName(string value)
  {
    displayName = value;
  }

  protected string GetProductName()
  {
    return productName;
  }

  private void SetProductName(string value)
  {
    productName = value;
  }

  protected string GetBuildName()
  {
    return buildName;
  }

  private void SetBuildName(string value)
  {
    buildName = value;
  }

  protected string GetCompanyName()
  {
    return companyName;
  }

  protected void SetCompanyName(string value)
  {
    companyName = value;
  }

  protected string GetImageResourceName()
  {
    return imageResourceName;
  }

  protected void SetImageResourceName(string value)
  {
    imageResourceName = value;
  }

  protected string GetIconResourceName()
  {
    return iconResourceName;
  }

  protected void SetIconResourceName(string value)
  {
    iconResourceName = value;
  }

  protected void SetVersion(Version value)
  {
    version = value;
  }

  private static string ToHttpUrl(string value)
  {
    return value.StartsWith("http://") ? value : "http://" + value;
  }

  /// <summary>
  /// Keeps the raw value for display and the http-prefixed form for opening.
  /// </summary>
  protected void SetHomePage(string value)
  {
    homePage = value;
    homePageUrl = ToHttpUrl(value);
  }

  protected void SetSupportEmail(string value)
  {
    // The URL form is the address with "mailto:" in front.
    supportEmail = value;
    supportEmailUrl = "mailto:" + value;
  }

  protected void SetSupportPage(string value)
  {
    supportPage = value;
    supportPageUrl = ToHttpUrl(value);
  }

  protected void SetOrdering(string value)
  {
    orderingPage = value;
    orderingPageUrl = ToHttpUrl(value);
  }

  protected void SetForumUrl(string value)
  {
    forumUrl = value;
  }

  protected void SetBlogUrl(string value)
  {
    blogUrl = value;
  }

  protected void SetCommunityUrl(string value)
  {
    communityUrl = value;
  }

  protected void SetFeedbackUrl(string value)
  {
    feedbackUrl = value;
  }

  protected void SetDownloadUrl(string value)
  {
    downloadUrl = value;
  }

  protected void SetFeedbackForumUrl(string value)
  {
    feedbackForumUrl = value;
  }

  protected void SetLicenseUrl(string value)
  {
    licenseUrl = value;
  }

  protected void SetProductTag(string value)
  {
    productTag = value;
  }

  protected void SetProductPath(string value)
  {
    productPath = value;
  }

  protected void SetVsVersion(string value)
  {
    vsVersion = value;
  }

  protected void SetProductCode(string value)
  {
    productCode = value;
  }

  protected void SetProductKey(string value)
  {
    productKey = value;
  }

  protected void SetIdentifiers(Guid product, Guid express, string laysense)
  {
    productGuid = product;
    expressGuid = express;
    laysenseVersion = laysense;
  }

  protected void SetExtraLink(string value)
  {
    extraLink = value;
  }

  /// <summary>
  /// Maps each key to a fixed string or a stored field; fields that were never set come back null,
  /// which GetString turns into an empty string.
  /// </summary>
  private string GetStringValue(ProductInfoString type)
  {
    switch (type)
    {
      case ProductInfoString.CompanyName:
        return "Devart";
      case ProductInfoString.CompanySite:
        return "www.vendor.example";
      case ProductInfoString.DisplayName:
        return GetDisplayName();
      case ProductInfoString.ProductName:
        return GetProductName();
      case ProductInfoString.BuildName:
        return GetBuildName();
      case ProductInfoString.FullName:
        return GetCompanyName();
      case ProductInfoString.Edition:
        return Edition;
      case ProductInfoString.HomePage:
        return homePage;
      case ProductInfoString.HomePageUrl:
        return homePageUrl;
      case ProductInfoString.SupportEmail:
        return supportEmail;
      case ProductInfoString.SupportEmailUrl:
        return supportEmailUrl;
      case ProductInfoString.SupportPage:
        return supportPage;
      case ProductInfoString.SupportPageUrl:
        return supportPageUrl;
      case ProductInfoString.OrderingPage:
        return orderingPage;
      case ProductInfoString.OrderingPageUrl:
        return orderingPageUrl;
      case ProductInfoString.ForumUrl:
        return forumUrl;
      case ProductInfoString.BlogUrl:
        return blogUrl;
      case ProductInfoString.CommunityUrl:
        return communityUrl;
      case ProductInfoString.FeedbackUrl:
        return feedbackUrl;
      case ProductInfoString.DownloadUrl:
        return downloadUrl;
      case ProductInfoString.FeedbackForumUrl:
        return feedbackForumUrl;
      case ProductInfoString.LicenseUrl:
        return licenseUrl;
      case ProductInfoString.ProductTag:
        return productTag;
      case ProductInfoString.ConfigFolder:
        return configFolderName;
      case ProductInfoString.ProductPath:
        return productPath;
      // The four known editions are returned unchanged; any other Edition value falls through to
      // the literal after the inner switch.
      case ProductInfoString.EditionName:
        switch (Edition)
        {
          case "Express":
            return "Express";
          case "Professional":
            return "Professional";
          case "Standard":
            return "Standard";
          case "Data":
            return "Data";
        }
        return "Russian";
      case ProductInfoString.VsVersion:
        return vsVersion;
      case ProductInfoString.ProductCode:
        return productCode;
      case ProductInfoString.ProductKey:
        return productKey;
      case ProductInfoString.Reserved:
        return reserved;
      case ProductInfoString.ExtraLink:
        return extraLink;
      default:
        return string.Empty;
    }
  }

  public BuildType BuildType
  {
    get
    {
      // Always Final, so GetBuildSuffix adds no suffix for this product.
      return BuildType.Final;
    }
  }

  public Icon Icon
  {
    get
    {
      // Loaded on first access and cached once the result is non-null.
      if (icon == null)
        icon = LoadIcon();
      return icon;
    }
  }

  public Version Version
  {
    get
    {
      return version;
    }
  }

  public bool IsX86
  {
    get
    {
      return false;
    }
  }

  public Image GetImage(ProductImage imageType)
  {
    Image image = null;
    // Only the Logo kind is supported; other kinds, a null resource name or a missing resource
    // return null.
    if (imageType == ProductImage.Logo)
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      if (assembly != null && GetImageResourceName() != null)
      {
        using (Stream stream = assembly.GetManifestResourceStream(GetImageResourceName()))
        {
          // The decoded image is copied into a new Bitmap so that the stream and the temporary
          // image can be disposed while the returned bitmap stays usable, since Image.FromStream
          // needs its stream to stay open.
          if (stream != null)
            using (Image streamImage = Image.FromStream(stream))
              image = new Bitmap(streamImage);
        }
      }
    }
    return image;
  }

  public virtual string GetString(ProductInfoString type)
  {
    return GetStringValue(type) ?? string.Empty;
  }

  /// <summary>
  /// Example: Beta with withLeadingSpace gives " Beta"; any type other than Alpha or Beta gives an
  /// empty string, and no space is added to an empty suffix.
  /// </summary>
  public static string GetBuildSuffix(BuildType buildType, bool withLeadingSpace)
  {
    string suffix = string.Empty;
    if (buildType == BuildType.Alpha)
      suffix = "Alpha";
    else if (buildType == BuildType.Beta)
      suffix = "Beta";

    if (withLeadingSpace && suffix.Length > 0)
      suffix = " " + suffix;
    return suffix;
  }

  public static string GetPathSeparator(bool appendSlash)
  {
    string separator = string.Empty;
    if (appendSlash && separator.Length > 0)
      separator += "/";
    return separator;
  }

  /// <summary>
  /// Each read makes sure the static state is initialized, then reads the data file again and
  /// returns the cached or newly found status.
  /// </summary>
  public int LaysenseStatus
  {
    get
    {
      InitLaysenseState();
      return ReadLaysenseStatus();
    }
  }

  public void ValidateLaysense(int timeout)
  {
    ValidateLaysenseCore(timeout);
  }

  private int ReadLaysenseStatus()
  {
    byte[] data = null;
    string fileName = null;
    try
    {
      fileName = (string)laysenseState[3];
      data = File.ReadAllBytes(fileName);
    }
    catch (Exception ex)
    {
      // Only file-access failures are absorbed, leaving data null; any other exception is
      // rethrown.
      bool expected = ex is ArgumentException || ex is NotSupportedException || ex is IOException
        || ex is SecurityException || ex is UnauthorizedAccessException;
      if (!expected)
        throw;
    }

    bool rewrite = false;
    int position = 4;
    while ((int)laysenseState[0] == 0)
    {
      if (data == null || position >= data.Length - 8)
        continue;

      long marker = data[position++] + data[position++] << 8 + data[position++] << 16 + data[position++] << 24;
      // Each 8-byte window away from the marker's neighbourhood is read little-endian into stamp
      // and XORed into marker; the window is accepted when the hash of stamp's decimal text equals
      // marker.
      for (int offset = 4; offset < data.Length - 8; offset++)
      {
        if (offset + 8 >= position && offset <= position + 8)
          continue;

        long stamp = 0;
        for (int i = 7; i >= 0; i--)
          stamp = (stamp << 8) | data[offset + i];

        marker ^= stamp;
        if (stamp.ToString().GetHashCode() == marker)
        {
          TimeSpan elapsed = new TimeSpan(DateTime.Now.ToUniversalTime().Ticks - stamp);
          // The low 16 bits take elapsed.Days and the high bits hold 0x1E, which
          // WriteConsoleStatus reads back as 30 through status >> 16.
          laysenseState[0] = elapsed.Days | 0x1E0000;
          // Minutes is the minutes component (0–59), not the total, so 1 hour 3 minutes does not
          // trigger a rewrite.
          rewrite = elapsed.Minutes >= 5;
          break;
        }
      }
    }

    if (rewrite)
    {
      Random random = new Random();
      // Random.Next has an exclusive upper bound, so the new file is 700 to 899 random bytes.
      data = new byte[random.Next(700, 900)];
      for (int i = 0; i < data.Length; i++)
        data[i] = (byte)random.Next(0, 256);

      long stamp = DateTime.Now.ToUniversalTime().Ticks;
      int hash = stamp.ToString().GetHashCode();
      // The tick count is XORed with the hash of its own decimal text before it is stored.
      stamp ^= hash;

      // The stamp is written little-endian at a random offset from 4 up to eight bytes before the
      // end.
      int stampPosition = random.Next(4, data.Length - 8);
      for (int i = 0; i < 8; i++)
        data[stampPosition + i] = (byte)((stamp >> (8 * i)) & 0xFF);

      int hashPosition;
      // Repeats until hashPosition lies between stampPosition - 4 and stampPosition + 4 inclusive.
      do
      {
        hashPosition = random.Next(4, data.Length - 4);
      }
      while (hashPosition + 4 < stampPosition || hashPosition > stampPosition + 4);

      for (int i = 0; i < 4; i++)
        data[hashPosition + i] = (byte)((hash >> (8 * i)) & 0xFF);

      // The file is passed to ClearReadOnlyAttribute first, because WriteAllBytes fails on a
      // read-only file.
      Devart.Shell.Utils.FileUtils.ClearReadOnlyAttribute(fileName);
      File.WriteAllBytes(fileName, data);
    }

    // Once slot 0 is nonzero, later calls skip the scan and return this cached value.
    return (int)laysenseState[0];
  }

  /// <summary>
  /// Runs once per process, since a non-null slot 3 marks it done. Example path:
  /// &lt;CommonApplicationData&gt;\&lt;company&gt;\&lt;config folder&gt;\data310 for version code
  /// 310.
  /// </summary>
  private void InitLaysenseState()
  {
    if (laysenseState[3] != null)
      return;

    laysenseState[1] = productGuid;
    laysenseState[2] = expressGuid;

    string folder = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
      Path.Combine(GetString(ProductInfoString.CompanyName), GetString(ProductInfoString.ConfigFolder)));
    laysenseState[3] = Path.Combine(folder, "data" + laysenseVersion);
  }

  private void ValidateLaysenseCore(int timeout)
  {
    InitLaysenseState();
    // A negative timeout becomes 14 unless the IDE type is CommandLine; there it stays negative,
    // so the GUI branch of CheckLaysense is skipped.
    if (timeout < 0 && ServiceManager.Shell.IdeType != IdeType.CommandLine)
      timeout = 14;
    CheckLaysense(timeout);
  }

  private void CheckLaysense(int timeout)
  {
    // In Normal GUI mode with a non-negative timeout, b3.a receives this object, the timeout and
    // the status; in Console mode the status is printed; in other modes nothing is shown.
    int status = LaysenseStatus;
    GUIMode mode = ServiceManager.UIShell.GUIMode;
    if (mode == GUIMode.Normal && timeout >= 0)
      b3.a(this, timeout, status);
    else if (mode == GUIMode.Console)
      WriteConsoleStatus(this, timeout, status);

    // A zero low half ends the run. Outside the Studio IDE type this throws
    // OperationAbortedException. Inside it, the current process is terminated with exit code 0,
    // and the exception is thrown only if TerminateProcess returns 0, which signals failure.
    if ((status & 0xFFFF) == 0)
    {
      if (ServiceManager.Shell.IdeType != IdeType.Studio
        || Devart.Common.UnsafeNativeMethods.TerminateProcess(Devart.Common.UnsafeNativeMethods.GetCurrentProcess(), 0) == 0)
        throw new OperationAbortedException();
    }
  }

  /// <summary>
  /// Reading the console color can throw in some hosts, so failures fall back to White; the setter
  /// below ignores failures.
  /// </summary>
  private static ConsoleColor GetConsoleColor()
  {
    try
    {
      return Console.ForegroundColor;
    }
    catch
    {
      return ConsoleColor.White;
    }
  }

  private static void SetConsoleColor(ConsoleColor color)
  {
    try
    {
      Console.ForegroundColor = color;
    }
    catch
    {
    }
  }

  private static void WriteConsoleStatus(IProductInfo productInfo, int timeout, int status)
  {
    // Example: status 0x1E0005 gives 5 in the low half and 30 in the high half, and the pattern
    // from b3.a receives both numbers.
    int daysLeft = status & 0xFFFF;
    int totalDays = status >> 16;

    if (daysLeft > 0)
    {
      Console.Write(b3.a(""));
      Console.Write(" ");
      ConsoleColor previousColor = GetConsoleColor();
      SetConsoleColor(ConsoleColor.Red);
      Console.Write(b3.a(""));
      Console.Write(" ");
      SetConsoleColor(previousColor);
      Console.Write(b3.a(""));
      Console.Write(" ");
      Console.WriteLine(string.Format(CultureInfo.CurrentCulture, b3.a(""), daysLeft, totalDays));
      return;
    }

    // With a zero low half, the message comes from the SR resource type, is printed in red, and
    // the previous color is restored.
    ConsoleColor color = GetConsoleColor();
    SetConsoleColor(ConsoleColor.Red);
    string message = new StringResourceAttribute(typeof(Devart.SytaTor.SR),
      Devart.Shell.Utils.MiscUtils.FromBase64("VHJpYWxGb3JtX2xiVHJpYWxGaW5pc2hlZF9UZXh0")).GetValue();
    Console.WriteLine(message);
    SetConsoleColor(color);
  }
}
