/*
 * Fills in the Visual Studio add-in's product details on top of the base class. The base
 * constructor runs first and reads the assembly attribute and version. This constructor then
 * replaces the company name and sets the help, home, feedback, ordering, support, blog and forum
 * links, plus two identifier GUIDs and a version code that the base class later uses to name its
 * license data file. GetProductTitle and GetProductFullName both call the private GetProductName
 * and differ only in the separator placed before the host name.
 */
using System;
using System.Drawing.Design;
using System.Security;
using System.Security.Permissions;
using System.Resources;


using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.XUtils;
using System.Windows.Forms;

using Devart.Common;

using Devart.Shell;

internal class FusionSqlServerInfo : ProductInfo
{
  public const string FusionProductName = "sytaTor Fusion for SQL Server";
  public const string SiteRoot = "www.vendor.example/";

  public const string HttpBaseUrl = "http://vendor.example/";
  public const string FusionPath = "sytator/Sql/fusion";

  internal string HelpUrl;

  private string voVs;
  private string _sAddInTypeName;
  private string pExpressVs;

  public FusionSqlServerInfo()
    : base()
  {

    Guid guid2010, guid2010Express;

    string sVersionSuffix = String.Empty;
    string sVersion = String.Empty;
    guid2010 = new Guid("{9F1A4A63-5475-4EE8-9A59-A4E65930662E}");
    sVersionSuffix = "Vs";

    // The IDE version comes from the shell service; only its major number is used, and only in the
    // help URL.
    Version objVsVersion = ServiceManager.Shell.IdeVersion;

    guid2010Express = new Guid("{330A0324-342B-49E3-8246-5FF232DBA760}");
    // Both host-name fields get the same text, so the express and full hosts are labelled alike.
    voVs = pExpressVs = "Visual Studio";

    sVersion = objVsVersion.Major.ToString();

    // Replaces the company name the base constructor built from the attribute; GetProductName
    // reads voVs, so voVs must already be set at this point.
    SetCompanyName(String.Concat("Devart ", GetProductName(true, true, false), " Add-In"));

    _sAddInTypeName = String.Format("sytaTor Fusion for SQL Server, {0} Add-In", voVs);

    HelpUrl = String.Format("ms-help://Devart.SytaTor.FusionSqlServer.{0}{1}/FusionSqlServer{0}/Overview.html", sVersionSuffix, sVersion);
    SetExtraLink("http://visualstudiogallery.msdn.microsoft.com/3e43f422-7175-4cd5-840f-707a809db833");

    String sProductWebBaseUrl = String.Concat("www.vendor.example/", GetPathSeparator(true), FusionPath);
    SetHomePage(sProductWebBaseUrl);

    String sProductSiteBaseUrl = String.Concat(HttpBaseUrl, GetPathSeparator(true), @"sytator/Sql/fusion/feedback/?pn={0}&pv={1}&s=2");
    // Spaces and commas in the add-in type name are percent-encoded by hand so the name can go in
    // the query string; Version is the assembly version set by the base constructor.
    SetFeedbackUrl(String.Format(sProductSiteBaseUrl, _sAddInTypeName.Replace(" ", "%20").Replace(",", "%2C"), Version));

    SetOrdering("www.vendor.example/sytator/Sql/fusion/ordering.html");
    SetSupportPage(String.Concat("www.vendor.example/", GetPathSeparator(true), "sytator/Sql/fusion/support.html"));

    SetBlogUrl("http://blog.vendor.example/category/sytator-sqlserver");
    SetFeedbackForumUrl("http://feedback.vendor.example/forums/77293-sytator-studio-for-SqlServer");

    SetProductPath(FusionPath);
    // The stored host version is the suffix plus a fixed "10", giving "Vs10" whatever IDE version
    // was detected.
    SetVsVersion(sVersionSuffix + "10");
    SetForumUrl(String.Concat(HttpBaseUrl, GetPathSeparator(true), @"forums/viewforum.php?f=33"));

    // Example: version 3.1 gives "31", padded to "310"; version 3.12 gives "312" and needs no
    // padding.
    string sVer = Version.Major.ToString() + Version.Minor.ToString();
    sVer = sVer.PadRight(3, '0');
    // The padded code becomes the tail of the base class's license data file name, so it must be
    // set before the first license check.
    SetIdentifiers(guid2010, guid2010Express, sVer);
  }

  public string GetProductTitle()
  {
    return GetProductName(true, true, false);
  }

  public string GetProductFullName()
  {
    return GetProductName(true, true, true);
  }

  /// <summary>
  /// When bOmmitBuildType is true, the build suffix is appended ("", " Alpha" or " Beta"); since
  /// BuildType is always Final, it adds nothing. When bFullName is true, the host name is appended
  /// after a backslash or after ", ", e.g. "... for SQL Server, Visual Studio".
  /// </summary>
  private string GetProductName(bool bOmmitBuildType, bool bFullName, bool bUseBackslash)
  {
    string sResult = "sytaTor Fusion";
    if (bOmmitBuildType)
      sResult += ProductInfo.GetBuildSuffix(BuildType, true);
    sResult += " for SQL Server";
    if (bFullName)
    {
      if (bUseBackslash)
        sResult += @"\" + voVs;
      else
        sResult += ", " + voVs;
    }

    return sResult;
  }
}
