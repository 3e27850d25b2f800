namespace VelneNo.Syntax
{
  /// <summary>
  /// A token as the parsers see it: a node's named property (modifier, type, name, scope marks),
  /// added with SyntaxNode2.AddProperty/AddToken/a9q and found with FindAnnotation/FindProperty/a90.
  /// </summary>
  public interface NodeAnnotation : Token
  {
  }
}
