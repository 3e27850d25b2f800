namespace VelneNo.Syntax.Lexer
{
  /// <summary>A lexer's scheme as the editor reads it (Language implements it): its styles.</summary>
  internal interface ILexScheme
  {
    ILexStyles Styles { get; }
  }
}
