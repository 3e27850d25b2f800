/*
 * Gathers product identity, links, images and license state for the shell behind IProductInfo and
 * ILicenseInfo. The constructor reads ProductInfoAttribute from the executing assembly and builds
 * the title, name, build name, build label and config folder names from it. Protected setters let
 * a subclass fill in links and metadata, and GetString exposes all of it through one
 * ProductInfoString switch. License data is read through from the static ProductLicense.
 * ValidateLicense then copies the licensed edition back in, which sets culture and purchase info
 * through OnEditionChanged.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.Trial;

namespace FeHu5oNhTblWR1qqeq
{
    /// <summary>
    /// LicenseManager uses this attribute to find which provider to ask when the static constructor
    /// validates the type.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(ProductLicenseProvider))]
    internal class ProductInfo : IProductInfo, ILicenseInfo
    {
        /// <summary>
        /// Written only through SetEdition, so any change also updates culture and possibly
        /// purchaseInfo.
        /// </summary>
        private string edition;
        private string purchaseInfo;
        private string productUrl;
        private string productKey;
        private string productKeyUrl;
        private string productPage;
        private string productForum;
        private string productSupport;
        private string productFeed;
        private string productContact;
        private string productOrder;
        private string productNotes;
        private string productDocs;
        private string productBugs;
        private string productWiki;
        private string productGroup;
        private string productLegal;
        /// <summary>
        /// The bare folder name from the attribute; fullConfigFolderName below is the
        /// company-qualified form.
        /// </summary>
        private string configFolderName;
        private Version version;
        /// <summary>
        /// Lazily filled by the Icon property; stays null when no matching resource exists.
        /// </summary>
        private Icon icon;
        private string productTag;
        private string productCategory;
        private string productDescription;
        private string copyright;
        /// <summary>
        /// Company name, the separator entry 5678 and the config folder name, joined in the
        /// constructor.
        /// </summary>
        private string fullConfigFolderName;
        private string productId;
        /// <summary>
        /// Derived from the edition by MapEditionName; never set on its own.
        /// </summary>
        private string culture;
        private string productName;
        private string productTitle;
        private string buildName;
        private string buildLabel;
        private string vendor;
        private string largeLogoName;
        /// <summary>
        /// Suffix that LoadIcon matches against manifest resource names, ignoring case.
        /// </summary>
        private string iconResourceSuffix;
        private string smallLogoName;

        /// <summary>
        /// Requires the executing assembly to carry a ProductInfoAttribute, because attr is
        /// dereferenced without a check. Logo names and the icon suffix are set first, so they are
        /// ready before any image or icon lookup.
        /// </summary>
        public ProductInfo()
        {
            SetLargeLogoName(StringTable.GetString(5620));
            SetIconResourceSuffix(StringTable.GetString(5638));
            SetSmallLogoName(StringTable.GetString(5656));

            Assembly assembly = Assembly.GetExecutingAssembly();
            ProductInfoAttribute attr = Attribute.GetCustomAttribute(assembly, typeof(ProductInfoAttribute)) as ProductInfoAttribute;

            // With ProductName A, ProductYear Y and separator entry s (5678), the title is A+s+Y.
            // With no year it is just A.
            SetProductTitle(string.IsNullOrEmpty(attr.ProductYear) 
                ? attr.ProductName 
                : string.Format(attr.ProductName + StringTable.GetString(5678) + attr.ProductYear));

            // Product name is the title plus edition, then prefix, each preceded by s only when
            // present. For example, edition E and prefix P give A+s+Y+s+E+s+P.
            StringBuilder sb = new StringBuilder(GetProductTitle());
            if (!string.IsNullOrEmpty(attr.ProductEdition))
            {
                sb.Append(StringTable.GetString(5678)).Append(attr.ProductEdition);
            }
            if (!string.IsNullOrEmpty(attr.ProductPrefix))
            {
                sb.Append(StringTable.GetString(5678)).Append(attr.ProductPrefix);
            }

            SetProductName(sb.ToString());
            // Truncating the builder to zero lets it be reused for the next string without
            // reallocating.
            sb.Length = 0;
            // Build name follows the same pattern as the product name but uses BuildType in place
            // of the edition.
            sb.Append(GetProductTitle());
            if (!string.IsNullOrEmpty(attr.BuildType))
            {
                sb.Append(StringTable.GetString(5678)).Append(attr.BuildType);
            }
            if (!string.IsNullOrEmpty(attr.ProductPrefix))
            {
                sb.Append(StringTable.GetString(5678)).Append(attr.ProductPrefix);
            }

            SetBuildName(sb.ToString());
            sb.Length = 0;
            // Build label is the build name pattern with the company name and s in front:
            // C+s+A+s+Y+s+B+s+P.
            sb.Append(attr.CompanyName).Append(StringTable.GetString(5678)).Append(GetProductTitle());
            if (!string.IsNullOrEmpty(attr.BuildType))
            {
                sb.Append(StringTable.GetString(5678)).Append(attr.BuildType);
            }
            if (!string.IsNullOrEmpty(attr.ProductPrefix))
            {
                sb.Append(StringTable.GetString(5678)).Append(attr.ProductPrefix);
            }

            SetBuildLabel(sb.ToString());
            sb.Length = 0;
            sb.Append(attr.CompanyName).Append(StringTable.GetString(5678)).Append(attr.ConfigFolderName);
            fullConfigFolderName = sb.ToString();
            configFolderName = attr.ConfigFolderName;
            // The version comes from the assembly name, not from the attribute. SetVersion can
            // override it later.
            version = assembly.GetName().Version;

            // Starts empty. Only OnEditionChanged replaces it, and only for the edition in entry
            // 5770.
            purchaseInfo = string.Empty;
            // Goes through SetProductKey so productKeyUrl is derived from the initial key as well.
            SetProductKey(StringTable.GetString(5684));
        }

        /// <summary>
        /// Runs once before the first instance or static member is used. If LicenseManager.Validate
        /// throws a LicenseException, later uses of the type fail with TypeInitializationException.
        /// </summary>
        static ProductInfo()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(ProductInfo));
        }

        protected string GetCulture()
        {
            return culture;
        }

        private void SetCulture(string value)
        {
            culture = value;
        }

        protected string GetEdition()
        {
            return edition;
        }

        /// <summary>
        /// OnEditionChanged fires only when the value actually changes. A repeat call with the same
        /// edition leaves culture and purchaseInfo untouched. The field is assigned before the
        /// mapping runs, so if MapEditionName throws, edition holds the new value while culture
        /// keeps the old one.
        /// </summary>
        protected void SetEdition(string value)
        {
            if (edition != value)
            {
                edition = value;
                OnEditionChanged(edition);
            }
        }

        /// <summary>
        /// Scans manifest resources in order and returns an icon from the first resource whose name
        /// ends with the suffix, compared without case. It returns null when nothing matches or the
        /// stream is null.
        /// </summary>
        protected virtual Icon LoadIcon()
        {
            foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (resourceName.EndsWith(GetIconResourceSuffix(), StringComparison.InvariantCultureIgnoreCase))
                {
                    var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                    if (stream != null)
                    {
                        return new Icon(stream);
                    }
                }
            }
            return null;
        }

        protected string GetProductName()
        {
            return productName;
        }

        private void SetProductName(string value)
        {
            productName = value;
        }

        protected string GetProductTitle()
        {
            return productTitle;
        }

        private void SetProductTitle(string value)
        {
            productTitle = value;
        }

        protected string GetBuildName()
        {
            return buildName;
        }

        private void SetBuildName(string value)
        {
            buildName = value;
        }

        protected string GetBuildLabel()
        {
            return buildLabel;
        }

        private void SetBuildLabel(string value)
        {
            buildLabel = value;
        }

        protected string GetVendor()
        {
            return vendor;
        }

        protected void SetVendor(string value)
        {
            vendor = value;
        }

        protected string GetLargeLogoName()
        {
            return largeLogoName;
        }

        protected void SetLargeLogoName(string value)
        {
            largeLogoName = value;
        }

        protected string GetIconResourceSuffix()
        {
            return iconResourceSuffix;
        }

        protected void SetIconResourceSuffix(string value)
        {
            iconResourceSuffix = value;
        }

        protected string GetSmallLogoName()
        {
            return smallLogoName;
        }

        protected void SetSmallLogoName(string value)
        {
            smallLogoName = value;
        }

        protected void SetVersion(Version value)
        {
            version = value;
        }

        /// <summary>
        /// Prefixes entry 5724 unless the value already starts with it, so values with and without
        /// the prefix give the same stored URL. value must not be null.
        /// </summary>
        protected void SetProductUrl(string value)
        {
            if (value.StartsWith(StringTable.GetString(5724)))
            {
                productUrl = value;
                return;
            }

            productUrl = StringTable.GetString(5724) + value;
        }

        /// <summary>
        /// The key URL is always rebuilt as entry 5742 followed by the key, so the two fields stay
        /// in step.
        /// </summary>
        protected void SetProductKey(string value)
        {
            productKey = value;
            productKeyUrl = StringTable.GetString(5742) + value;
        }

        /// <summary>
        /// Same prefix rule as SetProductUrl.
        /// </summary>
        protected void SetProductPage(string value)
        {
            if (value.StartsWith(StringTable.GetString(5724)))
            {
                productPage = value;
                return;
            }

            productPage = StringTable.GetString(5724) + value;
        }

        /// <summary>
        /// Same prefix rule as SetProductUrl.
        /// </summary>
        protected void SetProductForum(string value)
        {
            if (value.StartsWith(StringTable.GetString(5724)))
            {
                productForum = value;
                return;
            }

            productForum = StringTable.GetString(5724) + value;
        }

        protected void SetProductSupport(string value)
        {
            productSupport = value;
        }

        protected void SetProductFeed(string value)
        {
            productFeed = value;
        }

        protected void SetProductContact(string value)
        {
            productContact = value;
        }

        protected void SetProductOrder(string value)
        {
            productOrder = value;
        }

        protected void SetProductNotes(string value)
        {
            productNotes = value;
        }

        protected void SetProductDocs(string value)
        {
            productDocs = value;
        }

        protected void SetProductBugs(string value)
        {
            productBugs = value;
        }

        protected void SetProductWiki(string value)
        {
            productWiki = value;
        }

        protected void SetProductLegal(string value)
        {
            productLegal = value;
        }

        protected void SetProductTag(string value)
        {
            productTag = value;
        }

        protected void SetProductCategory(string value)
        {
            productCategory = value;
        }

        protected void SetProductDescription(string value)
        {
            productDescription = value;
        }

        protected void SetCopyright(string value)
        {
            copyright = value;
        }

        protected void SetProductGroup(string value)
        {
            productGroup = value;
        }

        protected void SetProductId(string value)
        {
            productId = value;
        }

        /// <summary>
        /// Assembles entry 5778, the tag, 5808, the product id, 5814, an edition suffix, an OS
        /// suffix and 5850. The edition suffix is the lower-cased entry 5770 only when the edition
        /// equals it. The OS suffix (5760) appears only on an x86 edition hosted in Visual Studio.
        /// Both suffixes are empty otherwise.
        /// </summary>
        protected virtual string GetDownloadLinkPattern()
        {
            string osSuffix = (MiscUtils.IsX86Edition && Devart.Shell.ServiceManager.Shell.IdeType == IdeType.VisualStudio) ? StringTable.GetString(5760) : string.Empty;
            string editionSuffix = (edition == StringTable.GetString(5770)) ? StringTable.GetString(5770).ToLowerInvariant() : string.Empty;
            return StringTable.GetString(5778) + productTag + StringTable.GetString(5808) + productId + StringTable.GetString(5814) + editionSuffix + osSuffix + StringTable.GetString(5850);
        }

        public bool IsX86 { get { return MiscUtils.IsX86Edition; } }

        /// <summary>
        /// Always reports Release, independent of the BuildType in ProductInfoAttribute.
        /// </summary>
        public BuildType BuildType
        {
            get { return BuildType.Release; }
        }

        /// <summary>
        /// Caches the loaded icon. When LoadIcon returns null, nothing is cached, so every access
        /// scans the resources again.
        /// </summary>
        public Icon Icon
        {
            get
            {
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

        /// <summary>
        /// Returns null for a null or empty name without touching the assembly resources.
        /// </summary>
        private Image LoadImage(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                return null;
            }
            return MiscUtils.GetBitmap(GetType().Assembly, resourceName);
        }

        /// <summary>
        /// ProductImage.Icon maps to the large logo name and ProductImage.Logo to the small one.
        /// Any other value yields null.
        /// </summary>
        public virtual Image GetImage(ProductImage image)
        {
            switch (image)
            {
                case ProductImage.Icon:
                    return LoadImage(GetLargeLogoName());
                case ProductImage.Logo:
                    return LoadImage(GetSmallLogoName());
                default:
                    return null;
            }
        }

        /// <summary>
        /// Callers never see null: unset fields and null results from GetStringCore come back as an
        /// empty string.
        /// </summary>
        public virtual string GetString(ProductInfoString text)
        {
            return GetStringCore(text) ?? string.Empty;
        }

        /// <summary>
        /// Only Debug and Alpha produce text; every other build type gives an empty string. With
        /// space set, separator entry 5678 is put in front, but only when there is text to
        /// separate.
        /// </summary>
        public string GetBuildTypeText(BuildType bType, bool space)
        {
            string result = string.Empty;
            switch (bType)
            {
                case BuildType.Debug:
                    result = StringTable.GetString(5876);
                    break;
                case BuildType.Alpha:
                    result = StringTable.GetString(5890);
                    break;
            }

            if (space && result.Length > 0)
            {
                result = StringTable.GetString(5678) + result;
            }

            return result;
        }

        /// <summary>
        /// Opens the exe configuration next to this assembly on every call, with no caching. Text
        /// (entry 5934) is returned only when the appSettings key 5902 exists and equals entry
        /// 5920. With space set, entry 5808 is appended after a non-empty result rather than put in
        /// front.
        /// </summary>
        public string GetConfigEdition(bool space)
        {
            Configuration c = ConfigurationManager.OpenExeConfiguration(GetType().Assembly.Location);
            string az = string.Empty;
            if (c.AppSettings.Settings[StringTable.GetString(5902)] != null)
            {
                az = c.AppSettings.Settings[StringTable.GetString(5902)].Value;
            }

            var result = string.Empty;
            if (az == StringTable.GetString(5920))
            {
                result = StringTable.GetString(5934);
            }

            if (space && result.Length > 0)
            {
                result += StringTable.GetString(5808);
            }

            return result;
        }

        /// <summary>
        /// Most cases return a stored field directly. Several compose a value at call time instead:
        /// AuProduct re-reads the config file, AuCopyright formats the current year with the shell
        /// locale, and the download page and readme path are rebuilt on each call.
        /// </summary>
        private string GetStringCore(ProductInfoString text)
        {
            switch (text)
            {
                case ProductInfoString.AuProductName:
                    return StringTable.GetString(5942);
                case ProductInfoString.AuProduct:
                    // Appends GetConfigEdition(true), so the text changes with the app settings
                    // without restarting.
                    return StringTable.GetString(5958) + GetConfigEdition(true);
                case ProductInfoString.AuName:
                case ProductInfoString.AuFamily:
                    return GetProductName();
                case ProductInfoString.AuCopyright:
                    return string.Format(Devart.Shell.ServiceManager.Shell.LocaleInfo, StringsRes.DevartCopyrightFormat, DateTime.Now.Year.ToString());
                case ProductInfoString.ProductTitle:
                    return GetProductTitle();
                case ProductInfoString.BuildName:
                    return GetBuildName();
                case ProductInfoString.BuildLabel:
                    return GetBuildLabel();
                case ProductInfoString.Culture:
                    return GetCulture();
                case ProductInfoString.Edition:
                    return edition;
                case ProductInfoString.ProductUrl:
                    return productUrl;
                case ProductInfoString.ProductKey:
                    return productKey;
                case ProductInfoString.ProductKeyUrl:
                    return productKeyUrl;
                case ProductInfoString.ProductPage:
                    return productPage;
                case ProductInfoString.ProductForum:
                    return productForum;
                case ProductInfoString.ProductSupport:
                    return productSupport;
                case ProductInfoString.ProductFeed:
                    return productFeed;
                case ProductInfoString.ProductContact:
                    return productContact;
                case ProductInfoString.ProductOrder:
                    return productOrder;
                case ProductInfoString.ProductDocs:
                    return productDocs;
                case ProductInfoString.ProductBugs:
                    return productBugs;
                case ProductInfoString.ProductWiki:
                    return productWiki;
                case ProductInfoString.ProductNotes:
                    return productNotes;
                case ProductInfoString.ProductLegal:
                    return productLegal;
                case ProductInfoString.ConfigFolderName:
                    return configFolderName;
                case ProductInfoString.ProductTag:
                    return productTag;
                case ProductInfoString.ProductFullName:
                    return fullConfigFolderName;
                // Appends entry 5990 to productUrl and then removes every occurrence of entry
                // 6038. A null productUrl is treated as empty by the concatenation.
                case ProductInfoString.ProductSettingsFolderName:
                    return (productUrl + StringTable.GetString(5990)).Replace(StringTable.GetString(6038), string.Empty);
                // Same construction as ProductSettingsFolderName, using entry 6048 as the suffix.
                case ProductInfoString.ConfigCommonFolderName:
                    return (productUrl + StringTable.GetString(6048)).Replace(StringTable.GetString(6038), string.Empty);
                case ProductInfoString.ProductCategory:
                    return productCategory;
                case ProductInfoString.ProductDescription:
                    return productDescription;
                case ProductInfoString.Copyright:
                    return copyright;
                case ProductInfoString.PurchaseInfo:
                    return purchaseInfo;
                case ProductInfoString.ProductGroup:
                    return productGroup;
                case ProductInfoString.HelpLinkText:
                    return StringTable.GetString(6080);
                case ProductInfoString.ProductDownloadPage:
                    return GetDownloadLinkPattern();
                case ProductInfoString.ReadmeFileName:
                    return GetReadmeFilePath();
                // Returns the vendor field, which only SetVendor assigns.
                case ProductInfoString.ReleaseNotesFileName:
                    return GetVendor();
                // Appends entry 6174 to the contact value; a null contact gives just the suffix.
                case ProductInfoString.ProductContactUrl:
                    return productContact + StringTable.GetString(6174);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Culture is always replaced. purchaseInfo is set only for the edition in entry 5770 and
        /// is otherwise left at whatever it held before.
        /// </summary>
        private void OnEditionChanged(string value)
        {
            SetCulture(MapEditionName(value));
            if (value == StringTable.GetString(5770))
            {
                purchaseInfo = StringTable.GetString(6240);
            }
        }

        /// <summary>
        /// Compares the input, ignoring case under the invariant culture, against five table
        /// entries in order and returns the paired culture string. Any other input, null included,
        /// throws InvalidOperationException with the input appended to entry 6500. This makes
        /// SetEdition and ValidateLicense throw for an edition that is not recognised.
        /// </summary>
        public static string MapEditionName(string productName)
        {
            if (string.Equals(productName, StringTable.GetString(6334), StringComparison.InvariantCultureIgnoreCase))
            {
                return StringTable.GetString(6344);
            }
            if (string.Equals(productName, StringTable.GetString(6362), StringComparison.InvariantCultureIgnoreCase))
            {
                return StringTable.GetString(6372);
            }
            if (string.Equals(productName, StringTable.GetString(6392), StringComparison.InvariantCultureIgnoreCase))
            {
                return StringTable.GetString(6402);
            }
            if (string.Equals(productName, StringTable.GetString(6430), StringComparison.InvariantCultureIgnoreCase))
            {
                return StringTable.GetString(6440);
            }
            if (string.Equals(productName, StringTable.GetString(5770), StringComparison.InvariantCultureIgnoreCase))
            {
                return StringTable.GetString(6464);
            }
            throw new InvalidOperationException(StringTable.GetString(6500) + productName);
        }

        /// <summary>
        /// Each license property below reads straight through to the static ProductLicense on every
        /// access; this class keeps no copy.
        /// </summary>
        public string HardwareId
        {
            get { return ProductLicense.HardwareId; }
        }

        public int EvaluationCurrent
        {
            get { return ProductLicense.EvaluationCurrent; }
        }

        public int EvaluationDaysLeft
        {
            get { return ProductLicense.EvaluationDaysLeft; }
        }

        public int EvaluationDays
        {
            get { return ProductLicense.EvaluationDays; }
        }

        public bool EvaluationEnabled
        {
            get { return ProductLicense.EvaluationEnabled; }
        }

        public bool EvaluationExpired
        {
            get { return ProductLicense.EvaluationExpired; }
        }

        public ILicenseOwner Owner
        {
            get { return ProductLicense.Owner; }
        }

        public bool Licensed
        {
            get { return ProductLicense.Licensed; }
        }

        /// <summary>
        /// Validation runs first so that ProductLicense.Edition reflects its outcome before it is
        /// copied into this instance through SetEdition.
        /// </summary>
        public void ValidateLicense(bool login = true)
        {
            ProductLicense.ValidateLicense(this, login);
            SetEdition(ProductLicense.Edition);
        }

        /// <summary>
        /// Uses the assembly file name without its extension plus entry 6548, placed in the
        /// assembly's own directory. For an assembly at D/N.dll the result is D joined with N
        /// followed by that entry.
        /// </summary>
        private string GetReadmeFilePath()
        {
            string name = Path.GetFileNameWithoutExtension(GetType().Assembly.Location);
            name = name +  StringTable.GetString(6548);

            return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location),  name);
        }
    }
}
