namespace VelneNo.Common
{
  /// <summary>
  /// The editor's and syntax engine's texts (style names and descriptions, messages, titles).
  /// No resource file holds these texts, so each property answers its own key, the same each time.
  /// </summary>
  internal static class CommonResources
  {
    public static string BackgroundRole
    {
      get { return "BackgroundRole"; }
    }

    public static string BraceBrackets
    {
      get { return "BraceBrackets"; }
    }

    public static string BraceBracketsDescription
    {
      get { return "BraceBracketsDescription"; }
    }

    public static string BraceBracketsViolation
    {
      get { return "BraceBracketsViolation"; }
    }

    public static string BraceBracketsViolationDescription
    {
      get { return "BraceBracketsViolationDescription"; }
    }

    public static string Brackets
    {
      get { return "Brackets"; }
    }

    public static string BracketsDescription
    {
      get { return "BracketsDescription"; }
    }

    public static string BracketsViolation
    {
      get { return "BracketsViolation"; }
    }

    public static string BracketsViolationDescription
    {
      get { return "BracketsViolationDescription"; }
    }

    public static string BuiltInStyle
    {
      get { return "BuiltInStyle"; }
    }

    public static string CDCollate
    {
      get { return "CDCollate"; }
    }

    public static string CDCollateDescription
    {
      get { return "CDCollateDescription"; }
    }

    public static string CntEnum
    {
      get { return "CntEnum"; }
    }

    public static string CntEnumDesc
    {
      get { return "CntEnumDesc"; }
    }

    public static string Comment
    {
      get { return "Comment"; }
    }

    public static string CommentDescription
    {
      get { return "CommentDescription"; }
    }

    public static string CommentStyle
    {
      get { return "CommentStyle"; }
    }

    public static string CommentaryMark
    {
      get { return "CommentaryMark"; }
    }

    public static string CurrentLine
    {
      get { return "CurrentLine"; }
    }

    public static string CurrentLineDescription
    {
      get { return "CurrentLineDescription"; }
    }

    public static string DQString
    {
      get { return "DQString"; }
    }

    public static string DQStringDescription
    {
      get { return "DQStringDescription"; }
    }

    public static string Dates
    {
      get { return "Dates"; }
    }

    public static string DatesDescription
    {
      get { return "DatesDescription"; }
    }

    public static string Declarations
    {
      get { return "Declarations"; }
    }

    public static string DeclarationsDescription
    {
      get { return "DeclarationsDescription"; }
    }

    public static string Default
    {
      get { return "Default"; }
    }

    public static string DoubleLineComment
    {
      get { return "DoubleLineComment"; }
    }

    public static string DoubleLineCommentDescription
    {
      get { return "DoubleLineCommentDescription"; }
    }

    public static string ErrorsExpected
    {
      get { return "ErrorsExpected"; }
    }

    public static string ErrorsUnclosedTag
    {
      get { return "ErrorsUnclosedTag"; }
    }

    public static string ExpectedMessage
    {
      get { return "ExpectedMessage"; }
    }

    public static string ExpectedSuffix
    {
      get { return "ExpectedSuffix"; }
    }

    public static string ForegroundRole
    {
      get { return "ForegroundRole"; }
    }

    public static string GlyphMark
    {
      get { return "GlyphMark"; }
    }

    public static string HTMLComment
    {
      get { return "HTMLComment"; }
    }

    public static string HTMLCommentDescription
    {
      get { return "HTMLCommentDescription"; }
    }

    public static string Hex
    {
      get { return "Hex"; }
    }

    public static string HexDescription
    {
      get { return "HexDescription"; }
    }

    public static string Keyword
    {
      get { return "Keyword"; }
    }

    public static string KeywordStyle
    {
      get { return "KeywordStyle"; }
    }

    public static string LineComment
    {
      get { return "LineComment"; }
    }

    public static string LineCommentDescription
    {
      get { return "LineCommentDescription"; }
    }

    public static string LineError
    {
      get { return "LineError"; }
    }

    public static string LineErrorDescription
    {
      get { return "LineErrorDescription"; }
    }

    public static string NestedComment
    {
      get { return "NestedComment"; }
    }

    public static string NestedCommentDescription
    {
      get { return "NestedCommentDescription"; }
    }

    public static string NonTerminativeSkipLineMarker
    {
      get { return "NonTerminativeSkipLineMarker"; }
    }

    public static string Normal
    {
      get { return "Normal"; }
    }

    public static string NormalDescription
    {
      get { return "NormalDescription"; }
    }

    public static string NormalStyle
    {
      get { return "NormalStyle"; }
    }

    public static string NumberStyle
    {
      get { return "NumberStyle"; }
    }

