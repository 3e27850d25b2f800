/*
 * Supplies product identity, links and images to the shell. The constructor reads
 * ProductInfoAttribute from the executing assembly to build the name variants, mutex name, config
 * folder and version. Derived classes then fill in the remaining links through the protected Set
 * methods. GetString maps each ProductInfoString key to one of these stored values or a fixed
 * string, and turns a null into an empty string. The icon is loaded from a manifest resource on
 * first use and cached, while images are read fresh on each GetImage call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;

using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// Not sealed: subclasses call the Set methods from their own constructors, which run after this
  /// one, so ProductName and Version are already set by then.
  /// </summary>
  internal class ProductInfo : IProductInfo
  {
    #region Constructors

    public ProductInfo()
    {
      ImageResourceName = "App.png";
      IconResourceName = "App.ico";
      AboutImageName = "About.jpg";

      Assembly assembly = Assembly.GetExecutingAssembly();

      // The cast yields null if the assembly lacks ProductInfoAttribute, and the next line then
      // throws NullReferenceException, so the attribute is required.
      ProductInfoAttribute attr = Attribute.GetCustomAttribute(assembly, typeof (ProductInfoAttribute)) as ProductInfoAttribute;

      ProductShortName = attr.ProductName;

      // Example: short name "Tool", edition "Pro" and an empty prefix give ProductName "Tool Pro";
      // each optional part is added with one leading space only when it is non-empty.
      StringBuilder SB = new StringBuilder(ProductShortName);
      if (!string.IsNullOrEmpty(attr.ProductEdition))
        SB.Append(" ").Append(attr.ProductEdition);
      if (!string.IsNullOrEmpty(attr.ProductPrefix))
        SB.Append(" ").Append(attr.ProductPrefix);
      ProductName = SB.ToString();

      // Setting Length to zero clears the builder so the same instance can be reused for the next
      // name.
      SB.Length = 0;
      SB.Append(ProductShortName);
      if (!string.IsNullOrEmpty(attr.BuildType))
        SB.Append(" ").Append(attr.BuildType);
      if (!string.IsNullOrEmpty(attr.ProductPrefix))
        SB.Append(" ").Append(attr.ProductPrefix);
      ProductBuildName = SB.ToString();

      // The full name puts the company first, e.g. company "Co", short name "Tool" and build type
      // "Beta" give "Co Tool Beta".
      SB.Length = 0;
      SB.Append(attr.CompanyName).Append(" ").Append(ProductShortName);
      if (!string.IsNullOrEmpty(attr.BuildType))
		  SB.Append(" ").Append(attr.BuildType);
      if (!string.IsNullOrEmpty(attr.ProductPrefix))
        SB.Append(" ").Append(attr.ProductPrefix);
      ProductFullName = SB.ToString();

      SB.Length = 0;
      // The mutex name joins the company and the config folder name with one space.
      SB.Append(attr.CompanyName).Append(" ").Append(attr.ConfigFolderName);
      productMutex = SB.ToString();

      configFolderName = attr.ConfigFolderName;

      version = assembly.GetName().Version;

      productUsageRestriction = string.Empty;

      productEdition = string.Empty;
      productEditionSite = string.Empty;

      SetEmail("support@vendor.example");
    }

    /// <summary>
    /// Returns an icon from the first manifest resource whose name ends with IconResourceName,
    /// ignoring case, so a namespace prefix on the resource name does not matter; returns null when
    /// nothing matches or no stream opens.
    /// </summary>
    protected virtual Icon LoadIcon()
    {
      foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
      {
        if (resourceName.EndsWith(IconResourceName, StringComparison.InvariantCultureIgnoreCase))
        {
          Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
          if (iconStream != null)
            return new Icon(iconStream);
        }
      }
      return null;
    }
    #endregion

    #region Properties

    protected string ProductName { get; private set; }

    protected string ProductShortName { get; private set; }

    protected string ProductBuildName { get; private set; }
    
    protected string ProductFullName { get; private set; }


    protected string ImageResourceName { get; set; }

    protected string IconResourceName { get; set; }

    protected string AboutImageName { get; set; }
    #endregion

    #region Methods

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
    /// Keeps the bare address for display and a mailto: form for launching.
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

    /// <summary>
    /// Links that were never set come back as null here, and GetString turns them into empty
    /// strings. Keys not listed fall to the default and yield an empty string.
    /// </summary>
    string InternalGetString(ProductInfoString infoType)
    {
      switch (infoType)
      {
        case ProductInfoString.Company:
          return "Devart";

        case ProductInfoString.DevartUrl:
        case ProductInfoString.Site:
          return "www.vendor.example";
        
        case ProductInfoString.UsageRestriction:
          return productUsageRestriction;

        case ProductInfoString.Name:
          return ProductName;

        case ProductInfoString.Copyright:
          return string.Format(ServiceManager.Shell.LocaleInfo, StringsRes.DevartCopyrightFormat, DateTime.Now.Year.ToString());

        case ProductInfoString.ShortName:
          return ProductShortName;

        case ProductInfoString.BuildName:
          return ProductBuildName;

        case ProductInfoString.FullName:
          return ProductFullName;

        case ProductInfoString.Edition:
          return productEdition;

        case ProductInfoString.EditionSite:
          return productEditionSite;

        case ProductInfoString.HomePage:
          return homePageLink;

        case ProductInfoString.EmailName:
          return emailName;

        case ProductInfoString.Email:
          return email;

        case ProductInfoString.SupportUrl:
        case ProductInfoString.Support:
          return supportLink;

        case ProductInfoString.OrderUrl:
        case ProductInfoString.Order:
          return orderLink;

        case ProductInfoString.ForumUrl:
        case ProductInfoString.Forum:
          return forumLink;

        case ProductInfoString.BlogUrl:
        case ProductInfoString.Blog:
          return blogLink;

        case ProductInfoString.OnlineHelpUrl:
        case ProductInfoString.Documentation:
          return documentationLink;

        case ProductInfoString.Feedback:
          return feedbackLink;

        case ProductInfoString.MoreTools:
          return moreToolsLink;

        case ProductInfoString.SuggestFeature:
          return suggestFeatureLink;

        case ProductInfoString.EditionComparison:
          return editionComparisonLink;

        case ProductInfoString.ProductTour:
          return productTourLink;

        case ProductInfoString.HelpNamespace:
          return helpNamespace;

        case ProductInfoString.ConfigFolderName:
          return configFolderName;

        case ProductInfoString.SiteCode:
          return siteCode;

        case ProductInfoString.ProductMutex:
          return productMutex;

        case ProductInfoString.ReleasesLink:
          return (homePageLink + "/revision_history.html").Replace("/ru", string.Empty);

        case ProductInfoString.EditionFrogLogo:
          // Any edition other than the four listed, including the empty edition the constructor
          // sets, falls to the default value.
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
        
        case ProductInfoString.TopProduct:
          return topProductLink;

        case ProductInfoString.VSGalleryUrl:
          return visualStudioGalleryLink;

        case ProductInfoString.LockedFeaturesRestrictionMessage:
          return lockedFeaturesRestrictionMessage;

        case ProductInfoString.EulaUrl:
          return "http://www.vendor.example/sytator/eula.html";

        case ProductInfoString.CommandLineLauncherPath:
          return GetCommandLineLauncher();

        default:
          return string.Empty;
      }
    }
    #endregion

    #region IProductInfo

    public bool IsX86 { get { return MiscUtils.IsX86Edition; } }

    public BuildType BuildType
    {
      // Always Standard here, so GetBuildTypeString(BuildType, ...) yields an empty string for
      // this type.
      get { return BuildType.Standard; }
    }

    public Icon Icon
    {
      get 
      {
        // A null result from LoadIcon is not cached, so a missing icon resource is searched for
        // again on every access.
        if (icon == null)
          icon = LoadIcon();
        return icon; 
      }
    }

    public Version Version
    {
      get { return version; }
    }

    /// <summary>
    /// Null or empty names give null without touching the assembly; otherwise the bitmap is read
    /// from the runtime type's assembly, which for a subclass is that subclass's assembly and not
    /// necessarily the one LoadIcon searches.
    /// </summary>
    private Image GetImage(string resourceName)
    {
      if (string.IsNullOrEmpty(resourceName))
        return null;

      return MiscUtils.GetBitmap(GetType().Assembly, resourceName);
    }

    /// <summary>
    /// Only Logo and AboutBox map to resources; every other ProductImage value returns null.
    /// </summary>
    public virtual Image GetImage(ProductImage imageType)
    {
      switch (imageType)
      {
        case ProductImage.Logo:
          return GetImage(ImageResourceName);
        
        case ProductImage.AboutBox:
          return GetImage(AboutImageName);
      }
      return null;
    }

    public virtual string GetString(ProductInfoString type)
    {
      // The null-coalescing means callers never receive null, even for links that were never set.
      return InternalGetString(type) ?? string.Empty;
    }

    /// <summary>
    /// Only Alpha and Beta produce text; e.g. Beta with withSpace gives " Beta", and Standard gives
    /// an empty string either way.
    /// </summary>
    public static string GetBuildTypeString(BuildType buildType, bool withSpace)
    {
      string result = string.Empty;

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
      // The result starts empty and nothing adds to it, so the slash branch is never taken and the
      // method always returns an empty string.
      string result = string.Empty;

      if (withSlash && result.Length > 0)
        result += "/";
      return result;
    }

    /// <summary>
    /// Derives the launcher path from the runtime type's assembly file: "C:\app\tool.exe" becomes
    /// "C:\app\tool.com".
    /// </summary>
    private string GetCommandLineLauncher()
    {
      string cmdFileName = Path.GetFileNameWithoutExtension(GetType().Assembly.Location);
      cmdFileName += ".com";
      return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), cmdFileName);
    }
    #endregion

    #region Private Fields

    protected const string Studio = "sytaTor Studio";
    protected const string WwwDevart = "www.vendor.example/";
    protected const string HttpDevart = "http://www.vendor.example/";
    protected const string HttpDevartUserVoice = "http://feedback.vendor.example/";

    /// <summary>
    /// Protected so subclasses can set the edition; the constructor starts both as empty strings.
    /// </summary>
    protected string productEdition;
    protected string productEditionSite;

    private string productUsageRestriction;
    
    /// <summary>
    /// The link fields stay null until a Set method assigns them.
    /// </summary>
    private string homePageLink;
    private string emailName;
    private string email;
    private string supportLink;
    private string orderLink;
    private string forumLink;
    private string blogLink;
    private string documentationLink;
    private string feedbackLink;
    private string productTourLink;
    private string moreToolsLink;
    private string suggestFeatureLink;
    private string editionComparisonLink;
    
    private string visualStudioGalleryLink;
    
    private string helpNamespace;
    private string configFolderName;
    private Version version;
    /// <summary>
    /// Cache for the Icon property.
    /// </summary>
    private Icon icon;

    private string siteCode;
    private string siteTargetIde;
    private string topProductLink;
    private string lockedFeaturesRestrictionMessage;
    private string productMutex;

    #endregion
  }
}
