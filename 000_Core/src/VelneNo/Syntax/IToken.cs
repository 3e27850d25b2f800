using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// One token of a snippet (TokenEntry implements it): its value.
  /// </summary>
  internal interface IToken
  {
    string Value();

    void Value(string value);
  }
}
