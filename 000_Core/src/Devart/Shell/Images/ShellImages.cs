using System;
using System.Globalization;
using System.Resources;

namespace Devart.Shell.Images
{
  /// <summary>
  /// The shell's vector images: XAML icons (read with XamlImage.Load) and the SVG splash template.
  /// They are read from the resources "Devart.Shell.Images.ShellImages" of the program's assembly.
  /// No resource file of the project holds them, so where the resources are missing each XAML icon
  /// is an empty picture of its size and the template an empty SVG picture; nothing is drawn in
  /// their place.
  /// </summary>
  public static class ShellImages
  {
    private static ResourceManager resourceManager;

    private static ResourceManager ResourceManager
    {
      get
      {
        if (resourceManager == null)
          resourceManager = new ResourceManager("Devart.Shell.Images.ShellImages", typeof(ShellImages).Assembly);
        return resourceManager;
      }
    }

    public static string Help_32x
    {
      get { return GetXaml("Help_32x", 32); }
    }

    public static string Warning_32x
    {
      get { return GetXaml("Warning_32x", 32); }
    }

    public static string Information_32
    {
      get { return GetXaml("Information_32", 32); }
    }

    public static string Error_32x
    {
      get { return GetXaml("Error_32x", 32); }
    }

    public static string ExportImportSettings64
    {
      get { return GetXaml("ExportImportSettings64", 64); }
    }

    public static string Information_12
    {
      get { return GetXaml("Information_12", 12); }
    }

    public static string InformationHover_12
    {
      get { return GetXaml("InformationHover_12", 12); }
    }

    /// <summary>The SVG template of the splash screen (its texts are filled in by id).</summary>
    public static byte[] SplashTemplate
    {
      get
      {
        byte[] data = GetObject("SplashTemplate") as byte[];
        if (data != null)
          return data;
        return System.Text.Encoding.UTF8.GetBytes(
          "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"560\" height=\"320\" viewBox=\"0 0 560 320\"></svg>");
      }
    }

    private static string GetXaml(string name, int size)
    {
      string xaml = GetObject(name) as string;
      if (xaml != null)
        return xaml;
      return string.Format(CultureInfo.InvariantCulture,
        "<Canvas xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" Width=\"{0}\" Height=\"{0}\" />", size);
    }

    private static object GetObject(string name)
    {
      try
      {
        return ResourceManager.GetObject(name, CultureInfo.CurrentUICulture);
      }
      catch (MissingManifestResourceException)
      {
        return null;
      }
    }
  }
}
