/*
 * Declares the shell's options with their default values. HandleThirdPartyExceptions is added only
 * when the running shell reports a Visual Studio IDE type.
 */
using System.Diagnostics;
using Devart.Shell.Utils;

namespace Devart.Shell
{
  /// <summary>
  /// Option group for UI controls
  /// </summary>
  public class ShellOptionGroup : SimpleOptionGroup
  {
    public ShellOptionGroup()
    {
      AddOption("ShowEventTime", false);
      AddOption("ActiveShortcutScheme", "Default");
      AddOption("UseEncodingFileDialog", false);
      AddOption("TraceLevel", TraceLevel.Off);
      AddOption("DeleteAppLogFile", true);
      AddOption("CheckUpdatesOnStartup", false);
      AddOption("VisualStyle", Devart.Shell.VisualStyle.Default);
      AddOption("EnableMainFormSkin", false);

      // This reads ServiceManager.Shell, so the group can only be constructed once a shell is
      // available.
      if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
        AddOption("HandleThirdPartyExceptions", true);
    }
  }
}
