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

    /// <summary>The formatting options (the text case of each kind of word, ...).</summary>
    IOptionGroup Options { get; }

    /// <summary>The word in the text case that the option named gives (a keyword's by default).</summary>
    string FormatWord(string word, string textCaseOption = "TextCase_Keyword");

    string FormatWordCase(string word, TextCase textCase);

    /// <summary>
    /// Formats the text by the options (the language's own when null), parsed from the rule;
    /// splitStatements false keeps the text one statement (a routine's body), which ends with the
    /// delimiter given; ansiQuotes reads double quotes as name quotes.
    /// </summary>
    string FormatText(string text, IOptionGroup options, bool splitStatements, StartParseRule rule, string delimiter, bool ansiQuotes);

    /// <summary>Formats the text by the options (the language's own when null) as the settings say.</summary>
    string FormatText(string text, IOptionGroup options, CodeFormatterSettings settings);
  }
}
