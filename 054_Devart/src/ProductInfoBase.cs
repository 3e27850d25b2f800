using System;
using System.Drawing;
using Devart.Shell;

/// <summary>
/// Product identity strings and resources come from the assembly's ProductInfoAttribute; subclasses
/// fill the rest through the Set methods.
/// </summary>
internal class ProductInfoBase : IProductInfo
{
	protected const string DefaultProductName = "sytaTor Studio";

	protected string productEdition;

	string licenseTitle;
	string website;
	string websiteURL;
	string supportEmail;
	string supportMailto;
	string productPage;
	string productPageURL;
	string store;
	string storeURL;
	string agreement;
	string privacy;
	string license;
	string purchaseURL;
	string helpURL;
	string documentation;
	string forum;
	string legalName;
	string eula;
	string productConfigFolderName;
	System.Version productVersion;
	Icon productIcon;
	Guid _productGuid;
	Guid _installationId;
	string subtitle;
	string shortName;
	string tagline;
	string lockedFeaturesRestrictionMessage;
	string productStateFileSubKey;
	string _productVersion = string.Empty;

	public ProductInfoBase() {
		SetLogoFileName("App.png");
		SetIconFileName("App.ico");
		SetAboutImageFileName("About.jpg");

		System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
		ProductInfoAttribute infoAttr = System.Attribute.GetCustomAttribute(assembly, typeof(ProductInfoAttribute)) as ProductInfoAttribute;

		// The attribute is required. If it's missing, infoAttr is null and the constructor throws.
		SetProductName(infoAttr.ProductName);

		// Full name is name, edition, prefix. Build name and company name swap edition for build
		// type. Empty parts are skipped along with their space.
		System.Text.StringBuilder sb = new System.Text.StringBuilder(ProductName);

		if (!string.IsNullOrEmpty(infoAttr.ProductEdition)) {
			sb.Append(" ").Append(infoAttr.ProductEdition);
		}

		if (!string.IsNullOrEmpty(infoAttr.ProductPrefix)) {
			sb.Append(" ").Append(infoAttr.ProductPrefix);
		}

		SetFullProductName(sb.ToString());

		sb.Length = 0;
		sb.Append(ProductName);

		if (!string.IsNullOrEmpty(infoAttr.BuildType)) {
			sb.Append(" ").Append(infoAttr.BuildType);
		}

		if (!string.IsNullOrEmpty(infoAttr.ProductPrefix)) {
			sb.Append(" ").Append(infoAttr.ProductPrefix);
		}

		SetBuildName(sb.ToString());

		sb.Length = 0;
		sb.Append(infoAttr.CompanyName).Append(" ").Append(ProductName);

		if (!string.IsNullOrEmpty(infoAttr.BuildType)) {
			sb.Append(" ").Append(infoAttr.BuildType);
		}

		if (!string.IsNullOrEmpty(infoAttr.ProductPrefix)) {
			sb.Append(" ").Append(infoAttr.ProductPrefix);
		}

		SetCompanyProductName(sb.ToString());

		sb.Length = 0;
		// The state-file subkey is the company name and the config folder name joined by a space.
		sb.Append(infoAttr.CompanyName).Append(" ").Append(infoAttr.ConfigFolderName);

		productStateFileSubKey = sb.ToString();
		productConfigFolderName = infoAttr.ConfigFolderName;
		productVersion = assembly.GetName().Version;
		productEdition = "Professional";
		SetSupportEmail("support@vendor.example");
	}

	/// <summary>
	/// The icon is the first manifest resource whose name ends with IconFileName; null when none
	/// matches.
	/// </summary>
	protected Icon LoadIcon() {
		foreach (string name in System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames()) {
			if (name.EndsWith(IconFileName)) {
				System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
				if (stream != null)
					return new Icon(stream);
			}
		}
		return null;
	}

	#region ProductInfo

	private string fullProductName;
	protected string FullProductName {
		get { return fullProductName; }
	}
	private void SetFullProductName(string value) {
		fullProductName = value;
	}

