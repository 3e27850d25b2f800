/*
 * Collects a product's names, links, version, icon and images and serves them through
 * IProductInfo. The constructor reads a ProductInfoAttribute from the executing assembly to build
 * the name variants and a mutex name, takes the version from that assembly, and sets the default
 * edition and email. Derived constructors then call the protected Set methods to fill in links and
 * other strings. GetString routes every ProductInfoString request through InternalGetString and
 * turns null into an empty string, so any value never set reads as empty. The icon and images are
 * loaded on demand from manifest resources, and the icon is cached after its first non-null load.
 */
using System;
using System.Text;
using System.Reflection;
using Devart.SytaTor.Integration;
using Devart.Shell;
using Image = System.Drawing.Image;
using Icon = System.Drawing.Icon;
using System.IO;

namespace Devart.SytaTor
{
  internal class ProductInfo : IProductInfo
  {
    #region Constants

    protected const string Studio = "sytaTor Studio";
    protected const string WwwDevart = "www.devart.com/";
    protected const string HttpDevart = "http://www.devart.com/";
    protected const string HttpDevartUserVoice = "http://devart.uservoice.com/";

    #endregion

    #region Product properties

    // Character(s), numbers followed by word product name without Devart. Used in all captions(titles) and about box.
    protected string productEdition;

    // Short edition name to refer in links or resources.
    protected string productEditionSite;

    // Specifies reason of product usage restriction
    private string productUsageRestriction;
    #endregion

    #region Web Links

    // Home page of product
    private string homePageLink;

    // Email to product developer
    private string emailName;
    private string email;

    // Product support web page
    private string supportLink;

    // Product ordering web page
    private string orderLink;

    // Product forum web page
    private string forumLink;

    // Product blog web page
    private string blogLink;

    // Product documentation web page
    private string documentationLink;

    // Page to leave ideas page
    private string feedbackLink;

    // Product tour web page
    private string productTourLink;

    // More tools page
    private string moreToolsLink;

    // Suggest feature page
    private string suggestFeatureLink;

    // Link to feature comparison page
    private string editionComparisonLink;

    // Link to visual studio gallery
    private string visualStudioGalleryLink;

    // Should contain full name of any *.chm file without .chm
    private string helpNamespace;

    // Is used by shell to search application configuration and plugins in current user personal folder.
    private string configFolderName;

    #endregion

    #region Shell part

    // Product version.
    private Version version;

    // Product icon.
    private Icon icon;

    // VisualStudio specific, example: EDT.VS8
    private string siteCode;

    // VisualStudio specific, possible values are VS9/VS10
    private string siteTargetIde;

    // Link to top products
    private string topProductLink;

    // Different for editions, should fill this after purchase
    private string lockedFeaturesRestrictionMessage;

    // Product install/uninstall mutex
    private string productMutex;

    #endregion

    /// <summary>
    /// Constructor
    /// </summary>
    public ProductInfo()
    {
      // Files names
      ImageResourceName = "App.png";
      IconResourceName = "App.ico";
      AboutImageName = "About.jpg";

      // GetExecutingAssembly returns the assembly that holds ProductInfo, even when a derived
      // class is being constructed, so the attribute is read from there.
      var assembly = Assembly.GetExecutingAssembly();
      var attr = Attribute.GetCustomAttribute(assembly, typeof(ProductInfoAttribute)) as ProductInfoAttribute;

      ProductShortName = attr.ProductName;

      // Example: short name "X", edition "Pro" and an empty prefix give ProductName "X Pro". Empty
      // parts are skipped, so no double spaces appear.
      var sb = new StringBuilder(ProductShortName);
      if (!String.IsNullOrEmpty(attr.ProductEdition))
      {
        sb.Append(" ").Append(attr.ProductEdition);
      }
      if (!String.IsNullOrEmpty(attr.ProductPrefix))
      {
        sb.Append(" ").Append(attr.ProductPrefix);
      }

      ProductName = sb.ToString();

      // The builder is cleared and reused. The build and full names share the short name but use
      // BuildType instead of the edition.
      sb.Length = 0;
      sb.Append(ProductShortName);
      if (!String.IsNullOrEmpty(attr.BuildType))
      {
        sb.Append(" ").Append(attr.BuildType);
      }
      if (!String.IsNullOrEmpty(attr.ProductPrefix))
      {
        sb.Append(" ").Append(attr.ProductPrefix);
      }

      ProductBuildName = sb.ToString();

      sb.Length = 0;
      // The full name adds the company name in front, e.g. company "C", short name "X" and build
      // type "Beta" give "C X Beta".
      sb.Append(attr.CompanyName).Append(" ").Append(ProductShortName);
      if (!String.IsNullOrEmpty(attr.BuildType))
      {
        sb.Append(" ").Append(attr.BuildType);
      }
      if (!String.IsNullOrEmpty(attr.ProductPrefix))
      {
        sb.Append(" ").Append(attr.ProductPrefix);
      }

      ProductFullName = sb.ToString();
      
      sb.Length = 0;
      // The mutex name joins the company name and the config folder name with one space.
      sb.Append(attr.CompanyName).Append(" ").Append(attr.ConfigFolderName);
      productMutex = sb.ToString();

      configFolderName = attr.ConfigFolderName;
      version = assembly.GetName().Version;

      // These defaults apply before any derived constructor body runs, so a subclass may overwrite
      // them.
      productUsageRestriction = string.Empty;
      productEdition = "Standard";
      productEditionSite = "Std";
      SetEmail("support@fenravia.com");
    }

