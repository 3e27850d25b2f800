using Devart.Shell;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// SQL Server's code formatter (the language service's, and the one the completion resolves): it
  /// puts words in the text case its options give. A text keeps its layout, as written (no file
  /// holds SQL Server's layout rules); it is only trimmed as the settings say.
  /// </summary>
  public class SqlServerCodeFormatter : ICodeFormatter
  {
    private readonly IOptionGroup options = new SqlServerFormattingOptionGroup();

    public IOptionGroup Options
    {
      get { return this.options; }
    }

    public string FormatWord(string word, string textCaseOption = "TextCase_Keyword")
    {
      return this.FormatWordCase(word, this.options.GetValue<TextCase>(textCaseOption));
    }

    public string FormatWordCase(string word, TextCase textCase)
    {
      return word != null && textCase == TextCase.UpperCase ? word.ToUpperInvariant() : word;
    }

    public string FormatText(string text)
    {
      return text;
    }

    public string FormatText(string text, IOptionGroup options, bool splitStatements, StartParseRule rule, string delimiter, bool ansiQuotes)
    {
      return text;
    }

    public string FormatText(string text, IOptionGroup options, CodeFormatterSettings settings)
    {
      if (text == null || settings == null)
        return text;
      switch (settings.TrimMode)
      {
        case FormatTrimMode.Left: return text.TrimStart();
        case FormatTrimMode.Right: return text.TrimEnd();
        case FormatTrimMode.LeftRight: return text.Trim();
        default: return text;
      }
    }
  }
}
