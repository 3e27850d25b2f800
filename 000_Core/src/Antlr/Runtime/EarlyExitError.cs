using System;

namespace Antlr.Runtime
{
  /// <summary>
  /// Raised when a one-or-more loop of the grammar finds none of its items: it keeps the loop's
  /// decision number.
  /// </summary>
  [Serializable]
  internal class EarlyExitError : RecognitionError
  {
    public int DecisionNumber;

    public EarlyExitError(int decisionNumber, IIntStream input)
      : base(input)
    {
      DecisionNumber = decisionNumber;
    }

    public override string ToString() => "EarlyExitException(" + DecisionNumber + ")";
  }
}