	private string productName;
	protected string ProductName {
		get { return productName; }
	}
	private void SetProductName(string value) {
		productName = value;
	}

	private string buildName;
	protected string BuildName {
		get { return buildName; }
	}
	private void SetBuildName(string value) {
		buildName = value;
	}

	private string companyProductName;
	protected string CompanyProductName {
		get { return companyProductName; }
	}
	protected void SetCompanyProductName(string value) {
		companyProductName = value;
	}

	private string logoFileName;
	protected string LogoFileName {
		get { return logoFileName; }
	}
	protected void SetLogoFileName(string value) {
		logoFileName = value;
	}

	private string iconFile;
	protected string IconFileName {
		get { return iconFile; }
	}
	protected void SetIconFileName(string value) {
		iconFile = value;
	}

	private string aboutImage;
	protected string AboutImageFileName {
		get { return aboutImage; }
	}
	protected void SetAboutImageFileName(string value) {
		aboutImage = value;
	}
	#endregion

	protected void SetVersion(System.Version value) {
		productVersion = value;
	}

	protected void SetWebsite(string value) {
		website = value;
		if (value.StartsWith("http://")) {
			websiteURL = value;
		} else {
			websiteURL = "http://" + value;
		}
	}

	protected void SetSupportEmail(string value) {
		supportEmail = value;
		supportMailto = "mailto:" + value;
	}

	protected void SetProductPage(string value) {
		productPage = value;
		if (value.StartsWith("http://")) {
			productPageURL = value;
		} else {
			productPageURL = "http://" + value;
		}
	}

	protected void SetStore(string value) {
		store = value;
		if (value.StartsWith("http://")) {
			storeURL = value;
		} else {
			storeURL = "http://" + value;
		}
	}

	protected void SetAgreement(string value) {
		agreement = value;
	}

	protected void SetPrivacy(string value) {
		privacy = value;
	}

	protected void SetLicense(string value) {
		license = value;
	}

	protected void SetPurchaseUrl(string value) {
		purchaseURL = value;
	}

	protected void SetHelpUrl(string value) {
		helpURL = value;
	}

	protected void SetDocumentation(string value) {
		documentation = value;
	}

	protected void SetForum(string value) {
		forum = value;
	}

	protected void SetEula(string value) {
		eula = value;
	}

	protected void SetSubtitle(string value) {
		subtitle = value;
	}

	protected void SetShortName(string value) {
		shortName = value;
	}

	protected void SetTagline(string value) {
		tagline = value;
	}

	[Obsolete("Use SetLockedFeaturesRestrictionMessage")]
	protected void SetRestrictionMessage(string value) {
		SetLockedFeaturesRestrictionMessage(value);
	}

	protected void SetLockedFeaturesRestrictionMessage(string value) {
		lockedFeaturesRestrictionMessage = value;
	}

	/// <summary>
	/// sassiGuid is stored as the installation id.
	/// </summary>
	protected void SetProductGuids(Guid productGuid, Guid sassiGuid, string productVersion) {
		_productGuid = productGuid;
		_installationId = sassiGuid;
		_productVersion = productVersion;
	}

	protected void SetLegalName(string value) {
		legalName = value;
	}