    protected virtual Icon LoadIcon()
    {
      // Returns an icon from the first manifest resource whose name ends with IconResourceName
      // (case-insensitive) and whose stream is non-null. If none matches, it returns null.
      foreach (var resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
      {
        if (resourceName.EndsWith(IconResourceName, StringComparison.InvariantCultureIgnoreCase))
        {
          var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
          if (stream != null)
            return new Icon(stream);
        }
      }
      return null;
    }

    protected string ProductName { get; private set; }

    protected string ProductShortName { get; private set; }

    protected string ProductBuildName { get; private set; }

    protected string ProductFullName { get; private set; }

    protected string ImageResourceName { get; set; }

    protected string IconResourceName { get; set; }

    protected string AboutImageName { get; set; }

    #region Set methods to be called from Setup classes to initialize ProductInfo
    protected void SetVersion(Version productVersion)
    {
      version = productVersion;
    }

    protected void SetHomePage(string address)
    {
      if (address.StartsWith("http://"))
        homePageLink = address;
      else
        homePageLink = "http://" + address;
    }

    /// <summary>
    /// Stores both the bare address (EmailName) and a "mailto:" form (Email).
    /// </summary>
    protected void SetEmail(string address)
    {
      emailName = address;
      email = "mailto:" + address;
    }

    protected void SetSupport(string address)
    {
      if (address.StartsWith("http://"))
        supportLink = address;
      else
        supportLink = "http://" + address;
    }

    protected void SetOrderLink(string address)
    {
      if (address.StartsWith("http://"))
        orderLink = address;
      else
        orderLink = "http://" + address;
    }

    protected void SetForumLink(string address)
    {
      // Stored as given. Unlike the home, support and order links, no scheme is added here or in
      // the setters below.
      forumLink = address;
    }

    protected void SetBlogLink(string address)
    {
      blogLink = address;
    }

    protected void SetDocumentationLink(string address)
    {
      documentationLink = address;
    }

    protected void SetFeedbackLink(string address)
    {
      feedbackLink = address;
    }

    protected void SetProductTourLink(string address)
    {
      productTourLink = address;
    }

    protected void SetMoreToolsLink(string address)
    {
      moreToolsLink = address;
    }

    protected void SetSuggestFeatureLink(string address)
    {
      suggestFeatureLink = address;
    }

    protected void SetEditionComparisonLink(string address)
    {
      editionComparisonLink = address;
    }

    protected void SetHelpNamespace(string helpNS)
    {
      helpNamespace = helpNS;
    }

    protected void SetSiteCode(string siteCode)
    {
      this.siteCode = siteCode;
    }

    protected void SetSiteTargetIde(string siteTargetIde)
    {
      this.siteTargetIde = siteTargetIde;
    }

    protected void SetTopProductLink(string topProductLink)
    {
      this.topProductLink = topProductLink;
    }

    [Obsolete("Use SetLockedFeaturesRestrictionMessage")]
    protected void SetRestrictionMessage(string message)
    {
      // Forwards to the current setter, so both names write the same field.
      SetLockedFeaturesRestrictionMessage(message);
    }

    protected void SetLockedFeaturesRestrictionMessage(string message)
    {
      lockedFeaturesRestrictionMessage = message;
    }

    protected void SetVisualStudioGalleryLink(string url)
    {
      visualStudioGalleryLink = url;
    }
    #endregion
    #region Get methods to fill ProductInfo. If you need something new/different add virtual method

    /// <summary>
    /// Maps each ProductInfoString to a stored field, a fixed string or a computed value. Unset
    /// fields come back as null, which GetString turns into an empty string.
    /// </summary>
    private string InternalGetString(ProductInfoString infoType)
    {
      switch (infoType)
      {
      case ProductInfoString.CompanyName:
        return "Devart";
      case ProductInfoString.CompanyWebSite:
        return "www.devart.com";
      case ProductInfoString.ProductName:
        return ProductName;
      case ProductInfoString.Copyright:
        // Formatted with the shell's locale and the current year at the time of the call, so the
        // text changes across years.
        return String.Format(ServiceManager.Shell.LocaleInfo, Devart.Shell.StringsRes.DevartCopyrightFormat, DateTime.Now.Year.ToString());
      case ProductInfoString.ProductShortName:
        return ProductShortName;
      case ProductInfoString.ProductBuildName:
        return ProductBuildName;
      case ProductInfoString.ProductFullName:
        return ProductFullName;
      case ProductInfoString.Edition:
        return productEdition;
      case ProductInfoString.EditionSite:
        return productEditionSite;
      case ProductInfoString.HomePageLink:
        return homePageLink;
      case ProductInfoString.EmailName:
        return emailName;
      case ProductInfoString.Email:
        return email;
      case ProductInfoString.SupportLink:
        return supportLink;
      case ProductInfoString.OrderLink:
        return orderLink;
      case ProductInfoString.ForumLink:
        return forumLink;
      case ProductInfoString.BlogLink:
        return blogLink;
      case ProductInfoString.DocumentationLink:
        return documentationLink;
      case ProductInfoString.FeedbackLink:
        return feedbackLink;
      case ProductInfoString.MoreToolsLink:
        return moreToolsLink;
      case ProductInfoString.SuggestFeatureLink:
        return suggestFeatureLink;
      case ProductInfoString.EditionComparisonLink:
        return editionComparisonLink;
      case ProductInfoString.ProductTourLink:
        return productTourLink;
      case ProductInfoString.Help_Namespace:
        return helpNamespace;
      case ProductInfoString.ConfigFolderName:
        return configFolderName;
      case ProductInfoString.SiteCode:
        return siteCode;
      case ProductInfoString.ProductMutex:
        return productMutex;
      case ProductInfoString.ReleaseHistoryLink:
        return (homePageLink + "/revision_history.html").Replace("/ru", string.Empty);
      case ProductInfoString.NBABarEdition:
        // The four known edition names map to themselves. Any other value, including the one a
        // subclass sets, falls to the default branch.
        switch (productEdition)
        {
        case "Express":
          return "Express";
        case "Professional":
          return "Professional";
        case "Standard":
          return "Standard";
        case "Enterprise":
          return "Enterprise";
        default:
          return "Russian";
        }
      case ProductInfoString.SiteTargetIde:
        return siteTargetIde;
      case ProductInfoString.TopProductLink:
        return topProductLink;
      case ProductInfoString.LockedFeaturesRestrictionMessage:
        return lockedFeaturesRestrictionMessage;
      case ProductInfoString.UsageRestrictionMessage:
        return productUsageRestriction;
      case ProductInfoString.VisualStudioGalleryLink:
        return visualStudioGalleryLink;
      case ProductInfoString.EULALink:
        return "http://www.devart.com/sytator/eula.html";
      case ProductInfoString.CommandLineTool:
        // Computed on each call from the assembly location rather than stored.
        return GetCommandLineLauncher();
      default:
        // Enum values with no case here yield an empty string.
        return String.Empty;
      }
    }

    #endregion

    #region Public interface

    public BuildType BuildType
    {
      // Fixed to Release, so GetBuildTypeString on this property returns an empty string.
      get { return BuildType.Release; }
    }

    public Icon Icon
    {
      get
      {
        // The icon is loaded lazily. While LoadIcon returns null, every access tries again,
        // because the field stays null.
        if (icon == null)
        {
          icon = LoadIcon();
        }

        return icon;
      }
    }

    public Version Version
    {
      get { return version; }
    }

    private Image GetImage(string resourceName)
    {
      // A null or empty resource name short-circuits to null without touching the assembly.
      if (String.IsNullOrEmpty(resourceName))
        return null;

      // GetType() resolves to the runtime subclass, so bitmaps come from the derived class's
      // assembly. LoadIcon, in contrast, scans ProductInfo's own assembly.
      return Devart.Shell.Common.Utils.MiscUtils.GetBitmap(GetType().Assembly, resourceName);
    }

    public virtual Image GetImage(ProductImage imageType)
    {
      // Only the toolbar and about images have resource names here. Every other image type returns
      // null.
      switch (imageType)
      {
      case ProductImage.ToolbarImage:
        return GetImage(ImageResourceName);
      case ProductImage.AboutBackground:
        return GetImage(AboutImageName);
      }

      return null;
    }

    public virtual string GetString(ProductInfoString type)
    {
      // Callers never receive null. Missing values read as an empty string.
      return InternalGetString(type) ?? string.Empty;
    }

    #endregion

    public static string GetBuildTypeString(BuildType buildType, bool withSpace)
    {
      string result = String.Empty;

      // Alpha and Beta get their names and every other build type gets an empty string. The
      // leading space is added only to a non-empty result, e.g. (Beta, true) gives " Beta" and
      // (Release, true) gives "".
      switch (buildType)
      {
      case BuildType.Alpha:
        result = "Alpha";
        break;
      case BuildType.Beta:
        result = "Beta";
        break;
      }
      if (withSpace && result.Length > 0)
        result = " " + result;

      return result;
    }

    public static string GetLocalizationSuffix(bool withSlash)
    {
      string suffix = String.Empty;
      // A slash is appended only when requested and the suffix is non-empty, so callers can put
      // the result directly between a site root and a path.
      if (withSlash && suffix.Length > 0)
        suffix += "/";

      return suffix;
    }

    private string GetCommandLineLauncher()
    {
      // Takes the assembly file name, swaps its extension for .com and keeps its directory. For
      // example, "D:\app\tool.dll" gives "D:\app\tool.com".
      string fileName = Path.GetFileNameWithoutExtension(this.GetType().Assembly.Location);
      fileName = fileName + ".com";
      return Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), fileName);
    }
  }
}
