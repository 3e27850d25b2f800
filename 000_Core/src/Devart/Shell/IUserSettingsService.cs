using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// The user settings that the modules' providers declare (UserSettingsCategoryAttribute), as the
  /// export/import/reset wizard shows them; the tree is built from the providers and kept in the
  /// UI cache.
  /// </summary>
  [Guid("D460D1E9-F005-41A3-8F76-1ED763A6A67B")]
  public interface IUserSettingsService : IService, ICacheable
  {
    void Load();

    /// <summary>Forgets the settings tree, so that it is built again on next use.</summary>
    void ResetSettings();
  }
}
