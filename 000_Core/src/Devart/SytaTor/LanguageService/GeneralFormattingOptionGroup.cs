using System.ComponentModel;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.LanguageService
{
  /// <summary>
  /// The "FormattingGeneral" option group that 054's package module makes (no file held it), with the two options its
  /// readers ask (the completion's auto format: a word is formatted as it is typed, and on a comma or semicolon only
  /// when formatting on a delimiter is off).
  /// </summary>
  public class GeneralFormattingOptionGroup : OptionGroup
  {
    [DefaultValue(true), Persistent]
    public bool AutoFormatSingleWord = true;

    [DefaultValue(true), Persistent]
    public bool FormatOnDelimiter = true;
  }
}
