using System;
using Devart.SytaTor;

using Language = Devart.SytaTor.Language;

namespace Devart.SytaTor
{
	/// <summary>
	/// Implements the <see cref="IProductInfo"/> interface.
	/// </summary>
	public class ProductInfo : IProductInfo
	{
		protected string applicationName;
		protected string productName;
		protected string productFullName;
		protected string webAddressName;
		protected string webAddress;
		protected string emailName;
		protected string email;
		protected string orderName;
		protected string order;
		protected string forum;
		protected string feedback;
		protected string helpNamespace;
		protected Version version;
		protected int productID;

		/// <summary>
		/// Initializes a new instance of the <see cref="ProductInfo"/> class.
		/// </summary>
		/// <remarks>
		/// Initializes the instance of the <see cref="Version"/> class with the assembly version.
		/// </remarks>
		public ProductInfo()
		{
			version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
		}

		/// <summary>
		/// Additional method for transfering data about the current application.
		/// </summary>
		/// <param name="ide">Application Identifier.</param>
		/// <param name="provider">Target DBMS provider.</param>
		protected void SetProductID(TargetIDE ide, TargetDBProvider provider)
		{
			// An unlisted IDE leaves both values at zero; QueryBuilder sets only the IDE value.
			int ideValue = 0;
			int acValue = 0;
			switch (ide)
			{
				case TargetIDE.VS8:
					ideValue = 1;
					acValue = 1;
					break;
				case TargetIDE.VS9:
					ideValue = 1;
					acValue = 2;
					break;
				case TargetIDE.BDS5:
					ideValue = 2;
					acValue = 2;
					break;
				case TargetIDE.BDS6:
					ideValue = 2;
					acValue = 3;
					break;
				case TargetIDE.QueryBuilder:
					ideValue = 3;
					break;
			}
			int buildValue = 0;
			// BuildType always returns Release here, so buildValue stays zero unless a derived
			// class changes that.
			switch (BuildType)
			{
				case BuildType.PreAlpha:
					buildValue = 1;
					break;
				case BuildType.Beta:
					buildValue = 2;
					break;
			}

			// Bit layout of the ID: bits 0-2 hold the IDE value, 3-5 the ac value, 6-8 the
			// provider, 9-10 the build value, and 11 and up the major version. For VS9, provider
			// 1, Beta, version 3: 1 | 2<<3 | 1<<6 | 2<<9 | 3<<11 = 7249. Fields are OR-ed without
			// masking, so a provider above 7 or a build value above 3 spills into the next field.
			productID = ideValue |
				acValue << 3 |
				(int)provider << 6 |
				buildValue << 9 |
				Version.Major << 11;
		}

		/// <summary>
		/// Application short name (for obtaining DisplayName for the Web Help).
		/// </summary>
		/// <remarks>
		/// The <b>ApplicationName</b> property returns the short application name, which is used to get the <b>DisplayName</b> property value for Web-based Help.
		/// </remarks>
		public string ApplicationName
		{
			get { return applicationName; }
		}

		/// <summary>
		/// Application display name.
		/// </summary>
		public string ProductName
		{
			get { return productName; }
		}

		/// <summary>
		/// Product name containing manufacturer name.
		/// </summary>
		public string ProductFullName
		{
			// A null field falls back to the company name followed by the name with build suffix,
			// such as "Devart " plus ProductNameWithSpecific.
			get { return productFullName == null ? CompanyName + " " + ProductNameWithSpecific : productFullName; }
		}

		/// <summary>
		/// Application display name and build type string (if any).
		/// </summary>
		public virtual string ProductNameWithSpecific
		{
			// Release builds add nothing; PreAlpha adds " Alpha", and Beta adds " Beta".
			get { return ProductName + GetBuildTypeString(BuildType, true); }
		}

		public virtual string ProductFolderName
		{
			get { return ProductNameWithSpecific; }
		}

		/// <summary>
		/// Application manufacturer name.
		/// </summary>
		public string CompanyName
		{
			get { return "Devart"; }
		}

		/// <summary>
		/// URL to the manufacturer support site.
		/// </summary>
		public string CompanyWebSite
		{
			// Language is always EN_US here, so the suffix is empty and the base address is
			// returned as is.
			get { return "http://www.company.example/" + GetLocalizationSuffix(Language, true); }
		}

		/// <summary>
		/// Product page URL name.
		/// </summary>
		public string WebAddressName
		{
			get { return webAddressName; }
		}

