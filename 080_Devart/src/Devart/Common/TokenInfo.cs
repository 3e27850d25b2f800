/*
 * Holds an immutable token record, made of a category, a text payload and position numbers,
 * derives span sizes from differences between those positions, and provides two shared sentinel
 * instances.
 */
namespace Devart.Common
{
	internal class TokenInfo
	{
		public readonly TokenType Category;
		public readonly object Text;
		public readonly int Line;
		public readonly int EndColumn;
		public readonly int LastIndex;
		public readonly int Column;
		public readonly int Depth;
		public TokenInfo(TokenType category, object text, int line, int endColumn, int lastIndex, int column, int depth)
		{
			Category = category;
			Text = text;
			this.Line = line;
			this.EndColumn = endColumn;
			this.LastIndex = lastIndex;
			this.Column = column;
			this.Depth = depth;
		}
		public override string ToString()
		{
			// A null Text returns string.Empty instead of throwing, so NullToken prints the same
			// as EmptyToken.
			if(Text == null)
			{
				return string.Empty;
			}
			return Text.ToString();
		}
		public int Length()
		{
			// Width from Column to EndColumn, e.g. Column 4 and EndColumn 9 give 5; if EndColumn
			// is below Column the negative result is returned as is.
			return this.EndColumn - this.Column;
		}
		public virtual int Begin()
		{
			return this.Column;
		}
		public virtual int Extra()
		{
			return this.Depth;
		}
		public virtual int Size()
		{
			// Measured to LastIndex rather than EndColumn, so it can differ from Length for the
			// same token.
			return this.LastIndex - this.Column;
		}

		/// <summary>
		/// Both sentinels have every position at zero and differ only in category and in empty
		/// versus null text.
		/// </summary>
		public static TokenInfo EmptyToken = new TokenInfo(global::Devart.Common.TokenType.i, "", 0, 0, 0, 0, 0);
		public static TokenInfo NullToken = new TokenInfo(global::Devart.Common.TokenType.j, null, 0, 0, 0, 0, 0);
	}
}
