using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Devart.SSIS.Properties
{
  /// <summary>
  /// The Integration Services designers' images, read from the resources
  /// "Devart.SSIS.Properties.Resources" of the program's assembly. No resource file of the project
  /// holds them, so where the resources are missing an image is null (the button shows its text
  /// alone); nothing is drawn in its place.
  /// </summary>
  internal static class Resources
  {
    private static ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal static ResourceManager ResourceManager
    {
      get
      {
        if (resourceManager == null)
          resourceManager = new ResourceManager("Devart.SSIS.Properties.Resources", typeof(Resources).Assembly);
        return resourceManager;
      }
    }

    internal static CultureInfo Culture
    {
      get { return resourceCulture; }
      set { resourceCulture = value; }
    }

    /// <summary>The web login button's picture.</summary>
    internal static Bitmap WebBrowser
    {
      get { return GetBitmap("WebBrowser"); }
    }

    private static Bitmap GetBitmap(string name)
    {
      try
      {
        return ResourceManager.GetObject(name, resourceCulture) as Bitmap;
      }
      catch (MissingManifestResourceException)
      {
        return null;
      }
    }
  }
}
