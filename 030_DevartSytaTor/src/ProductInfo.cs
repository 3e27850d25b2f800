/*
 * Supplies the product's names, links, version, icon and images to the shell through IProductInfo.
 * The constructor builds the name variants from ProductInfoAttribute and fills defaults.
 * Subclasses then call the protected Set* methods from their own constructors to add links and
 * messages. GetString answers each ProductInfoString key through one switch over these fields and
 * turns any unset, null field into an empty string. The icon is loaded on first access and kept.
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
	internal class ProductInfo : IProductInfo
	{
		public ProductInfo()
		{
			ImageResourceName = "App.png";
			IconResourceName = "App.ico";
			AboutImageName = "About.jpg";

			Assembly assembly = Assembly.GetExecutingAssembly();
			// GetExecutingAssembly yields the assembly that contains this class, so the attribute
			// is read from there even when a subclass is declared elsewhere.
			ProductInfoAttribute attribute = Attribute.GetCustomAttribute(assembly, typeof(ProductInfoAttribute)) as ProductInfoAttribute;
			ProductShortName = attribute.ProductName;

			// Empty parts are skipped together with their separating space: short name "X",
			// edition "Pro" and no prefix give "X Pro".
			StringBuilder sb = new StringBuilder(ProductShortName);
			if (!String.IsNullOrEmpty(attribute.ProductEdition))
				sb.Append(" ").Append(attribute.ProductEdition);
			if (!String.IsNullOrEmpty(attribute.ProductPrefix))
				sb.Append(" ").Append(attribute.ProductPrefix);
			ProductName = sb.ToString();

			// The builder is reused, and setting Length to 0 clears it. The build and full names
			// use BuildType where ProductName uses the edition, and the full name is also led by
			// the company name.
			sb.Length = 0;
			sb.Append(ProductShortName);
			if (!String.IsNullOrEmpty(attribute.BuildType))
				sb.Append(" ").Append(attribute.BuildType);
			if (!String.IsNullOrEmpty(attribute.ProductPrefix))
				sb.Append(" ").Append(attribute.ProductPrefix);
			ProductBuildName = sb.ToString();

			sb.Length = 0;
			sb.Append(attribute.CompanyName);
			sb.Append(" ");
			sb.Append(ProductShortName);
			if (!String.IsNullOrEmpty(attribute.BuildType))
				sb.Append(" ").Append(attribute.BuildType);
			if (!String.IsNullOrEmpty(attribute.ProductPrefix))
				sb.Append(" ").Append(attribute.ProductPrefix);
			ProductFullName = sb.ToString();

			sb.Length = 0;
			sb.Append(attribute.CompanyName);
			sb.Append(" " + attribute.ConfigFolderName);
			// The company name and the config folder name, joined by a space, are what GetString
			// returns for ProductGlobalMutexString.
			productMutex = sb.ToString();

			configFolderName = attribute.ConfigFolderName;

			version = assembly.GetName().Version;
			// These start empty rather than null; the link fields stay null until a setter runs,
			// and GetString maps that null to an empty string.
			productUsageRestriction = string.Empty;
			productEdition = String.Empty;
			productEditionSite = String.Empty;
			SetEmail("support@vendor.example");
		}

		/// <summary>
		/// Manifest resource names carry a namespace prefix, so the icon is found by a
		/// case-insensitive suffix match on IconResourceName, and the first match with a stream
		/// wins. This searches the assembly containing this class, whereas GetImage uses the
		/// assembly of the runtime type.
		/// </summary>
		protected virtual Icon LoadIcon()
		{
			foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
				if (resourceName.EndsWith(IconResourceName, StringComparison.InvariantCultureIgnoreCase))
				{
					Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
					if (stream != null)
						return new Icon(stream);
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

		protected void SetForumLink(string address) { forumLink = address; }

		protected void SetBlogLink(string address) { blogLink = address; }

		protected void SetDocumentationLink(string address) { documentationLink = address; }

		protected void SetFeedbackLink(string address) { feedbackLink = address; }

		protected void SetProductTourLink(string address) { productTourLink = address; }

		protected void SetMoreToolsLink(string address) { moreToolsLink = address; }

		protected void SetSuggestFeatureLink(string address) { suggestFeatureLink = address; }

		protected void SetEditionComparisonLink(string address) { editionComparisonLink = address; }

		protected void SetHelpNamespace(string helpNS) { helpNamespace = helpNS; }

		protected void SetSiteCode(string siteCode) { this.siteCode = siteCode; }

		protected void SetSiteTargetIde(string siteTargetIde) { this.siteTargetIde = siteTargetIde; }

		protected void SetTopProductLink(string topProductLink) { this.topProductLink = topProductLink; }

		[Obsolete("Use SetLockedFeaturesRestrictionMessage")]
		protected void SetRestrictionMessage(string message)
		{
			SetLockedFeaturesRestrictionMessage(message);
		}

		protected void SetLockedFeaturesRestrictionMessage(string message) { lockedFeaturesRestrictionMessage = message; }

		protected void SetVisualStudioGalleryLink(string url) { visualStudioGalleryLink = url; }

		/// <summary>
		/// Returns the raw field for each key, which may be null; GetString is where null becomes
		/// an empty string.
		/// </summary>
		private string InternalGetString(ProductInfoString infoType)
		{
			switch (infoType)
			{
				case ProductInfoString.CompanyName:
					return "Example Vendor";
				case ProductInfoString.CompanyUrl:
					return "www.vendor.example";
				case ProductInfoString.ProductName:
					return ProductName;
				case ProductInfoString.ProductShortName:
					return ProductShortName;
				case ProductInfoString.ProductBuildName:
					return ProductBuildName;
				case ProductInfoString.ProductFullName:
					return ProductFullName;
				case ProductInfoString.ProductEdition:
					return productEdition;
				case ProductInfoString.ProductEditionSite:
					return productEditionSite;
				case ProductInfoString.ProductUsageRestriction:
					return productUsageRestriction;
				case ProductInfoString.RestrictionMessage:
					return lockedFeaturesRestrictionMessage;
				case ProductInfoString.Copyright:
					// Built anew on each call from the current year and the shell's locale.
					return String.Format(ServiceManager.Shell.LocaleInfo, StringsRes.DevartCopyrightFormat, DateTime.Now.Year.ToString());
				case ProductInfoString.HomePageLink:
					return homePageLink;
				case ProductInfoString.EmailName:
					return emailName;
				case ProductInfoString.Email:
					return email;
				case ProductInfoString.ProductSupport:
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
				case ProductInfoString.ProductTour:
					return productTourLink;
				case ProductInfoString.EditionComparisonLink:
					return editionComparisonLink;
				case ProductInfoString.MoreToolsLink:
					return moreToolsLink;
				case ProductInfoString.SuggestFeatureLink:
					return suggestFeatureLink;
				case ProductInfoString.VisualStudioGalleryLink:
					return visualStudioGalleryLink;
				case ProductInfoString.HelpNamespace:
					return helpNamespace;
				case ProductInfoString.ConfigFolderName:
					return configFolderName;
				case ProductInfoString.SiteCode:
					return siteCode;
				case ProductInfoString.SiteTargetIde:
					return siteTargetIde;
				case ProductInfoString.ProductGlobalMutexString:
					return productMutex;
				case ProductInfoString.ProductEditionName:
					// Only the four listed edition strings map to a name; any other value,
					// including the empty default set in the constructor, yields an empty string.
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
							return String.Empty;
					}
				case ProductInfoString.TopProductLink:
					return topProductLink;
				case ProductInfoString.WhatsNewLink:
					return (homePageLink + "/revision_history.html").Replace("/ru", String.Empty);
				case ProductInfoString.LicenseAgreementLink:
					return "http://www.vendor.example/sytator/eula.html";
				case ProductInfoString.CommandLineLauncher:
					return GetCommandLineLauncher();
				// This key falls through to the default, so its text is empty while the BuildType
				// property reports Retail.
				case ProductInfoString.BuildType:
				default:
					return String.Empty;
			}
		}

		#region IProductInformation Members

		public BuildType BuildType
		{
			get { return BuildType.Retail; }
		}

		public Icon Icon
		{
			get
			{
				// A null from LoadIcon is not kept, so the resource search repeats on the next
				// access.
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
		/// An empty or null name returns null without touching the assembly.
		/// </summary>
		private Image GetImage(string resourceName)
		{
			if (String.IsNullOrEmpty(resourceName))
				return null;
			return MiscUtils.GetBitmap(this.GetType().Assembly, resourceName);
		}

		public virtual Image GetImage(ProductImage imageType)
		{
			switch (imageType)
			{
				case ProductImage.ProductLogo: return GetImage(ImageResourceName);
				case ProductImage.AboutImage: return GetImage(AboutImageName);
				default: return null;
			}
		}

		public virtual string GetString(ProductInfoString type)
		{
			return InternalGetString(type) ?? String.Empty;
		}

		#endregion

		/// <summary>
		/// Only Alpha and Beta produce text, and withSpace adds a leading space only when there is
		/// text: (Beta, true) gives " Beta", (Retail, true) gives "".
		/// </summary>
		public static string GetBuildTypeString(BuildType buildType, bool withSpace)
		{
			String typeString = String.Empty;
			switch (buildType)
			{
				case BuildType.Alpha:
					typeString = "Alpha";
					break;
				case BuildType.Beta:
					typeString = "Beta";
					break;
				case BuildType.Retail:
				default:
					break;
			}

			if (withSpace && typeString.Length > 0)
				typeString = " " + typeString;
			return typeString;
		}

		/// <summary>
		/// localizationSuffix starts empty, so the length test fails and the result is an empty
		/// string for either argument.
		/// </summary>
		public static string GetLocalizationSuffix(bool withSlash)
		{
			String localizationSuffix = String.Empty;

			if (withSlash && localizationSuffix.Length > 0)
				localizationSuffix += "/";
			return localizationSuffix;
		}

		/// <summary>
		/// Keeps the folder and base name of the assembly file and swaps its extension:
		/// folder/tool.exe gives folder/tool.com.
		/// </summary>
		private string GetCommandLineLauncher()
		{
			string cmlFileName = Path.GetFileNameWithoutExtension(GetType().Assembly.Location);
			cmlFileName += ".com";

			return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), cmlFileName);
		}

		#region Const

		protected const string Studio = "sytaTor Studio";
		protected const string WwwDevart = "www.vendor.example/";
		protected const string HttpDevart = "http://www.vendor.example/";
		protected const string HttpDevartUserVoice = "http://feedback.vendor.example/";

		#endregion

		#region Fields

		/// <summary>
		/// Protected so a subclass can set the edition, which is what ProductEdition and
		/// ProductEditionName report.
		/// </summary>
		protected string productEdition;
		protected string productEditionSite;
		private string productUsageRestriction;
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
		private Icon icon;
		private string siteCode;
		private string siteTargetIde;
		private string topProductLink;
		private string lockedFeaturesRestrictionMessage;
		private string productMutex;

		#endregion
	}
}
