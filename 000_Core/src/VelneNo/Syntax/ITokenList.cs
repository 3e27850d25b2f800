using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The tokens of a snippet (TokenCollection implements it).
  /// </summary>
  internal interface ITokenList : IList, ICollection, IEnumerable
  {
    IToken AddToken();

    IToken InsertToken(int index);

    IToken TokenAt(int index);
  }
}
