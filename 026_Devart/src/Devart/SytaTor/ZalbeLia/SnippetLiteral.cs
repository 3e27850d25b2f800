/*
 * Adds a default text to the id and tooltip of a snippet substitution. A null or empty default is
 * stored as a single space. Clone rebuilds the literal from its values and copies positions
 * through CopyTo.
 */
using System;

namespace Devart.SytaTor.ZalbeLia
{
	public class SnippetLiteral : SnippetSubstitution
	{
		private string defaultValue;

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public SnippetLiteral(string id, string tooltip, string defaultValue)
			: base(id, tooltip)
		{
			// Replacing null or empty with one space means DefaultValue never returns null or
			// empty.
			this.defaultValue = String.IsNullOrEmpty(defaultValue) ? " " : defaultValue;
		}

		public string DefaultValue
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return defaultValue; }
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			// The stored value is already normalised, so passing it to the constructor leaves it
			// unchanged.
			SnippetLiteral literal = new SnippetLiteral(this.Id, this.Tooltip, this.defaultValue);
			CopyTo(literal);
			return literal;
		}
	}
}
