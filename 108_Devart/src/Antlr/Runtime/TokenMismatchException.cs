/*
 * Parse error that records the token type the parser expected. ToString joins the value of j() and
 * ExpectedType with "!=". The parameterless constructor leaves ExpectedType at 0.
 */
using System;

namespace Antlr.Runtime
{
  [Serializable]
  internal class TokenMismatchException : ParseError
  {
    public int ExpectedType;

    public TokenMismatchException()
    {
    }
    public TokenMismatchException(int expecting, IInputStream input) : base(input)

    {
      ExpectedType = expecting;
    }

    public override string ToString()
    {
      return "MismatchedTokenException(" + j() + "!=" + ExpectedType + ")";
    }
  };
}
