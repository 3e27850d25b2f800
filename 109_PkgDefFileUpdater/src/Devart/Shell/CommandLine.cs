using System.Collections.Generic;
using System.Text;

namespace Devart.Shell
{
  /// <summary>
  /// Splits a command line into options. A token that starts with the option sign opens an option
  /// ("/file:a.pkgdef" or "/file"), and the tokens after it until the next option are its
  /// attributes ("/file a.pkgdef"). Tokens are separated by white space outside double quotes, and
  /// quotes stay in the token for <see cref="CommandLineOption"/> to read.
  /// </summary>
  public class CommandLine
  {
    private readonly char optionSign;
    private readonly char attributeSign = ':';
    private readonly List<CommandLineOption> options = new List<CommandLineOption>();

    public CommandLine(char optionSign)
    {
      this.optionSign = optionSign;
    }

    /// <summary>
    /// When true, the first token before any option is the main argument (for example the program
    /// in Environment.CommandLine) and is left out of <see cref="Options"/>.
    /// </summary>
    public bool IsTreatFirstArgumentAsMain { get; set; } = true;

    public IList<CommandLineOption> Options
    {
      get { return options; }
    }

    public void Parse(string commandLine)
    {
      options.Clear();
      CommandLineOption current = null;
      bool first = true;
      foreach (string token in Split(commandLine))
      {
        if (token[0] == optionSign)
          options.Add(current = new CommandLineOption(token.Substring(1), optionSign, attributeSign));
        else
        if (current != null)
          current.AddAttribute(token);
        else
        if (!(first && IsTreatFirstArgumentAsMain))
          options.Add(new CommandLineOption(token, optionSign, attributeSign));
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

    private static IEnumerable<string> Split(string commandLine)
    {
      StringBuilder token = new StringBuilder();
      bool quoted = false;
      foreach (char ch in commandLine ?? string.Empty)
      {
        if (ch == '"')
          quoted = !quoted;
        if (!quoted && char.IsWhiteSpace(ch))
        {
          if (token.Length > 0)
            yield return token.ToString();
          token.Length = 0;
        }
        else
          token.Append(ch);
      }
      if (token.Length > 0)
        yield return token.ToString();
    }
  }
}
