using System.Xml;

namespace Devart.Shell
{
  /// <summary>
  /// A holder of user settings that the import and export settings wizard reaches: it writes,
  /// reads and resets the settings of a category.
  /// </summary>
  public interface IUserSettings
  {
    void ExportSettings(string category, XmlTextWriter writer);

    void ImportSettings(string category, XmlTextReader reader);

    void ResetSettings(string category);
  }
}
