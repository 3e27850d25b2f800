/*
 * Records a parse failure where one specific token type was expected; the base constructor
 * captures the position details from the input stream.
 */
using System;

namespace Antlr.Runtime
{
  [Serializable]
  internal class MismatchedTokenException : RecognitionError
  {
    public int ExpectedType;

    public MismatchedTokenException()
    {
    }

    public MismatchedTokenException(int expectedType, IIntStream input)
      : base(input)
    {
      this.ExpectedType = expectedType;
    }
  }
}