    public static string Numbers
    {
      get { return "Numbers"; }
    }

    public static string NumbersDescription
    {
      get { return "NumbersDescription"; }
    }

    public static string Operator
    {
      get { return "Operator"; }
    }

    public static string OperatorStyle
    {
      get { return "OperatorStyle"; }
    }

    public static string Operators
    {
      get { return "Operators"; }
    }

    public static string OperatorsDescription
    {
      get { return "OperatorsDescription"; }
    }

    public static string Options
    {
      get { return "Options"; }
    }

    public static string Other
    {
      get { return "Other"; }
    }

    public static string Parentheses
    {
      get { return "Parentheses"; }
    }

    public static string ParenthesesDescription
    {
      get { return "ParenthesesDescription"; }
    }

    public static string ParseErrorMessage
    {
      get { return "ParseErrorMessage"; }
    }

    public static string PunctuationStyle
    {
      get { return "PunctuationStyle"; }
    }

    public static string Reswords
    {
      get { return "Reswords"; }
    }

    public static string ReswordsDescription
    {
      get { return "ReswordsDescription"; }
    }

    public static string SelectedText
    {
      get { return "SelectedText"; }
    }

    public static string SelectedTextDescription
    {
      get { return "SelectedTextDescription"; }
    }

    public static string SourceCodeStyle
    {
      get { return "SourceCodeStyle"; }
    }

    public static string String
    {
      get { return "String"; }
    }

    public static string StringDescription
    {
      get { return "StringDescription"; }
    }

    public static string StringMark
    {
      get { return "StringMark"; }
    }

    public static string StringStyle
    {
      get { return "StringStyle"; }
    }

    public static string Symbols
    {
      get { return "Symbols"; }
    }

    public static string SymbolsDescription
    {
      get { return "SymbolsDescription"; }
    }

    public static string SyntaxErrorText
    {
      get { return "SyntaxErrorText"; }
    }

    public static string Times
    {
      get { return "Times"; }
    }

    public static string TimesDescription
    {
      get { return "TimesDescription"; }
    }

    public static string UnclosedBlockText
    {
      get { return "UnclosedBlockText"; }
    }

    public static string UnclosedMessage
    {
      get { return "UnclosedMessage"; }
    }

    public static string UnexpectedTokenMessage
    {
      get { return "UnexpectedTokenMessage"; }
    }

    public static string Variables
    {
      get { return "Variables"; }
    }

    public static string VariablesDescription
    {
      get { return "VariablesDescription"; }
    }

    public static string VariablesSymbol
    {
      get { return "VariablesSymbol"; }
    }

    public static string VariablesSymbolDescription
    {
      get { return "VariablesSymbolDescription"; }
    }

    public static string aa
    {
      get { return "aa"; }
    }

    public static string aj
    {
      get { return "aj"; }
    }

    public static string ak
    {
      get { return "ak"; }
    }

    public static string al
    {
      get { return "al"; }
    }

    public static string am
    {
      get { return "am"; }
    }

    public static string ba
    {
      get { return "ba"; }
    }

    public static string d0
    {
      get { return "d0"; }
    }

    public static string d1
    {
      get { return "d1"; }
    }

    public static string d2
    {
      get { return "d2"; }
    }

    public static string d3
    {
      get { return "d3"; }
    }

    public static string d4
    {
      get { return "d4"; }
    }

    public static string dc
    {
      get { return "dc"; }
    }

    public static string dd
    {
      get { return "dd"; }
    }

    public static string de
    {
      get { return "de"; }
    }

    public static string df
    {
      get { return "df"; }
    }

    public static string dg
    {
      get { return "dg"; }
    }

    public static string dh
    {
      get { return "dh"; }
    }

    public static string di
    {
      get { return "di"; }
    }

    public static string dj
    {
      get { return "dj"; }
    }

    public static string dl
    {
      get { return "dl"; }
    }

    public static string dm
    {
      get { return "dm"; }
    }

    public static string dn
    {
      get { return "dn"; }
    }

    public static string dq
    {
      get { return "dq"; }
    }

    public static string dw
    {
      get { return "dw"; }
    }

    public static string dx
    {
      get { return "dx"; }
    }

    public static string dy
    {
      get { return "dy"; }
    }

    public static string dz
    {
      get { return "dz"; }
    }

    public static string e
    {
      get { return "e"; }
    }

    public static string l
    {
      get { return "l"; }
    }

    public static string m
    {
      get { return "m"; }
    }

    public static string r
    {
      get { return "r"; }
    }

    public static string s
    {
      get { return "s"; }
    }

    public static string y
    {
      get { return "y"; }
    }

    public static string z
    {
      get { return "z"; }
    }
  }
}
