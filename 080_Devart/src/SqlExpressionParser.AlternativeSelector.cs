internal partial class SqlExpressionParser : Devart.Data.Internal.Parser.SqlParserBase
{
	/// <summary>
	/// Points the inherited table fields at static tables of SqlExpressionParser. Every selector
	/// therefore shares the same arrays, and a change through one instance affects all of them.
	/// </summary>
	protected class AlternativeSelector : Antlr.Runtime.Dfa
	{
		public AlternativeSelector(Antlr.Runtime.BaseRecognizer recognizer)
		{
			Recognizer = recognizer;
			TokenTypeLimit = 36;
			EofTransitions = SqlExpressionParser.DfaTableCfr;
			Transitions = SqlExpressionParser.DfaTableCfs;
			MinChars = SqlExpressionParser.DfaTableCft;
			MaxChars = SqlExpressionParser.DfaTableCfu;
			AcceptStates = SqlExpressionParser.DfaTableCfv;
			SpecialStates = SqlExpressionParser.DfaTableCfw;
			TransitionTable = SqlExpressionParser.DfaTableCgd;
		}

		/// <summary>
		/// Fixed description of the decision this selector predicts.
		/// </summary>
		public override string GetSourceName()
		{
			return "456:15: ( enclosedArgumentList )?";
		}
	}
}
