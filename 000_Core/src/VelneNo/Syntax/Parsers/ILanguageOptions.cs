namespace VelneNo.Syntax.Parsers
{
  /// <summary>
  /// The semantic model a parser creates for completion (ParserSchema extends it: the registered
  /// names, types and assemblies). Nothing calls a member through it, so it has none.
  /// </summary>
  internal interface ILanguageOptions
  {
  }
}
