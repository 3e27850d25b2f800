/*
 * Builds the splash bitmap and runs the splash screen through a customized DevExpress manager.
 * CreateSplashImage loads an image from a manifest resource named in the init parameters. It then
 * measures and draws the product name, version, usage restriction, build type and evaluation text
 * onto the image and returns it, or returns null when the resource is not configured or not found.
 * SplashManager starts the splash form at the default position and substitutes a thread manager
 * that sets the splash thread to single-threaded apartment before the base initializes it.
 */
namespace fE2I
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using Devart.Shell;
    using Devart.Shell.Common.Utils;
    using DevExpress.XtraSplashScreen;

    sealed class SplashForm : SplashScreen
    {
        public SplashForm()
        {
        }

        /// <summary>
        /// Returns null if the assembly, the resource name or the resource stream is missing. The
        /// bitmap that is returned is not disposed here.
        /// </summary>
        public static Image CreateSplashImage(Devart.Shell.Studio.StudioInitParameters initializationParameters)
        {
            System.Reflection.Assembly resourcesAssembly = initializationParameters.SplashSettings.ImageResourceAssembly;
            if (resourcesAssembly == null) return null;

            if (string.IsNullOrEmpty(initializationParameters.SplashSettings.ImageResourceName))
                return null;

            var splashStream = resourcesAssembly.GetManifestResourceStream(initializationParameters.SplashSettings.ImageResourceName);
            if (splashStream == null) { return null; }
            var splash = new Bitmap(splashStream);
            if ((splash == null))
                return null;
            // A position taken from the settings is used as given unless it is empty, and empty
            // positions are computed further down.
            var versionTextPosition = initializationParameters.SplashSettings.VersionTextPosition;
            var restrictionTextPosition = initializationParameters.SplashSettings.ProductUsageRestrictionPosition;
            var localizationTextPosition = initializationParameters.SplashSettings.LocalizationTextPosition;
            var buildTypeTextPosition = initializationParameters.SplashSettings.BuildTypeTextPosition;
            var evalTextPosition = initializationParameters.SplashSettings.MiscTextPosition;
            var keyboardTextPosition = initializationParameters.SplashSettings.CloseOnInputEventTextPosition;
            WinUtils.FixFPU();
            var versionFont = VisualStyleConstants.FontUI;
            var evalFont = new Font(versionFont.FontFamily, 8, FontStyle.Bold);
            var localizationFont = new Font(versionFont.FontFamily, 9, FontStyle.Bold);

            var productVersion = initializationParameters.ProductInfo.Version;
            var productVersionText = string.Format(CultureInfo.CurrentCulture, "{0} {1}.{2}.{3}", ShellSR.Version, productVersion.Major, productVersion.Minor, productVersion.Build);
            if (productVersion.Revision != 0)
                productVersionText += "." + productVersion.Revision;
            var usageRestriction = string.Empty;
            if (!string.IsNullOrEmpty(initializationParameters.ProductUsageRestriction))
                usageRestriction = initializationParameters.ProductUsageRestriction;

            var productName = initializationParameters.SplashSettings.FormText;
            // When the splash settings give no FormText, the product info's form text is used
            // instead. " Edition" is appended to it unless the shell locale's two-letter language
            // is "ru", compared case-insensitively.
            if (string.IsNullOrEmpty(productName))
            {
                productName = initializationParameters.ProductInfo.GetString(ProductInfoString.FormText);
                if (!string.IsNullOrEmpty(productName) && !Devart.Shell.ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName.Equals("ru", StringComparison.InvariantCultureIgnoreCase))
                    productName += " Edition";
            }

            var buildType = string.Empty;
            // Only Alpha and Beta builds get a label, so every other build type draws no build
            // text.
            if (initializationParameters.ProductInfo.BuildType == BuildType.Alpha)
                buildType = GlossaryRes.Alpha;
            else if (initializationParameters.ProductInfo.BuildType == BuildType.Beta)
                buildType = GlossaryRes.Beta;

            var evaluation = string.Empty;
            var licenseInfo = initializationParameters.ProductInfo as ILicenseInfo;

            // The evaluation text is produced only when evaluation is enabled, by formatting a
            // resource string with the number of days left.
            if (licenseInfo.EvaluationEnabled)
            {
                var trialDaysMessage = new StringResourceAttribute(typeof(ShellSR), MiscUtils.FromBase64("VHJpYWxEYXlz")).GetValue();
                evaluation = string.Format(CultureInfo.CurrentCulture, trialDaysMessage, licenseInfo.EvaluationDaysLeft);
            }

            var splashGraphicsProvider = Graphics.FromImage(splash);

            SizeF stringSize;
            // Each default position right-aligns its text 20 pixels from the image's right edge on
            // a fixed row: 100 for the name, 120 for the version, 140 for evaluation and 200 for
            // the restriction. For example, a 500-wide image and a 180-wide string give X = 300.
            if (!string.IsNullOrEmpty(productName))
            {
                stringSize = splashGraphicsProvider.MeasureString(productName, localizationFont);
                if (localizationTextPosition.IsEmpty)
                {
                    localizationTextPosition = new PointF(splash.Width - stringSize.Width - 20, 100);
                }
            }

            if (!string.IsNullOrEmpty(productVersionText))
            {
                stringSize = splashGraphicsProvider.MeasureString(productVersionText, versionFont);
                if (versionTextPosition.IsEmpty)
                {
                    versionTextPosition = new PointF(splash.Width - stringSize.Width - 20, 120);
                }
            }

            if (!string.IsNullOrEmpty(usageRestriction))
            {
                stringSize = splashGraphicsProvider.MeasureString(usageRestriction, versionFont);
                if (restrictionTextPosition.IsEmpty)
                {
                    restrictionTextPosition = new PointF(splash.Width - stringSize.Width - 20, 200);
                }
            }

            // The build type label defaults to the top-left corner at (8, 8), whether or not any
            // build text exists.
            if (buildTypeTextPosition.IsEmpty)
            {
                buildTypeTextPosition = new PointF(8, 8);
            }

            if (!string.IsNullOrEmpty(evaluation))
            {
                stringSize = splashGraphicsProvider.MeasureString(evaluation, evalFont);
                if (evalTextPosition.IsEmpty)
                {
                    evalTextPosition = new PointF(splash.Width - stringSize.Width - 20, 140);
                }
            }


            // All measuring happens before any drawing. Text is drawn in the order version,
            // restriction, product name, build type, evaluation; restriction, build type and
            // evaluation are drawn in red.
            if (!string.IsNullOrEmpty(productVersionText))
            {
                splashGraphicsProvider.DrawString(productVersionText, versionFont, Brushes.Black, versionTextPosition.X, versionTextPosition.Y);
            }

            if (!string.IsNullOrEmpty(usageRestriction))
            {
                splashGraphicsProvider.DrawString(usageRestriction, versionFont, Brushes.Red, restrictionTextPosition.X, restrictionTextPosition.Y);
            }

            if (!string.IsNullOrEmpty(productName))
            {
                splashGraphicsProvider.DrawString(productName, localizationFont, Brushes.RoyalBlue, localizationTextPosition.X, localizationTextPosition.Y);
            }

            if (!string.IsNullOrEmpty(buildType))
            {
                splashGraphicsProvider.DrawString(buildType, evalFont, Brushes.Red, buildTypeTextPosition.X, buildTypeTextPosition.Y);
            }

            if (!string.IsNullOrEmpty(evaluation))
            {
                splashGraphicsProvider.DrawString(evaluation, evalFont, Brushes.Red, evalTextPosition.X, evalTextPosition.Y);
            }

            // The graphics object and the two fonts created here are released. The version font
            // comes from VisualStyleConstants and is not disposed here.
            splashGraphicsProvider.Dispose();
            evalFont.Dispose();
            localizationFont.Dispose();

            return splash;
        }
    }

    sealed class SplashManager : SplashScreenManager
    {
        public SplashManager(Type mainWindowType, SplashFormProperties splashFormProperties) : base(mainWindowType, DevExpress.XtraSplashScreen.SplashFormStartPosition.Default, Point.Empty, splashFormProperties)
        {
        }

        /// <summary>
        /// Replaces the default thread manager so that the splash screen's thread gets the
        /// apartment setting below.
        /// </summary>
        protected override ThreadManagerBase CreateThreadManager()
        {
            return new StaThreadManager(this);
        }

        sealed class StaThreadManager : SplashScreenThreadManager
        {
            public StaThreadManager(SplashScreenManager manager) : base(manager)
            {
            }

            protected override void InitThread()
            {
                // Apartment state has to be set before a thread starts, so it is set here before
                // base.InitThread runs.
                base.Thread.SetApartmentState(System.Threading.ApartmentState.STA);
                base.InitThread();
            }
        }
    }
}
