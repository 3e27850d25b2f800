using System;
using System.Collections.Generic;

namespace Devart.LinqInsight
{
	/// <summary>
	/// The tokenizer of the C#, Visual Basic and SQL texts that the package shows: white space,
	/// comments, string and number literals, keywords of the language, identifiers, and single
	/// characters as Other.
	/// </summary>
	internal sealed class Tokenizer : ITokenizer
	{
		private readonly HashSet<string> keywords;
		private readonly string lineComment;
		private readonly bool blockComments;
		private readonly bool verbatimStrings;
		private string text = string.Empty;
		private int position;
		private int line;

		internal Tokenizer(IEnumerable<string> keywords, bool ignoreCase, string lineComment, bool blockComments, bool verbatimStrings)
		{
			this.keywords = new HashSet<string>(keywords, ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
			this.lineComment = lineComment;
			this.blockComments = blockComments;
			this.verbatimStrings = verbatimStrings;
		}

		public Token CurrentToken { get; private set; }
		public int StartPos { get; private set; }
		public int EndPos { get; private set; }
		public int StartLine { get; private set; }
		public int EndLine { get; private set; }

		public void Reset(string text)
		{
			this.text = text ?? string.Empty;
			position = 0;
			line = 0;
			StartPos = EndPos = 0;
		}

		public string GetCurrentValue()
		{
			return text.Substring(StartPos, EndPos - StartPos);
		}

		public bool Advance()
		{
			if (position >= text.Length)
				return false;
			StartPos = position;
			StartLine = line;
			char c = text[position];
			if (char.IsWhiteSpace(c))
			{
				CurrentToken = Token.WhiteSpace;
				while (position < text.Length && char.IsWhiteSpace(text[position]))
					position++;
			}
			else if (At(lineComment))
			{
				CurrentToken = Token.SingleLineComment;
				while (position < text.Length && text[position] != '\n')
					position++;
			}
			else if (blockComments && At("/*"))
			{
				CurrentToken = Token.MultiLineComment;
				int end = text.IndexOf("*/", position + 2, StringComparison.Ordinal);
				position = end < 0 ? text.Length : end + 2;
			}
			else if (verbatimStrings && At("@\""))
			{
				CurrentToken = Token.VerbatimStringLiteral;
				position++;
				ReadQuoted('"', true);
			}
			else if (c == '"' || c == '\'')
			{
				CurrentToken = Token.StringLiteral;
				ReadQuoted(c, !verbatimStrings);
			}
			else if (char.IsDigit(c))
			{
				CurrentToken = Token.NumberLiteral;
				while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '.'))
					position++;
			}
			else if (char.IsLetter(c) || c == '_' || c == '@' || c == '[' && !verbatimStrings)
			{
				position++;
				if (c == '[')
					while (position < text.Length && text[position] != ']' && text[position] != '\n')
						position++;
				while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_' || c == '[' && text[position] == ']'))
					position++;
				CurrentToken = keywords.Contains(text.Substring(StartPos, position - StartPos)) ? Token.Keyword : Token.Identifier;
			}
			else
			{
				CurrentToken = Token.Other;
				position++;
			}
			EndPos = position;
			for (int i = StartPos; i < EndPos; i++)
				if (text[i] == '\n')
					line++;
			EndLine = line;
			return true;
		}

		private bool At(string prefix)
		{
			return prefix != null && string.CompareOrdinal(text, position, prefix, 0, prefix.Length) == 0;
		}

		/// <summary>
		/// A doubled quote stands for the quote itself where doubling is the escape; else a
		/// backslash escapes the next character.
		/// </summary>
		private void ReadQuoted(char quote, bool doubledQuotes)
		{
			position++;
			while (position < text.Length)
			{
				char c = text[position++];
				if (!doubledQuotes && c == '\\' && position < text.Length)
					position++;
				else if (c == quote)
				{
					if (doubledQuotes && position < text.Length && text[position] == quote)
						position++;
					else
						return;
				}
				else if (c == '\n' && quote == '\'' )
					return;
			}
		}
	}
}
