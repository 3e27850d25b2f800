using System;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
	/// <summary>
	/// Representation of lexical parser default options.
	/// </summary>
	public class TextLexicalParserOptions : ILexicalParserOptions
	{
		#region constructors

		/// <summary>
		/// Creates new instance of <see cref="TextLexicalParserOptions"/> and initializes it with default values.
		/// </summary>
		public TextLexicalParserOptions()
		{
			// Symbol comparison defaults to character level. IgnoreCase and IgnoreSpaces default
			// to false.
			this.SymbolComparison = SymbolComparisonType.Character;
		}

		#endregion //constructors

		#region interface implementation

		private bool ignoreCase;

		/// <summary>
		/// Gets or sets a value indicating whether case should be ignored.
		/// </summary>
		public bool IgnoreCase
		{
			get { return this.ignoreCase; }
			set { this.ignoreCase = value; }
		}


		/// <summary>
		/// CodeLexicalParser.Parse switches this off for whitespace and comment tokens and back on,
		/// so it can change during parsing.
		/// </summary>
		private Boolean ignoreSpaces;

		/// <summary>
		/// Determines whether parser should consider whitespaces as LexemType.Ignored or not.
		/// </summary>
		public Boolean IgnoreSpaces
		{
			get { return this.ignoreSpaces; }
			set { this.ignoreSpaces = value; }
		}


		private SymbolComparisonType symbolComparison;

		/// <summary>
		/// Gets or sets a value indicating symbol comparison level.
		/// </summary>
		public SymbolComparisonType SymbolComparison
		{
			get { return this.symbolComparison; }
			set { this.symbolComparison = value; }
		}

		#endregion
	}
}
