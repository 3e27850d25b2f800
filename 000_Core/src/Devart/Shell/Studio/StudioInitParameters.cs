using DevExpress.Utils.Svg;

namespace Devart.Shell.Studio
{
  /// <summary>The rest of 071's StudioInitParameters.</summary>
  public partial class StudioInitParameters
  {
    /// <summary>
    /// The product's logo, which the splash screen (Studio.Forms.SplashScreen, the splash form a
    /// product names in SplashSettings.SplashForm) draws into its image; the product sets it.
    /// </summary>
    public SvgImage SplashLogo;
  }
}
