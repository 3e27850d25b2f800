using System.Globalization;

namespace Devart.SytaTor.Resources.SqlServer
{
  /// <summary>
  /// The SQL Server wizards' header pictures, as XAML (read with XamlImage.Load). The image
  /// resources were not shipped with the project, so each is an empty canvas of the size the
  /// wizards draw it, as Devart.SytaTor.Resources.Resources.Login is.
  /// </summary>
  public static class Resources
  {
    /// <summary>The backup wizard's header picture.</summary>
    public static string BackupData
    {
      get { return Canvas(48); }
    }

    /// <summary>The restore wizard's header picture.</summary>
    public static string RestoreData
    {
      get { return Canvas(48); }
    }

    private static string Canvas(int size)
    {
      return string.Format(CultureInfo.InvariantCulture,
        "<Canvas xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" Width=\"{0}\" Height=\"{0}\" />", size);
    }
  }
}
