using System;

namespace Devart.SytaTor.TextComparer
{
	/// <summary>
	/// Representation of code lexical parser default options.
	/// </summary>
	public class CodeLexicalParserOptions : TextLexicalParserOptions
	{
		/// <summary>
		/// CodeLexicalParser.Parse requires options of this type and throws for any other.
		/// </summary>
		private Boolean ignoreComments;

		#region constructors

		/// <summary>
		/// Creates new instance of <see cref="CodeLexicalParserOptions"/> and initializes it with default values.
		/// </summary>
		public CodeLexicalParserOptions()
		{
			// Comments are compared by default.
			this.ignoreComments = false;
		}

		#endregion

		#region interface implementation

		/// <summary>
		/// Determines whether parser should consider comments as LexemType.Ignored or not.
		/// </summary>
		public Boolean IgnoreComments
		{
			get { return this.ignoreComments; }
			set { this.ignoreComments = value; }
		}

		#endregion
	}
}
