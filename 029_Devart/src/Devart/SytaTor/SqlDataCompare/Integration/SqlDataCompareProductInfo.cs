/*
 * Fills in the data compare product's links, help namespace and restriction message by calling the
 * base class setters. The base constructor has already set ProductName and Version, which the
 * feedback link uses.
 */
using System.Globalization;

using Devart.SytaTor;

namespace Devart.SytaTor.SqlDataCompare.Integration
{
  internal sealed class SqlDataCompareProductInfo : ProductInfo
  {
    #region Constructors

    public SqlDataCompareProductInfo()
    {
      string url = "sytator/sql/datacompare/";

      // GetLocalizationSuffix adds nothing, so the home page is the site root plus url, and
      // SetHomePage then prefixes the http scheme.
      SetHomePage(ProductInfo.WwwDevart + ProductInfo.GetLocalizationSuffix(true) + url);
      SetOrderLink(ProductInfo.WwwDevart + url + "ordering.html");
      SetForumLink("http://forums.vendor.example/" + ProductInfo.GetLocalizationSuffix(true) + "viewforum.php?f=33");
      // {0} receives the product name with spaces encoded as %20, and {1} receives the version.
      string feedbackLink = ProductInfo.HttpDevart + ProductInfo.GetLocalizationSuffix(true) + url + "feedback/?pn={0}&pv={1}&s=2";
      SetFeedbackLink(
        string.Format(
          feedbackLink,
          ProductName.Replace(" ", "%20"),
          Version,
          CultureInfo.InvariantCulture));
      SetHelpNamespace("Devart.DataCompareSqlServer" + GetBuildTypeString(BuildType, false));
      SetSupport(ProductInfo.WwwDevart + ProductInfo.GetLocalizationSuffix(true) + url + "support.html");
      SetBlogLink("http://blog.vendor.example/category/sytator-sqlserver");
      SetSiteCode("sytator/sql/datacompare");
      SetSiteTargetIde(null);
      SetTopProductLink("www.vendor.example/sytator/sql/studio/");
      SetLockedFeaturesRestrictionMessage(string.Format(SR.RestrictedFunctionalityMessage, ProductInfo.Studio));
      SetDocumentationLink(string.Format("{0}{1}docs/{2}", ProductInfo.HttpDevart, url, "index.html"));
    }
    #endregion
  }
}
