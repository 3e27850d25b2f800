using System.ComponentModel;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The text case of each kind of word in SQL Server's text (ICodeFormatter.Options), by the names
  /// the completion reads: keywords, built-in functions and data types upper case, names as written.
  /// </summary>
  public class SqlServerFormattingOptionGroup : OptionGroup
  {
    [DefaultValue(TextCase.UpperCase), Persistent]
    public TextCase TextCase_Keyword = TextCase.UpperCase;

    [DefaultValue(TextCase.UpperCase), Persistent]
    public TextCase TextCase_Builtin = TextCase.UpperCase;

    [DefaultValue(TextCase.UpperCase), Persistent]
    public TextCase TextCase_DataType = TextCase.UpperCase;

    [DefaultValue(TextCase.NoChange), Persistent]
    public TextCase TextCase_Identifier = TextCase.NoChange;

    [DefaultValue(TextCase.NoChange), Persistent]
    public TextCase TextCase_Alias = TextCase.NoChange;

    [DefaultValue(TextCase.NoChange), Persistent]
    public TextCase TextCase_Variable = TextCase.NoChange;
  }
}
