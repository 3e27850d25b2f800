namespace Devart.Shell
{
  /// <summary>
  /// The folders the shell knows (see <see cref="IShell"/>).
  /// </summary>
  public enum ShellDirectoryType
  {
    /// <summary>The folder of the program.</summary>
    Application,
    /// <summary>The folder of the program's output (logs, reports).</summary>
    Output,
    /// <summary>The temporary folder of the program.</summary>
    Temp,
    /// <summary>The user's folder of the program's files.</summary>
    User,
    UserFilesDir,
    /// <summary>The user's application data folder of the program.</summary>
    UserDataFolder,
    UserConfig,
    UserSettings,
    /// <summary>The common application data folder of the program.</summary>
    ProgramData
  }
}
