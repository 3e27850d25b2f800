using System;
using Devart.Shell;

namespace Devart.SytaTor.CodeDom
{
  /// <summary>
  /// Formats SQL text by the formatting options of its language.
  /// </summary>
  public interface ICodeFormatter
  {
    string FormatText(string text);

    /// <summary>
    /// Formats the text by the options (the language's own when null), parsed from the rule;
    /// splitStatements false keeps the text one statement (a routine's body), which ends with the
    /// delimiter given; ansiQuotes reads double quotes as name quotes.
    /// </summary>
    string FormatText(string text, IOptionGroup options, bool splitStatements, StartParseRule rule, string delimiter, bool ansiQuotes);
  }
}