		/// <summary>
		/// Product page URL.
		/// </summary>
		public string WebAddress
		{
			get { return webAddress; }
		}


		/// <summary>
		/// Support email address name.
		/// </summary>
		public string EmailName
		{
			get { return emailName; }
		}

		/// <summary>
		/// Support email address.
		/// </summary>
		public string Email
		{
			get { return email; }
		}

		/// <summary>
		/// Name of the page that allows to order this product.
		/// </summary>
		public string OrderName
		{
			get { return orderName; }
		}

		/// <summary>
		/// URI of the page that allows to order this product.
		/// </summary>
		public string Order
		{
			get { return order; }
		}

		/// <summary>
		/// URI of the forum on the official website.
		/// </summary>
		public string Forum
		{
			get { return forum; }
		}

		/// <summary>
		/// URI of the feedback page on the official web site.
		/// </summary>
		public string Feedback
		{
			get
			{
				return feedback;
			}
		}

		/// <summary>
		/// Gets the Web-based help system namespace.
		/// </summary>
		public string HelpNamespace
		{
			get { return helpNamespace; }
		}

		/// <summary>
		/// Product build type.
		/// </summary>
		public BuildType BuildType
		{
			get
			{
				return BuildType.Release;
			}
		}

		/// <summary>
		/// Returns the application build edition.
		/// </summary>
		public string Edition
		{
			get { return "Professional"; }
		}

		/// <summary>
		/// Returns application localization name or null if english.
		/// </summary>
		public string LocalizationText
		{
			get { return null; }
		}

		/// <summary>
		/// Returns application language.
		/// </summary>
		public Language Language
		{
			get { return Language.EN_US; }
		}

		/// <summary>
		/// Gets the application icon image.
		/// </summary>
		public System.Drawing.Image Icon
		{
			get
			{

				// Each call reads the embedded resource again and returns a new image, or null
				// when the resource is absent. Disposing the returned image is the caller's
				// responsibility.
				System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				string name = "Images.App.bmp";
				System.Drawing.Image Icon = null;
				if (assembly != null && name != null)
				{
					System.IO.Stream res = null;
					try
					{
						res = assembly.GetManifestResourceStream(name);
						if (res != null)
							using (System.Drawing.Image img = System.Drawing.Image.FromStream(res))
								Icon = new System.Drawing.Bitmap(img);
					}
					finally
					{
						// The stream is closed even when image decoding throws.
						if (res != null)
							res.Close();
					}
				}
				return Icon;
			}
		}

		/// <summary>
		/// Returns assembly version.
		/// </summary>
		public Version Version
		{
			get { return version; }
		}

		/// <summary>
		/// Returns trial period in days for the current product.
		/// </summary>
		public int Trial
		{
			get { return 0; }
		}

		/// <summary>
		/// No trial period.
		/// </summary>
		/// <param name="threshold">The threshold.</param>
		public void CheckTrial(int threshold)
		{
		}

		/// <summary>
		/// Returns localized build type string.
		/// </summary>
		/// <param name="buildType">Product build type.</param>
		/// <param name="withSpace">True if leading space needed; otherwise false.</param>
		/// <returns>Returns localized build type string.</returns>
		public static string GetBuildTypeString(BuildType buildType, bool withSpace)
		{
			string s = string.Empty;
			switch (buildType)
			{
				case BuildType.PreAlpha:
					s = "Alpha";
					break;
				case BuildType.Beta:
					s = "Beta";
					break;
			}

			// The leading space is added only to a non-empty string, so Release returns an empty
			// string either way.
			if (withSpace && s.Length > 0)
				s = " " + s;

			return s;
		}

		/// <summary>
		/// Returns the web site localization suffix.
		/// </summary>
		/// <param name="lang">Product language.</param>
		/// <param name="withSlash">True if trailing slash needed; otherwise false.</param>
		/// <returns>Returns the web site localization suffix.</returns>
		public static string GetLocalizationSuffix(Language lang, bool withSlash)
		{
			string s = string.Empty;
			switch (lang)
			{
				case Language.RU_RU:
					s = "ru";
					break;
			}

			// Only RU_RU produces a suffix, "ru" or "ru/". Every other language returns an empty
			// string, so no slash is added.
			if (withSlash && s.Length > 0)
				s += "/";

			return s;
		}

		protected static object objectInstance = new object();
	}
}
