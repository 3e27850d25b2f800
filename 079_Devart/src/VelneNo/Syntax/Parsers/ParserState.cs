/*
 * Pairs an optional name with a token list that is created empty at construction, so the list is
 * never null.
 */
using System.Collections;

namespace VelneNo.Syntax.Parsers
{
	internal class ParserState
	{
		private string name;

		private ArrayList tokens;

		public ParserState()
		{
			this.tokens = new ArrayList();
		}

		public ParserState(string name) : this()
		{
			this.name = name;
		}

		public string Name()
		{
			return this.name;
		}

		public void Name(string value)
		{
			this.name = value;
		}

		public ArrayList Tokens()
		{
			// Returns the stored list itself, so tokens that callers add change this state.
			return this.tokens;
		}
	}
}
