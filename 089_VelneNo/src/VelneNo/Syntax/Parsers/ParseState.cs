/*
 * Pairs a settable source string with an untyped ArrayList of items that starts empty.
 */
using System.Collections;

namespace VelneNo.Syntax.Parsers
{
	internal class ParseState
	{
		private string source;
		private ArrayList items;
		public ParseState()
		{
			this.items = new ArrayList();
		}

		/// <summary>
		/// Chaining to the parameterless constructor ensures Items is never null here either.
		/// </summary>
		public ParseState(string source) : this()
		{
			this.source = source;
		}

		public string Source
		{
			get
			{
				return this.source;
			}
			set
			{
				this.source = value;
			}
		}

		public ArrayList Items
		{
			get
			{
				return this.items;
			}
		}
	}
}
