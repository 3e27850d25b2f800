using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace Devart.SytaTor.Resources
{
  /// <summary>
  /// The studio's images. The image resources were not shipped with the project, so each image
  /// here is a plain blank picture made in code (transparent, of the size its callers draw it),
  /// the same object for the same name; Login is XAML (read with XamlImage.Load), an empty canvas.
  /// </summary>
  public static class Resources
  {
    private static readonly Dictionary<string, object> images = new Dictionary<string, object>();

    /// <summary>The key picture of the connect dialog, as XAML.</summary>
    public static string Login
    {
      get
      {
        return string.Format(CultureInfo.InvariantCulture,
          "<Canvas xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" Width=\"{0}\" Height=\"{0}\" />", 48);
      }
    }

    /// <summary>The icon of the Execute Script wizard.</summary>
    public static Icon ExecuteScriptIcon
    {
      get { return (Icon)Get("ExecuteScriptIcon", () => Icon.FromHandle(new Bitmap(32, 32).GetHicon())); }
    }

    /// <summary>The icons of the SQL Server backup and restore wizards.</summary>
    public static Icon BackupDataIcon { get { return (Icon)Get("BackupDataIcon", () => Icon.FromHandle(new Bitmap(32, 32).GetHicon())); } }
    public static Icon RestoreDataIcon { get { return (Icon)Get("RestoreDataIcon", () => Icon.FromHandle(new Bitmap(32, 32).GetHicon())); } }

    /// <summary>The loading picture shown on a light skin.</summary>
    public static Image LoadingCircleLight
    {
      get { return (Image)Get("LoadingCircleLight", () => new Bitmap(16, 16)); }
    }

    /// <summary>The loading picture shown on a dark skin.</summary>
    public static Image LoadingCircleDark
    {
      get { return (Image)Get("LoadingCircleDark", () => new Bitmap(16, 16)); }
    }

    private static object Get(string name, System.Func<object> create)
    {
      lock (images)
      {
        object image;
        if (!images.TryGetValue(name, out image))
          images[name] = image = create();
        return image;
      }
    }
  }
}
