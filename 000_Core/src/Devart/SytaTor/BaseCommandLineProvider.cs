using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The base of the studio's command line providers: it reads the options of the command line one by one
  /// (ReadOption, short names mapped by RegShortOptionName), checks the required ones, runs DoWorkInternal and turns
  /// its result and its command line errors into the exit code; it writes messages and a progress line to the console.
  /// </summary>
  public abstract class BaseCommandLineProvider : ICommandLineProvider
  {
    private readonly Dictionary<string, string> shortOptionNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private string argument = string.Empty;
    private bool progressBegun;

    /// <summary>The values a switch takes for on and for off, in lower case (CommandLineOptionsReader.BoolReader).</summary>
    public static readonly ICollection<string> OnParametersTypes = new HashSet<string> { "on", "yes", "true", "1" };
    public static readonly ICollection<string> OffParametersTypes = new HashSet<string> { "off", "no", "false", "0" };

    protected BaseCommandLineProvider()
    {
      RegShortOptionName("if", "inputfile");
      RegShortOptionName("of", "outputfile");
    }

    /// <summary>The command the provider runs ("execute", "restore", ...), in lower case.</summary>
    protected string Argument
    {
      get { return argument; }
    }

    /// <summary>Set when the run is asked to stop (Ctrl+C).</summary>
    protected bool CancelRequested { get; set; }

    /// <summary>True while a progress line is open on the console.</summary>
    protected bool ProgressBegun
    {
      get { return progressBegun; }
    }

    public virtual void ValidateCommamdLine(ICommandLine commandLine)
    {
      argument = (commandLine.Argument ?? string.Empty).ToLowerInvariant();
      CommandLine parsed = commandLine as CommandLine;
      if (parsed != null)
        foreach (CommandLineOption option in parsed.Options)
        {
          // The command's own option is the command; the nameless one holds the values written before any option.
          bool nameless = string.IsNullOrEmpty(option.Name);
          if (nameless ? !string.IsNullOrEmpty(option.Value) : !string.Equals(option.Name, commandLine.Argument, StringComparison.OrdinalIgnoreCase))
            ReadOption(argument, option);
        }
      string missing = CheckForRequiredOptions(argument);
      if (missing != null)
        throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineInvalidSwitch, missing));
    }

    public int DoWork(ICommandLine commandLine)
    {
      try
      {
        BeforeDoWork(commandLine);
        return DoWorkInternal(commandLine) ? Devart.Shell.CommandLineExitCodes.Success : Devart.Shell.CommandLineExitCodes.Failed;
      }
      catch (OperationCanceledException)
      {
        return Devart.Shell.CommandLineExitCodes.CtrlBreak;
      }
      catch (CommandLineException ex)
      {
        if (!string.IsNullOrEmpty(ex.Message))
          WriteMessage(ex.Message);
        return ex.ExitCode;
      }
    }

    public virtual void CancelAsync()
    {
      CancelRequested = true;
    }

    public abstract IDictionary<string, string> GetArgumentsDescription();

    /// <summary>The options of a command and their descriptions; the empty name stands for the command's own text.</summary>
    public virtual IDictionary<string, string> GetOptionsDescription(string argument)
    {
      return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>The options of a command and their descriptions in a given form; by default the same in each form.</summary>
    public virtual IDictionary<string, string> GetOptionsDescription(string argument, CommandLineOutputFormatType formatType)
    {
      return GetOptionsDescription(argument);
    }

    /// <summary>Prepares the run (after the command line is read, before DoWorkInternal); the base has nothing to prepare.</summary>
    protected virtual void BeforeDoWork(ICommandLine commandLine)
    {
    }

    protected abstract bool DoWorkInternal(ICommandLine commandLine);

    /// <summary>Takes one option of the command line; an option no provider knows is a usage error.</summary>
    protected virtual void ReadOption(string argument, ICommandLineOption option)
    {
      throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownSwitch, option.Name));
    }

    /// <summary>The name of a required option that the command line lacks, or null.</summary>
    protected virtual string CheckForRequiredOptions(string argument)
    {
      return null;
    }

    /// <summary>Lets a short option name ("e") stand for its long name ("encoding").</summary>
    protected void RegShortOptionName(string shortName, string longName)
    {
      shortOptionNames[shortName] = longName;
    }

    /// <summary>Throws when the option (by its long or short name) is not one of the command's options.</summary>
    protected void ValidateOption(string argument, string name)
    {
      string longName;
      if (!shortOptionNames.TryGetValue(name, out longName))
        longName = name;
      IDictionary<string, string> options = GetOptionsDescription(argument);
      if (!options.ContainsKey(name) && !options.ContainsKey(longName))
        throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownSwitch, name));
    }

    /// <summary>Writes a line of its own, ending an open progress line first.</summary>
    protected void WriteMessage(string message)
    {
      if (progressBegun)
      {
        Console.WriteLine();
        progressBegun = false;
      }
      Console.WriteLine(message);
    }

    /// <summary>Writes the progress over the open progress line.</summary>
    protected void WriteProgressMessage(string message)
    {
      Console.Write("\r" + message);
      progressBegun = true;
    }

    /// <summary>Lets the work that runs on other threads report to this one while the provider waits for it.</summary>
    public static void DoEvents()
    {
      Application.DoEvents();
      Thread.Sleep(10);
    }
  }
}
