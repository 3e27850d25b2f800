using System;

namespace Devart.Shell
{
  /// <summary>
  /// The shell's tool windows under the name the shell registers and finds them by; the ids are
  /// those of ToolWindows, so that a window registered through one class is found through the
  /// other.
  /// </summary>
  internal static class ShellToolWindows
  {
    public static readonly Guid StartPage = ToolWindows.StartPage;
    public static readonly Guid Output = ToolWindows.Output;
    public static readonly Guid Outline = ToolWindows.Outline;
    public static readonly Guid PropertyBrowser = ToolWindows.PropertyBrowser;
    public static readonly Guid ErrorList = ToolWindows.ErrorList;
    public static readonly Guid FindReplace = ToolWindows.FindReplace;
    public static readonly Guid FindResults = ToolWindows.FindResults;
  }
}