	private string GetProductInfoString(ProductInfoString type) {
		switch (type) {
			case ProductInfoString.CompanyName: return "Devart";
			case ProductInfoString.VendorUrl: return "www.vendor.example";
			case ProductInfoString.ProductNameTree: return FullProductName;
			case ProductInfoString.ProductNameFull: return ProductName;
			case ProductInfoString.ProductNameShort: return BuildName;
			case ProductInfoString.Copyright: return CompanyProductName;
			case ProductInfoString.ProductEdition: return productEdition;
			case ProductInfoString.Onlinepage: return website;
			case ProductInfoString.OnlinepageUrl: return websiteURL;
			case ProductInfoString.Email: return supportEmail;
			case ProductInfoString.Support: return supportMailto;
			case ProductInfoString.ProductPage: return productPage;
			case ProductInfoString.ProductUrl: return productPageURL;
			case ProductInfoString.Purchase: return store;
			case ProductInfoString.PurchaseUrl: return storeURL;
			case ProductInfoString.LicenseAgreement: return agreement;
			case ProductInfoString.PrivacyPolicy: return privacy;
			case ProductInfoString.LicenseInfo: return license;
			case ProductInfoString.OrderUrl: return purchaseURL;
			case ProductInfoString.SupportUrl: return helpURL;
			case ProductInfoString.OnlineDocumentationUrl: return documentation;
			case ProductInfoString.ForumUrl: return forum;
			case ProductInfoString.Eula: return eula;
			case ProductInfoString.ProductConfigFolderName: return productConfigFolderName;
			case ProductInfoString.Subtitle: return subtitle;
			case ProductInfoString.ProductStateFileSubKey: return productStateFileSubKey;
			// Any edition outside the four listed falls back to "Russian".
			case ProductInfoString.LicenseVersion:
				switch (productEdition) {
					case "Express":
						return "Express";
					case "Professional":
						return "Professional";
					case "Standard":
						return "Standard";
					case "Data":
						return "Data";
					default:
						return "Russian";
				}
			case ProductInfoString.ShortName: return shortName;
			case ProductInfoString.Tagline: return tagline;
			case ProductInfoString.LockedFeaturesRestrictionMessage: return lockedFeaturesRestrictionMessage;
			case ProductInfoString.LicenseTitle: return licenseTitle;
			case ProductInfoString.LegalName: return legalName;
			default: return string.Empty;
		}
	}

	#region IProductInfo Members

	public BuildType BuildType {
		get {
			return BuildType.Release;
		}
	}

	/// <summary>
	/// The icon loads lazily. A null result is retried on every access.
	/// </summary>
	public Icon Icon {
		get {
			if (productIcon == null)
				productIcon = LoadIcon();
			return productIcon;
		}
	}

	public System.Version Version {
		get {
			return productVersion;
		}
	}

	public bool IsX86 {
		get {
			return true;
		}
	}

	private Image GetImageFromResource(string path) {
		if (string.IsNullOrEmpty(path)) {
			return null;
		} else {
			return Devart.Shell.Utils.MiscUtils.GetBitmap(this.GetType().Assembly, path);
		}
	}

	public Image GetImage(ProductImage imageType) {
		switch (imageType) {
			case ProductImage.Logo:
				return GetImageFromResource(LogoFileName);
			case ProductImage.AboutImage:
				return GetImageFromResource(AboutImageFileName);
			default:
				return null;
		}
	}

	/// <summary>
	/// Null strings are normalized to empty, so callers never get null.
	/// </summary>
	public virtual string GetString(ProductInfoString type) {
		return GetProductInfoString(type) ?? string.Empty;
	}

	#endregion

	#region Public Helpers
	/// <summary>
	/// Only Alpha and Beta produce a suffix. With prefix set it gains a leading space, for example
	/// " Beta".
	/// </summary>
	public static string BuildTypeSuffix(BuildType buildType, bool prefix) {
		string buildTypeSuffix = string.Empty;
		switch (buildType) {
			case BuildType.Alpha:
				buildTypeSuffix = "Alpha";
				break;
			case BuildType.Beta:
				buildTypeSuffix = "Beta";
				break;
		}
		if (prefix && buildTypeSuffix.Length > 0) {
			buildTypeSuffix = " " + buildTypeSuffix;
		}
		return buildTypeSuffix;
	}

	/// <summary>
	/// The suffix starts empty, so the append branch never runs and the result is always empty.
	/// </summary>
	public static string Separator(bool prefix) {
		string productVersionSuffix = string.Empty;
		if (prefix && productVersionSuffix.Length > 0) {
			productVersionSuffix += "/";
		}
		return productVersionSuffix;
	}

	#endregion
}
