namespace Antlr.Runtime
{
  /// <summary>
  /// A prediction automaton under the names that the generated Sql92 parser's pieces use (its
  /// decision classes derive from it): DfaPredictor, with its special-state handler taken as a
  /// handler of this type.
  /// </summary>
  internal abstract class Dfa : DfaPredictor
  {
    public delegate int SpecialStateTransitionHandler(Dfa dfa, int state, IIntStream input);

    public SpecialStateTransitionHandler SpecialStateTransition
    {
      set { SpecialStateHandler = (dfa, state, input) => value(this, state, input); }
    }

    public string Description() => GetSourceName();

    public void Error(NoViableAltError error) => OnError(error);

    /// <summary>
    /// Predicts the alternative at the current token (the stream is left where it was).
    /// </summary>
    public int a(IIntStream input) => Predict(input);
  }
}
