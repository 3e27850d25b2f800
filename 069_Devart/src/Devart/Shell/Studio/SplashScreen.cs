/*
 * Shows a startup splash screen on its own STA thread and builds the splash image. GetImage loads
 * a bitmap from an assembly resource and draws the version, usage restriction, edition title,
 * Alpha/Beta marker and evaluation text onto it. Each text position left empty in the settings
 * gets a default, right-aligned 20 pixels from the image's right edge at a fixed height. These
 * positions are measured and settled before any text is drawn. GetImage returns null when the
 * resource assembly, name or stream is missing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using DevExpress.XtraSplashScreen;

using Devart.Shell.Common.Utils;

using Ionic.Zip;

namespace Devart.Shell.Studio
{
	#region SplashScreenManager
	class SplashScreenManager : DevExpress.XtraSplashScreen.SplashScreenManager
	{
		public SplashScreenManager(Type splashFormType, SplashFormProperties splashFormProperties)
			: base(splashFormType, SplashFormStartPosition.Default, Point.Empty, splashFormProperties)
		{
		}

		/// <summary>
		/// Replacing the thread manager is the only way the splash thread's apartment state can be
		/// chosen here.
		/// </summary>
		protected override DevExpress.XtraSplashScreen.ThreadManagerBase CreateThreadManager()
		{
			return new SplashScreenThreadManagerOverride(this);
		}

		class SplashScreenThreadManagerOverride : DevExpress.XtraSplashScreen.SplashScreenThreadManager
		{
			public SplashScreenThreadManagerOverride(DevExpress.XtraSplashScreen.SplashScreenManager managerCore)
				: base(managerCore)
			{
			}

			protected override void InitThread()
			{
				Thread currentThread = Thread.CurrentThread;
				// A thread's apartment state can be set only before the thread starts, so this
				// must come ahead of base.InitThread. Windows Forms controls on that thread need
				// STA.
				this.Thread.SetApartmentState(ApartmentState.STA);
				base.InitThread();
			}
		}
	}
	#endregion

	#region SplashForm
	class SplashForm : SplashScreen
	{
		public SplashForm()
		{
		}

	    public static Image GetImage(StudioInitParameters studioInitParameters)
	    {
	        // All three guards return null rather than throwing, so callers must handle a missing
	        // image.
	        if (studioInitParameters.SplashSettings.ImageResourceAssembly == null)
	        {
	            return null;
	        }
	        if (string.IsNullOrEmpty(studioInitParameters.SplashSettings.ImageResourceName))
	        {
	            return null;
	        }

	        var stream = studioInitParameters.SplashSettings.ImageResourceAssembly
	            .GetManifestResourceStream(studioInitParameters.SplashSettings.ImageResourceName);
	        if (stream == null)
	        {
	            return null;
	        }

	        // The bitmap is returned to the caller, which then owns it.
	        var splashImage = new Bitmap(stream);

	        if (splashImage == null)
        	{
        		return null;
        	}

        	PointF versionPoint = studioInitParameters.SplashSettings.VersionTextPosition;
        	PointF productPoint = studioInitParameters.SplashSettings.ProductUsageRestrictionPosition;
        	PointF localizationPoint = studioInitParameters.SplashSettings.LocalizationTextPosition;
        	PointF buildTypePoint = studioInitParameters.SplashSettings.BuildTypeTextPosition;
        	PointF miscPoint = studioInitParameters.SplashSettings.MiscTextPosition;
        	PointF clickEventPoint = studioInitParameters.SplashSettings.CloseOnInputEventTextPosition;

        	WinUtils.FixFPU();

        	Font localizationFont = VisualStyleConstants.FontUI;
        	Font buildTypeFont = new Font(localizationFont.FontFamily, 8f, FontStyle.Bold);
        	Font productTypeFont = new Font(localizationFont.FontFamily, 9f, FontStyle.Bold);

        	Version productVersion = studioInitParameters.ProductInfo.Version;
        	string productVersionText = string.Format(CultureInfo.CurrentCulture, "{0} {1}.{2}.{3}",
					ShellSR.Version,
					productVersion.Major,
					productVersion.Minor,
					productVersion.Build);
        	if (productVersion.Revision != 0)
        	{
        		productVersionText = productVersionText + "." + productVersion.Revision;
        	}

        	string buildTypeText = string.Empty;
        	if (!string.IsNullOrEmpty(studioInitParameters.ProductUsageRestriction))
        	{
        		buildTypeText = studioInitParameters.ProductUsageRestriction;
        	}

        	string titleText = studioInitParameters.SplashSettings.FormText;
        	if (string.IsNullOrEmpty(titleText))
        	{
        		// When FormText is empty, the title falls back to the product edition. " Edition"
        		// is appended unless the shell locale's two-letter language is "ru".
        		titleText = studioInitParameters.ProductInfo.GetString(ProductInfoString.ProductEdition);

        		if (!string.IsNullOrEmpty(titleText)
					&& !ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName.Equals("ru", StringComparison.InvariantCultureIgnoreCase))
        		{
        			titleText += " Edition";
        		}
        	}

        	string localizationText = string.Empty;
        	// Only Alpha and Beta builds get a marker. Any other build type leaves
        	// localizationText empty, so nothing is drawn at buildTypePoint.
        	if (studioInitParameters.ProductInfo.BuildType == BuildType.Alpha)
        	{
        		localizationText = GlossaryRes.Alpha;
        	}
        	else if (studioInitParameters.ProductInfo.BuildType == BuildType.Beta)
        	{
        		localizationText = GlossaryRes.Beta;
        	}


        	string evaluationText = string.Empty;
        	ILicenseInfo licenseInfo = studioInitParameters.ProductInfo as ILicenseInfo;
        	if (licenseInfo.EvaluationEnabled)
        	{
        		string format =
        			new StringResourceAttribute(typeof(ShellSR), "VHJpYWxEYXlz".FromBase64()).GetValue();
        		// EvaluationDaysLeft fills the resource format string.
        		evaluationText = string.Format(CultureInfo.CurrentCulture, format, licenseInfo.EvaluationDaysLeft);
        	}


        	Graphics graphics = Graphics.FromImage(splashImage);
        	SizeF textSize;
        	if (!string.IsNullOrEmpty(titleText))
        	{
        		textSize = graphics.MeasureString(titleText, productTypeFont);
        		if (localizationPoint.IsEmpty)
        		{
        			// titleText is placed at localizationPoint. For an image 500 wide and a title
        			// measuring 120, x is 500 - 120 - 20 = 360 and y is 100. The other defaults
        			// follow the same rule at y 120 for the version, 140 for evaluation and 200
        			// for the usage restriction.
        			localizationPoint = new PointF(splashImage.Width - textSize.Width - 20, 100);
        		}
        	}
        	if (!string.IsNullOrEmpty(productVersionText))
        	{
        		textSize = graphics.MeasureString(productVersionText, localizationFont);
        		if (versionPoint.IsEmpty)
        		{
        			versionPoint = new PointF(splashImage.Width - textSize.Width - 20, 120);
        		}
        	}
        	if (!string.IsNullOrEmpty(buildTypeText))
        	{
        		textSize = graphics.MeasureString(buildTypeText, localizationFont);
        		if (productPoint.IsEmpty)
        		{
        			productPoint = new PointF(splashImage.Width - textSize.Width - 20, 200);
        		}
        	}
        	if (buildTypePoint.IsEmpty)
        	{
        		// This default is set even when no Alpha or Beta text exists. It puts the marker
        		// at the image's top-left corner.
        		buildTypePoint = new PointF(8, 8);
        	}
        	if (!string.IsNullOrEmpty(evaluationText))
        	{
        		textSize = graphics.MeasureString(evaluationText, buildTypeFont);
        		if (miscPoint.IsEmpty)
        		{
        			miscPoint = new PointF(splashImage.Width - textSize.Width - 20, 140);
        		}
        	}
        	// Version text is drawn in black, the usage restriction, Alpha/Beta marker and
        	// evaluation text in red, and the title in royal blue.
        	if (!string.IsNullOrEmpty(productVersionText))
        	{
        		graphics.DrawString(productVersionText, localizationFont, Brushes.Black, versionPoint.X,
        			versionPoint.Y);
        	}
        	if (!string.IsNullOrEmpty(buildTypeText))
        	{
        		graphics.DrawString(buildTypeText, localizationFont, Brushes.Red, productPoint.X, productPoint.Y);
        	}
        	if (!string.IsNullOrEmpty(titleText))
        	{
        		graphics.DrawString(titleText, productTypeFont, Brushes.RoyalBlue, localizationPoint.X,
        			localizationPoint.Y);
        	}
        	if (!string.IsNullOrEmpty(localizationText))
        	{
        		graphics.DrawString(localizationText, buildTypeFont, Brushes.Red, buildTypePoint.X,
        			buildTypePoint.Y);
        	}
        	if (!string.IsNullOrEmpty(evaluationText))
        	{
        		graphics.DrawString(evaluationText, buildTypeFont, Brushes.Red, miscPoint.X, miscPoint.Y);
        	}
        	// Only the Graphics object and the two fonts created in this method are disposed here.
        	// localizationFont comes from VisualStyleConstants.FontUI and is left as it is.
        	graphics.Dispose();
        	buildTypeFont.Dispose();
        	productTypeFont.Dispose();
	        return splashImage;
	    }
	}
	#endregion
}
