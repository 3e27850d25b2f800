/*
 * FeaturesRegistration adds four named features to a container. SqlSearchProductInfo subclasses
 * ProductInfo and, after the base constructor has built names and version, fills in links,
 * edition, help namespace and site code. It builds the logo, toolbar and about images from
 * Resource through ProductPresentation and XamlImage, and takes its icon directly from Resource
 * instead of scanning manifest resources.
 */
using System.Drawing;
using System.Globalization;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.Studio;

namespace Devart.SytaTor.SqlSearch.Integration
{
  internal static class FeaturesRegistration
  {
    public static void Register(IFeaturesContainer features)
    {
      features.AddFeature("CommonServicesBasicModule");

      features.AddFeature("Search");
      features.AddFeature("SchemaComparer");
      features.AddFeature("GoToDefinition");
    }
  }

  internal sealed class SqlSearchProductInfo : ProductInfo
  {
    public SqlSearchProductInfo()
    {
      SetHomePage(WwwDevart + GetLocalizationSuffix(true) + "sytator/sql/search");
      SetOrderLink("www.devart.com/sytator/sql/search/ordering.html");
      SetForumLink("http://forums.devart.com/viewforum.php?f=33");
      SetBlogLink("http://blog.devart.com/category/sytator-sqlserver");
      string pn = ProductName;
      productEdition = "Standard";
      productEditionSite = "Std";
      // The {0} slot receives the product name with spaces encoded as %20, e.g. "A B" becomes
      // "A%20B". The {1} slot receives the version the base constructor read from the assembly.
      string feedbackLink = HttpDevart + GetLocalizationSuffix(true) + "sytator/sql/search/feedback/?pn={0}&pv={1}&s=2";
      SetFeedbackLink(string.Format(feedbackLink, pn.Replace(" ", "%20"), Version, CultureInfo.InvariantCulture));
      SetSuggestFeatureLink(HttpDevartUserVoice);
      SetHelpNamespace("Devart.SqlSearch" + GetBuildTypeString(BuildType, false));
      SetSupport(WwwDevart + GetLocalizationSuffix(true) + "sytator/sql/search/support.html");
      SetDocumentationLink("http://www.devart.com/sytator/sql/search/docs/index.html");
      SetMoreToolsLink(HttpDevart + GetLocalizationSuffix(true) + "sytator/sql/");
      SetEditionComparisonLink(HttpDevart + GetLocalizationSuffix(true) + "sytator/sql/search/editions.html");

      SetSiteCode("sytator/sql/search");
      SetSiteTargetIde(null);
      // Must run after SetEditionComparisonLink so that it copies the value already set. Called
      // earlier, it would read an empty string.
      SetTopProductLink(GetString(ProductInfoString.EditionComparisonLink));
    }

    public override Image GetImage(ProductImage imageType)
    {
      if (imageType == ProductImage.Logo)
      {
        // ProductPresentation caches the result, so later calls return the first image built.
        return ProductPresentation.GetLogoFull(this, Resource.LogoFull);
      }
      else if (imageType == ProductImage.ToolbarImage)
      {
        return XamlImage.Load(Resource.Logo, 48, 48, true);
      }
      else if (imageType == ProductImage.AboutBackground)
      {
        return ProductPresentation.GetAboutImage(Resource.About, Resource.Logo);
      }

      // The base handles only the toolbar and about images, and both are intercepted above, so
      // this fallback yields null.
      return base.GetImage(imageType);
    }

    protected override Icon LoadIcon()
    {
      return Resource.Icon;
    }
  }
}
