/*
 * Records a failure where no alternative of a parser decision matched, keeping the decision
 * number, a description of its input and the start position; ToString shows the offending symbol
 * beside that input in brackets.
 */
using System;

namespace Antlr.Runtime
{
  [Serializable]
  internal class NoViableAltError : RecognitionError
  {
    public int DecisionNumber;
    public string DecisionInput;
    public int StartPosition;

    public NoViableAltError()
    {
    }

    public NoViableAltError(string decisionInput, int decisionNumber, int startPosition, IIntStream input)
      : base(input)
    {
      this.DecisionInput = decisionInput;
      this.DecisionNumber = decisionNumber;
      this.StartPosition = startPosition;
    }

    public override string ToString() => "NoViableAltException(" + this.GetOffendingSymbol() + "!=[" + this.DecisionInput + "])";
  }
}
