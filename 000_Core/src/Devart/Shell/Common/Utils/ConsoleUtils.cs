using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// The console mode of the shell: choosing it from the command line, the console window, the
  /// command line's help and validation, and running the command line provider of the command
  /// ("/schemacompare ...") that the command line asks for.
  /// </summary>
  public static class ConsoleUtils
  {
    private const int AttachParentProcess = -1;
    private const int SwHide = 0;
    private const string ProvidersKey = "CommandLineArguments";

    /// <summary>The shell's own switches for the windows mode.</summary>
    private static readonly string[] GuiSwitches = { "", "splash", "nosplash", "time", "log" };

    /// <summary>The switches that choose the console mode.</summary>
    private static readonly string[] ConsoleModeSwitches = { "console", "quiet", "q" };

    /// <summary>The shell's own switches that both modes take (the console mode runs /setup and /reset too).</summary>
    private static readonly string[] CommonSwitches = { "argfile", "console", "help", "?", "quiet", "q", "setup", "reset" };

    /// <summary>
    /// Chooses the console mode when the command line asks for it ("/console") or names a command
    /// that is not one of the windows mode's own switches (the caller's windows mode stays). True
    /// when a command line was read: the caller keeps the mode chosen here or by itself (the
    /// DevartCmd variable's console mode, else its windows mode).
    /// </summary>
    public static bool DetectGUIMode(CommandLine commandLine, ref IdeType ideType)
    {
      if (ideType == IdeType.Console)
        return true;
      if (commandLine == null)
        return false;
      string argument = commandLine.Argument;
      if (commandLine.HasOption("console") || (!string.IsNullOrEmpty(argument) && !IsShellSwitch(argument)))
        ideType = IdeType.Console;
      return true;
    }

    /// <summary>
    /// Gives the process a console: the console of the process that started it, else a new one.
    /// Where there are no Windows consoles (Mono on Unix) the standard streams are used as they are.
    /// </summary>
    public static void AttachToConsole()
    {
      if (!IsWindows())
        return;
      if (GetConsoleWindow() != IntPtr.Zero)
        return;
      if (!AttachConsole(AttachParentProcess))
        AllocConsole();
      // The streams were bound before the console existed.
      StreamWriter output = new StreamWriter(Console.OpenStandardOutput());
      output.AutoFlush = true;
      Console.SetOut(output);
      StreamWriter error = new StreamWriter(Console.OpenStandardError());
      error.AutoFlush = true;
      Console.SetError(error);
    }

    /// <summary>Hides the console window (quiet mode); the output still goes to the console streams.</summary>
    public static void HideConsole()
    {
      if (!IsWindows())
        return;
      IntPtr window = GetConsoleWindow();
      if (window != IntPtr.Zero)
        ShowWindow(window, SwHide);
    }

    /// <summary>The product name, version and copyright that the console mode prints first.</summary>
    public static string GetCommandLineHeader(IProductInfo productInfo)
    {
      if (productInfo == null)
        throw new ArgumentNullException("productInfo");
      StringBuilder sb = new StringBuilder();
      sb.AppendFormat(CultureInfo.CurrentCulture, "{0} version {1}", productInfo.GetString(ProductInfoString.ProductName), productInfo.Version);
      sb.AppendLine();
      string copyright = productInfo.GetString(ProductInfoString.Copyright);
      if (!string.IsNullOrEmpty(copyright))
        sb.AppendLine(copyright);
      return sb.ToString();
    }

    /// <summary>
    /// Drops the switches that only choose the console mode ("/console", "/quiet", "/q"; they are
    /// read before), so that the command is the first option left, then replaces each
    /// "/argfile:file" option by the options written in the file (line breaks count as spaces,
    /// environment variables are expanded) and parses the line again.
    /// </summary>
    public static void ExpandCommandLine(CommandLine commandLine)
    {
      if (commandLine == null)
        return;
      for (int i = commandLine.Options.Count - 1; i >= 0; i--)
        if (Contains(ConsoleModeSwitches, commandLine.Options[i].Name))
          commandLine.Options.RemoveAt(i);
      if (!commandLine.HasOption("argfile"))
        return;
      StringBuilder sb = new StringBuilder();
      if (commandLine.ExecutablePath != null)
        sb.Append(CommandLine.AddQuotes(commandLine.ExecutablePath));
      foreach (CommandLineOption option in commandLine.Options)
      {
        sb.Append(' ');
        if (string.Equals(option.Name, "argfile", StringComparison.OrdinalIgnoreCase))
        {
          string file = option.Value;
          if (string.IsNullOrEmpty(file) && option.Attributes.Count > 0)
            file = option.Attributes[0].Value;
          if (string.IsNullOrEmpty(file))
            throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ShellSR.CmdLineInvalidSwitch, "argfile"));
          sb.Append(ReadArgumentFile(file));
        }
        else if (string.IsNullOrEmpty(option.Name))
        {
          foreach (ICommandLineOption attribute in option.Attributes)
            sb.Append(CommandLine.AddQuotes(attribute.Value)).Append(' ');
        }
        else
          sb.Append(option.GetArgumentsLine());
      }
      if (commandLine.OutputRedirect != null)
        sb.Append(" >").Append(CommandLine.AddQuotes(commandLine.OutputRedirect));
      bool treatFirstAsMain = commandLine.IsTreatFirstArgumentAsMain;
      commandLine.IsTreatFirstArgumentAsMain = commandLine.ExecutablePath != null;
      commandLine.Parse(sb.ToString());
      commandLine.IsTreatFirstArgumentAsMain = treatFirstAsMain;
    }

    /// <summary>
    /// Reads the commands registered under "&lt;registryRoot&gt;CommandLineArguments" (each subkey's
    /// name is a command switch, its default value the id of the module that handles it, as the
    /// shell's other version reads them) into <paramref name="argumentMap"/>. A missing key leaves
    /// the map as it is.
    /// </summary>
    public static void ReadCommandLineProviders(string registryRoot, Dictionary<string, Guid> argumentMap)
    {
      if (argumentMap == null)
        throw new ArgumentNullException("argumentMap");
      RegistryKey key = null;
      try
      {
        key = Registry.LocalMachine.OpenSubKey((registryRoot ?? string.Empty) + ProvidersKey, false);
        if (key == null)
          return;
        foreach (string name in key.GetSubKeyNames())
          using (RegistryKey sub = key.OpenSubKey(name, false))
          {
            Guid id;
            string value = sub == null ? null : sub.GetValue(null) as string;
            if (value != null && TryParseGuid(value, out id))
              argumentMap[name] = id;
          }
      }
      catch (Exception ex)
      {
        ServiceManager.TraceException(typeof(ConsoleUtils), ex);
      }
      finally
      {
        if (key != null)
          key.Close();
      }
    }

    /// <summary>Shows a message of the command line: on the console, or in a message box in the windows mode.</summary>
    public static void ShowCommandLineMessage(string message, IdeType ideType)
    {
      if (ideType == IdeType.Console)
      {
        Console.WriteLine(message);
        return;
      }
      IMessageService messages = ServiceManager.TryGetService<IMessageService>();
      if (messages != null)
        messages.ShowCustomMessage(null, message, null, new string[] { GlossaryRes.CloseButton }, 0, 0, MessageBoxIcon.Information);
      else
        MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// The help text of the command line. Without <paramref name="parsedSwitch"/> it lists every
    /// command (the providers' descriptions and the shell's own switches); with it, the options of
    /// that command, or only <paramref name="option"/> when that is one of them.
    /// <paramref name="invalidSwitch"/> is the error that the text starts with.
    /// </summary>
    public static string GetCommandLineOptionDescription(string parsedSwitch, string option, string invalidSwitch,
      CommandLine commandLine, IdeType ideType, Dictionary<string, Guid> argumentMap)
    {
      StringBuilder sb = new StringBuilder();
      bool usage = string.IsNullOrEmpty(option);
      if (!string.IsNullOrEmpty(invalidSwitch))
      {
        sb.AppendLine();
        sb.AppendFormat(CultureInfo.CurrentCulture, ShellSR.CmdLineInvalid, invalidSwitch);
        sb.AppendLine();
      }
      if (usage)
      {
        sb.AppendLine();
        sb.AppendLine(ShellSR.CmdLineUsage);
      }
      string applicationName = GetApplicationName(commandLine);
      IDictionary<string, string> descriptions = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      if (string.IsNullOrEmpty(parsedSwitch))
      {
        sb.AppendFormat(CultureInfo.CurrentCulture, ShellSR.CmdLineAllParameters, applicationName);
        sb.AppendLine();
        sb.AppendLine();
        sb.AppendFormat(CultureInfo.CurrentCulture, ShellSR.CmdLineMainDescription, applicationName);
        List<Type> described = new List<Type>();
        foreach (string argument in GetArguments(argumentMap))
        {
          ICommandLineProvider provider = TryGetCommandLineProvider(argument, argumentMap);
          if (provider == null || described.Contains(provider.GetType()))
            continue;
          described.Add(provider.GetType());
          AddDescriptions(descriptions, provider.GetArgumentsDescription(), "/");
        }
        descriptions["/setup"] = ShellSR.CmdLineArgumentSetup;
        descriptions["/reset"] = ShellSR.CmdLineArgumentReset;
        descriptions["/argfile"] = ShellSR.CmdLineDescArgfile;
      }
      else
      {
        ICommandLineProvider provider = TryGetCommandLineProvider(parsedSwitch, argumentMap);
        if (provider != null)
          AddDescriptions(descriptions, provider.GetArgumentsDescription(), string.Empty);
        string description;
        if (!usage && descriptions.TryGetValue(option, out description))
        {
          descriptions.Clear();
          descriptions.Add(option, description);
        }
        else
        {
          sb.AppendFormat(CultureInfo.CurrentCulture, ShellSR.CmdLineOptionParameters, applicationName, parsedSwitch);
          sb.AppendLine();
          sb.AppendLine();
          // An entry with an empty key is the command's general description, printed as text.
          if (descriptions.TryGetValue(string.Empty, out description))
          {
            sb.Append(description);
            descriptions.Remove(string.Empty);
          }
        }
      }
      sb.AppendLine();
      if (usage)
      {
        sb.AppendLine();
        sb.AppendLine(ShellSR.CmdLineAvailableSwitches);
        sb.AppendLine();
      }
      sb.AppendLine(CreateTable(descriptions, ideType == IdeType.Console ? GetConsoleWidth() : 100));
      sb.AppendLine();
      if (string.IsNullOrEmpty(parsedSwitch))
        sb.AppendFormat(CultureInfo.CurrentCulture, ShellSR.CmdLineOptionUsage, applicationName);
      return sb.ToString();
    }

    /// <summary>
    /// Checks the switches: a registered command is left to its provider, the shell's own switches
    /// are taken (the windows-only ones not in the console mode), anything else is a usage error.
    /// </summary>
    public static void ValidateCommandLine(CommandLine commandLine, IdeType ideType, Dictionary<string, Guid> argumentMap)
    {
      if (commandLine == null)
        return;
      string argument = commandLine.Argument;
      bool hasCommand = !string.IsNullOrEmpty(argument) && IsRegisteredArgument(argument, argumentMap);
      foreach (CommandLineOption option in commandLine.Options)
      {
        string name = option.Name ?? string.Empty;
        if (hasCommand)
          break;
        if (Contains(CommonSwitches, name))
          continue;
        if (Contains(GuiSwitches, name))
        {
          if (ideType == IdeType.Console)
            throw new CommandLineUsageException(string.IsNullOrEmpty(name)
              ? string.Empty
              : string.Format(CultureInfo.CurrentCulture, ShellSR.CmdLineInvalidSwitchForConsole, name));
          continue;
        }
        throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ShellSR.CmdLineInvalidSwitch, name));
      }
    }

    /// <summary>
    /// In the console mode a command line without a command prints the list of commands. True when
    /// that was done and there is nothing else to do.
    /// </summary>
    public static bool ProcessCommandLineWithNoArguments(CommandLine commandLine, IdeType ideType, Dictionary<string, Guid> argumentMap)
    {
      if (commandLine == null || !string.IsNullOrEmpty(commandLine.Argument) && !IsHelpSwitch(commandLine.Argument))
        return false;
      if (commandLine.HasOption("help") || commandLine.HasOption("?"))
        return false;
      ShowCommandLineMessage(GetCommandLineOptionDescription(null, null, null, commandLine, ideType, argumentMap), ideType);
      return true;
    }

    /// <summary>
    /// Shows the help that "/?" or "/help" asks for ("/help", "/command /?", "/command /? option").
    /// False when the help was shown and the run ends here.
    /// </summary>
    public static bool ProcessCommandLineHelp(CommandLine commandLine, IdeType ideType, Dictionary<string, Guid> argumentMap)
    {
      if (commandLine == null)
        return true;
      CommandLineOption help = commandLine.GetOption("?") ?? commandLine.GetOption("help");
      if (help == null)
        return true;
      string argument = commandLine.Argument;
      string parsedSwitch = string.IsNullOrEmpty(argument) || IsHelpSwitch(argument) || IsShellSwitch(argument) ? null : argument;
      string option = help.Value;
      if (string.IsNullOrEmpty(option) && help.Attributes.Count > 0)
        option = help.Attributes[0].Value;
      if (parsedSwitch == null)
        option = null;
      ShowCommandLineMessage(GetCommandLineOptionDescription(parsedSwitch, option, null, commandLine, ideType, argumentMap), ideType);
      return false;
    }

    /// <summary>
    /// The provider of the command: the service registered for it in the map, else the one that the
    /// command line service creates. Null for an empty command or one of the shell's own switches
    /// ("/reset"); an unknown command throws CommandLineUsageException.
    /// </summary>
    public static ICommandLineProvider GetCommandLineProvider(string argument, Dictionary<string, Guid> argumentMap)
    {
      if (string.IsNullOrEmpty(argument) || IsShellSwitch(argument))
        return null;
      Guid id;
      if (argumentMap != null && argumentMap.TryGetValue(argument, out id))
      {
        ICommandLineProvider provider = ServiceManager.GetService(id) as ICommandLineProvider;
        if (provider != null)
          return provider;
      }
      ICommandLineService service = ServiceManager.GetService<ICommandLineService>();
      if (service != null)
        return service.GetCommandLineProvider(argument);
      throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ShellSR.CmdLineInvalidSwitch, argument));
    }

    /// <summary>
    /// Runs the provider: it checks the command line, then does the work; answers the exit code. A
    /// missing provider (no command) prints the list of commands and fails with the usage code.
    /// </summary>
    public static int RunCommandLineProvider(ICommandLineProvider provider, CommandLine commandLine, Dictionary<string, Guid> argumentMap)
    {
      if (provider == null)
      {
        ShowCommandLineMessage(GetCommandLineOptionDescription(null, null, null, commandLine, IdeType.Console, argumentMap), IdeType.Console);
        return CommandLineExitCodes.UsageError;
      }
      provider.ValidateCommamdLine(commandLine);
      return provider.DoWork(commandLine);
    }

    private static ICommandLineProvider TryGetCommandLineProvider(string argument, Dictionary<string, Guid> argumentMap)
    {
      try
      {
        return GetCommandLineProvider(argument, argumentMap);
      }
      catch (Exception ex)
      {
        ServiceManager.TraceException(typeof(ConsoleUtils), ex);
        return null;
      }
    }

    private static IEnumerable<string> GetArguments(Dictionary<string, Guid> argumentMap)
    {
      List<string> arguments = new List<string>();
      if (argumentMap != null)
        arguments.AddRange(argumentMap.Keys);
      ICommandLineService service = ServiceManager.GetService<ICommandLineService>();
      if (service != null)
        foreach (string argument in service.Arguments)
          if (!arguments.Exists(a => string.Equals(a, argument, StringComparison.OrdinalIgnoreCase)))
            arguments.Add(argument);
      return arguments;
    }

    private static bool IsRegisteredArgument(string argument, Dictionary<string, Guid> argumentMap)
    {
      foreach (string registered in GetArguments(argumentMap))
        if (string.Equals(registered, argument, StringComparison.OrdinalIgnoreCase))
          return true;
      return false;
    }

    private static void AddDescriptions(IDictionary<string, string> target, IDictionary<string, string> source, string prefix)
    {
      if (source == null)
        return;
      foreach (KeyValuePair<string, string> pair in source)
      {
        string key = string.IsNullOrEmpty(pair.Key) ? string.Empty : prefix + pair.Key;
        if (!target.ContainsKey(key))
          target.Add(key, pair.Value);
      }
    }

    /// <summary>Two columns: the switch, and its description wrapped to the width.</summary>
    private static string CreateTable(IDictionary<string, string> rows, int width)
    {
      int keyWidth = 0;
      foreach (string key in rows.Keys)
        keyWidth = Math.Max(keyWidth, key.Length);
      keyWidth += 4;
      int textWidth = Math.Max(20, width - keyWidth - 1);
      StringBuilder sb = new StringBuilder();
      foreach (KeyValuePair<string, string> row in rows)
      {
        List<string> lines = Wrap(row.Value ?? string.Empty, textWidth);
        for (int i = 0; i < lines.Count; i++)
        {
          sb.Append(("  " + (i == 0 ? row.Key : string.Empty)).PadRight(keyWidth));
          sb.AppendLine(lines[i]);
        }
      }
      return sb.ToString();
    }

    private static List<string> Wrap(string text, int width)
    {
      List<string> lines = new List<string>();
      foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
      {
        StringBuilder line = new StringBuilder();
        foreach (string word in paragraph.Split(' '))
        {
          if (line.Length > 0 && line.Length + 1 + word.Length > width)
          {
            lines.Add(line.ToString());
            line.Length = 0;
          }
          if (line.Length > 0)
            line.Append(' ');
          line.Append(word);
        }
        lines.Add(line.ToString());
      }
      return lines;
    }

    private static string ReadArgumentFile(string fileName)
    {
      if (!File.Exists(fileName))
        throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ShellSR.CmdLineFileNotFound, fileName));
      string contents = File.ReadAllText(fileName);
      return Environment.ExpandEnvironmentVariables(contents.Replace('\r', ' ').Replace('\n', ' '));
    }

    private static string GetApplicationName(CommandLine commandLine)
    {
      string path = commandLine != null ? commandLine.ExecutablePath : null;
      if (string.IsNullOrEmpty(path))
        path = Application.ExecutablePath;
      return Path.GetFileNameWithoutExtension(path);
    }

    private static int GetConsoleWidth()
    {
      try
      {
        return Console.IsOutputRedirected ? 80 : Math.Max(40, Console.WindowWidth - 1);
      }
      catch (IOException)
      {
        return 80;
      }
    }

    private static bool IsShellSwitch(string name)
    {
      return Contains(GuiSwitches, name) || Contains(CommonSwitches, name);
    }

    private static bool IsHelpSwitch(string name)
    {
      return string.Equals(name, "help", StringComparison.OrdinalIgnoreCase) || name == "?";
    }

    private static bool Contains(string[] names, string name)
    {
      foreach (string item in names)
        if (string.Equals(item, name, StringComparison.OrdinalIgnoreCase))
          return true;
      return false;
    }

    private static bool TryParseGuid(string value, out Guid id)
    {
      try
      {
        id = new Guid(value);
        return true;
      }
      catch (FormatException)
      {
        id = Guid.Empty;
        return false;
      }
    }

    private static bool IsWindows()
    {
      return Environment.OSVersion.Platform == PlatformID.Win32NT;
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool AttachConsole(int processId);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool AllocConsole();

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetConsoleWindow();

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
  }
}
