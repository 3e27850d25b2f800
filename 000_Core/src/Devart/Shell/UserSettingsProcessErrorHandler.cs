using System;

namespace Devart.Shell
{
  /// <summary>
  /// Told of an error while the user settings are exported, imported or reset: the setting and its
  /// controller that failed and the exception; setting <paramref name="cancel"/> stops the run.
  /// </summary>
  internal delegate void UserSettingsProcessErrorHandler(UserSettingInfo info, IUserSettings controller, Exception exception, ref bool cancel);
}
