namespace Antlr.Runtime
{
	using System;

	internal abstract class DfaPredictor
	{
		public const bool TraceEnabled = false;

		protected short[] AcceptStates;
		protected int TokenTypeLimit;
		protected short[] Transitions;
		protected short[] EofTransitions;
		protected int[] MaxChars;
		protected int[] MinChars;
        protected BaseRecognizer Recognizer;
		protected short[] SpecialStates;
        public DfaPredictor.SpecialStateCallback SpecialStateHandler;
		protected short[][] TransitionTable;

		protected DfaPredictor()
		{
		}
		
		public virtual void OnError(NoViableAltError nvae)
		{
		}

		/// <summary>
		/// Returns without throwing only while backtracking, and Predict then reports alternative
		/// 0.
		/// </summary>
		protected void NoViableAlt(int s, IIntStream input)
		{
            if ( Recognizer.BacktrackingLevel > 0 )
            {
                /** If we are backtracking, this must find a failed path, not syntax error.
                 */
                Recognizer.Failed = true;
                return ;
            }

			NoViableAltError nvae = new NoViableAltError(GetSourceName(), TokenTypeLimit, s, input);
			OnError(nvae);
			throw nvae;
		}
		
		/// <summary>
		/// Walks the tables from state 0 and returns an accept value of 1 or more as the predicted
		/// alternative. The finally block always rewinds to the mark, so prediction consumes no
		/// tokens for the caller.
		/// </summary>
		public int Predict(IIntStream input)
		{
            int mark = input.Index();
			int s = 0; // we always start at s0
			try
			{
                for (; ; )
                {
                    int specialState = SpecialStates[s];
                    if (specialState >= 0)
                    {
                        // The handler must be set whenever SpecialStates holds non-negative
                        // entries.
                        s = SpecialStateHandler(this, specialState, input);
                        if (s == -1)
                        {
                            NoViableAlt(s, input);
                            return 0;
                        }
                        input.Consume();

                        continue;
                    }

                    if (AcceptStates[s] >= 1)
                        return AcceptStates[s];

                    // look for a normal char transition
                    char c = (char)input.LA(1);
                    if (c >= MinChars[s] && c <= MaxChars[s])
                    {
                        // Rows store only the MinChars..MaxChars range. For example, with a
                        // minimum of 10, token 13 reads entry 3.
                        int snext = TransitionTable[s][c - MinChars[s]]; // move to next state
                        if (snext < 0)
                        {
                            // was in range but not a normal transition
                            // must check EOT, which is like the else clause.
                            // eot[s]>=0 indicates that an EOT edge goes to another
                            // state.
                            if (EofTransitions[s] < 0)
                            {
                                NoViableAlt(s, input);
                                return 0;
                            }
                            s = EofTransitions[s];
                            input.Consume();
                            continue;
                        }

                        s = snext;
                        input.Consume();
                        continue;
                    }

                    if (EofTransitions[s] >= 0) {
						s = EofTransitions[s];
                        input.Consume();
                        continue;
                    }
					
					// EOF Transition to accept state?
					if (c == unchecked((char)BaseToken.EofTokenType) && Transitions[s] >= 0)
						return AcceptStates[Transitions[s]];
					
					// not in range and not EOF/EOT, must be invalid symbol
					NoViableAlt(s, input);
					return 0;
				}
			}
			finally
			{
				input.Seek2(mark);
			}
		}

		public virtual int SpecialTransition(int s, IIntStream input)
		{
			return -1;
		}

		public int GetStartState(int decision, int state)
		{
			return 0;
		}

        public virtual string GetSourceName()
        {
            return "n/a";
        }

		public delegate int SpecialStateCallback(DfaPredictor dfa, int s, IIntStream input);
	}
}
