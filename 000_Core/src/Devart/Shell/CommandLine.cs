using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Splits a command line into options. The first token is the main one, the program
  /// (<see cref="ExecutablePath"/>), unless <see cref="IsTreatFirstArgumentAsMain"/> is false. A
  /// token that starts with the option sign opens an option ("/file:a.pkgdef" or "/file"), and
  /// the tokens after it until the next option are its attributes ("/file a.pkgdef"); the tokens
  /// written before any option are the attributes of an option with an empty name. A token that
  /// starts with '>' names the file that the output goes to. Tokens are separated by white space
  /// outside double quotes, and quotes stay in the token for <see cref="CommandLineOption"/> to
  /// read.
  /// </summary>
  public class CommandLine : ICommandLine
  {
    private const char RedirectSign = '>';

    private readonly char optionSign;
    private readonly char attributeSign;
    private readonly List<string> skippedArguments = new List<string>();
    private readonly List<CommandLineOption> options = new List<CommandLineOption>();
    private string executablePath;
    private string argumentLine = string.Empty;
    private string outputRedirect;

    public CommandLine()
      : this('/', ':')
    {
    }

    public CommandLine(char optionSign)
      : this(optionSign, ':')
    {
    }

    public CommandLine(char optionSign, char attributeSign)
      : this(optionSign, attributeSign, null)
    {
    }

    /// <summary>
    /// The skipped arguments are the shell's own switches ("nosplash", "time"): they stay among
    /// the options but are passed over when the command (<see cref="Argument"/>) is looked for.
    /// </summary>
    public CommandLine(char optionSign, char attributeSign, IEnumerable<string> skippedArguments)
    {
      this.optionSign = optionSign;
      this.attributeSign = attributeSign;
      if (skippedArguments != null)
        this.skippedArguments.AddRange(skippedArguments);
    }

    /// <summary>
    /// When true, the first token (for example the program in Environment.CommandLine) is the main
    /// argument: it is kept in <see cref="ExecutablePath"/> and left out of <see cref="Options"/>.
    /// </summary>
    public bool IsTreatFirstArgumentAsMain { get; set; } = true;

    /// <summary>
    /// The main token without its quotes, or null when there is none.
    /// </summary>
    public string ExecutablePath
    {
      get { return executablePath; }
    }

    /// <summary>
    /// The line after the main token, as it was written.
    /// </summary>
    public string ArgumentLine
    {
      get { return argumentLine; }
    }

    /// <summary>
    /// The command: the name of the first named option that is not a skipped argument, or an
    /// empty string. The option stays among the options.
    /// </summary>
    public string Argument
    {
      get
      {
        foreach (CommandLineOption option in options)
          if (!string.IsNullOrEmpty(option.Name) && !IsSkipped(option.Name))
            return option.Name;
        return string.Empty;
      }
    }

    /// <summary>
    /// The file named by a "&gt;file" token, or null.
    /// </summary>
    public string OutputRedirect
    {
      get { return outputRedirect; }
    }

    public IList<CommandLineOption> Options
    {
      get { return options; }
    }

    public bool HasOption(string name)
    {
      return GetOption(name) != null;
    }

    public CommandLineOption GetOption(string name)
    {
      foreach (CommandLineOption option in options)
        if (string.Equals(option.Name, name, StringComparison.OrdinalIgnoreCase))
          return option;
      return null;
    }

    ICommandLineOption ICommandLine.GetOption(string name)
    {
      return GetOption(name);
    }

    public void Parse(string commandLine)
    {
      options.Clear();
      executablePath = null;
      argumentLine = string.Empty;
      outputRedirect = null;

      CommandLineOption current = null;
      CommandLineOption unnamed = null;
      bool first = true;
      bool redirect = false;
      int end;
      for (int start = NextToken(commandLine, 0, out end); start >= 0; start = NextToken(commandLine, end, out end))
      {
        string token = commandLine.Substring(start, end - start);
        if (first && IsTreatFirstArgumentAsMain)
        {
          executablePath = ClearQuotes(token);
          argumentLine = commandLine.Substring(end).Trim();
        }
        else
        if (redirect || token[0] == RedirectSign)
        {
          // ">file" or "> file": the file is the rest of the token, or the next token.
          string file = redirect ? token : token.Substring(1);
          redirect = file.Length == 0;
          if (!redirect)
            outputRedirect = ClearQuotes(file);
        }
        else
        if (token[0] == optionSign)
          options.Add(current = new CommandLineOption(token.Substring(1), optionSign, attributeSign));
        else
        {
          if (current == null)
          {
            if (unnamed == null)
              options.Add(unnamed = new CommandLineOption(string.Empty, optionSign, attributeSign));
            current = unnamed;
          }
          current.AddAttribute(token);
        }
        first = false;
      }
    }

    public static string ClearQuotes(string value)
    {
      if (value != null && value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
        return value.Substring(1, value.Length - 2);
      return value;
    }

    public static string AddQuotes(string value)
    {
      if (string.IsNullOrEmpty(value) || value[0] == '"' || value.IndexOfAny(new char[] { ' ', '\t' }) < 0)
        return value;
      return "\"" + value + "\"";
    }

    private bool IsSkipped(string name)
    {
      foreach (string skipped in skippedArguments)
        if (string.Equals(skipped, name, StringComparison.OrdinalIgnoreCase))
          return true;
      return false;
    }

    /// <summary>
    /// Finds the token that starts at or after the index: its start, or -1 at the end of the
    /// line, and the index after it. White space inside double quotes belongs to the token.
    /// </summary>
    private static int NextToken(string commandLine, int index, out int end)
    {
      end = index;
      if (commandLine == null)
        return -1;
      while (index < commandLine.Length && char.IsWhiteSpace(commandLine[index]))
        index++;
      if (index >= commandLine.Length)
        return -1;
      bool quoted = false;
      end = index;
      for (; end < commandLine.Length; end++)
      {
        char ch = commandLine[end];
        if (ch == '"')
          quoted = !quoted;
        else
        if (!quoted && char.IsWhiteSpace(ch))
          break;
      }
      return index;
    }
  }
}
