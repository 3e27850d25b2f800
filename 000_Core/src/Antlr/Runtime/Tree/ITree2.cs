namespace Antlr.Runtime.Tree
{
  /// <summary>
  /// A tree node that carries the token it was made from (RecognitionError records that token as
  /// the offending one when the error's input is a tree).
  /// </summary>
  internal interface ITree2
  {
    IToken GetToken();
  }
}
