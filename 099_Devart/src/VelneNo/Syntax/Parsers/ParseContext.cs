/*
 * Holds a parse's source text and a list of items; GetItems returns the same list instance each
 * time, so callers fill it in place.
 */
using System.Collections;

namespace VelneNo.Syntax.Parsers
{
	internal class ParseContext
	{
		private ArrayList items;
		private string text;

		public ParseContext()
        {
			this.items = new ArrayList();
		}

		/// <summary>
		/// Chains to the parameterless constructor so the items list is created here too.
		/// </summary>
		public ParseContext(string text) : this()
        {
			this.text = text;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public string GetText()
        {
			return this.text;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetText(string value)
        {
			this.text = value;
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		public ArrayList GetItems()
        {
			return this.items;
		}
	}
}
