namespace VelneNo.Syntax.Parsers
{
  /// <summary>
  /// Token ids of the C-family lexer that JsParser reads (keywords in alphabetical order up to
  /// JsParser.LastKeywordToken = 88, then punctuators and literals). The values are the ones
  /// JsParser's own token constants name (TokenClass = 13, TokenConst = 14, TokenDefault = 17,
  /// TokenDelegate = 18, TokenEnum = 22, TokenInterface = 37, TokenPrivate..TokenPublic = 50..52,
  /// TokenStatic = 62, TokenVolatile = 79, TokenOpenSquare = 91, TokenOpenParen = 93,
  /// TokenCloseParen = 94, TokenDot = 95, TokenComma = 96, TokenSemicolon = 99,
  /// TokenAssign = 104, TokenLess = 105, TokenGreater = 106, TokenIdentifier = 143); the other
  /// keywords take their alphabetical places between those.
  /// </summary>
  internal enum CsLexerToken
  {
    Abstract = 0,
    Break = 5,
    Byte = 6,
    Case = 7,
    Catch = 8,
    Char = 9,
    Class = 13,
    Consts = 14,
    Continue = 15,
    Default = 17,
    Delegate = 18,
    Do = 19,
    Double = 20,
    Else = 21,
    Enum = 22,
    False = 26,
    Finally = 27,
    Float = 29,
    For = 30,
    Goto = 32,
    If = 33,
    Int = 36,
    Interface = 37,
    Long = 41,
    New = 43,
    Null = 44,
    Private = 50,
    Protected = 51,
    Public = 52,
    Return = 55,
    Short = 58,
    Static = 62,
    Switch = 65,
    This = 66,
    Throw = 67,
    True = 68,
    Try = 69,
    Void = 78,
    Volatile = 79,
    While = 80,
    Open_bracket = 91,
    Open_parens = 93,
    Close_parens = 94,
    Dot = 95,
    Comma = 96,
    Semicolon = 99,
    Assign = 104,
    Op_lt = 105,
    Op_gt = 106,
    Identifier_Literal = 143
  }
}
