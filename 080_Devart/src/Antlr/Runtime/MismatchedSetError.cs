/*
 * Records a parse failure where the current input symbol was not in an expected token set, and
 * ToString prints the offending symbol next to that set.
 */
using System;

namespace Antlr.Runtime
{
  [Serializable]
  internal class MismatchedSetError : RecognitionError
  {
    public TokenBitSet ExpectedSet;

    public MismatchedSetError()
    {
    }

    public MismatchedSetError(TokenBitSet expectedSet, IIntStream input)
      : base(input)
    {
      this.ExpectedSet = expectedSet;
    }

    public override string ToString() => "MismatchedSetException(" + this.GetOffendingSymbol() + "!=" + this.ExpectedSet + ")";
  }
}
