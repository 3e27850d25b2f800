/*
 * Holds the start-up settings for the studio shell. The constructor derives the application name,
 * registry root, config folder and version from the supplied product info, and turns the splash
 * screen on by default.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Resources;
using DevExpress.XtraBars;
using System.IO;
using System.Globalization;

namespace Devart.Shell.Studio
{
	public partial class StudioInitParameters : ShellInitParameters
	{
        public string MainFormCaption;
        public string ProductUsageRestriction;
        public SplashSettings SplashSettings = new SplashSettings();

        public string DefaultLayoutResourceName;
        public System.Reflection.Assembly DefaultLayoutResourceAssembly;
        public bool UseCommandLine = true;
        public bool OpenFilesInNewInstance;

        public StudioInitParameters(IProductInfo productInfo)
        {
            ProductInfo = productInfo;
            ApplicationName = productInfo.GetString(ProductInfoString.AppFriendlyName);
            IdeType = IdeType.VisualStudio;
		
            string companyName = productInfo.GetString(ProductInfoString.CompanyName);
			string productName = productInfo.GetString(ProductInfoString.ProductName);

            // Builds a registry path with a trailing backslash. For example, company "A" and
            // product "B" give "Software\A\B\", while the config folder becomes "A\B" through
            // Path.Combine.
            RegistryRoot = string.Format(System.Globalization.CultureInfo.CurrentCulture, @"Software\{0}\{1}\", companyName, productName);
	        ConfigFolderName = System.IO.Path.Combine(companyName, productName);

            IdeVersion = productInfo.Version;
            SplashSettings.ShowSplash = true;

            ProductUsageRestriction = productInfo.GetString(ProductInfoString.ProductUsageRestriction);
        }
	}
}
