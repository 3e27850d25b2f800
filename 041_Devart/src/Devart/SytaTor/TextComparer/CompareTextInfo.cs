/*
 * Wraps one side's text with its optional lexical parser and conflict blocks, and splits the text
 * into lines on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Utils;
namespace Devart.SytaTor.TextComparer
{
	public class CompareTextInfo : ICompareTextInfo
	{
		private readonly string text;

		private readonly ILexicalParser lexicalParser;

		private readonly IList<ConflictBlock> conflictBlocks;

		private static readonly string[] emptyLines = new string[1] { "\0" };

		/// <summary>
		/// Computed on every access, so callers should keep the result rather than read it in a
		/// loop. Null text gives no lines, while empty text gives one shared single-element array
		/// and so still counts as one line.
		/// </summary>
		public string[] Lines
		{
			get
			{
				if (text == null)
				{
					return new string[0];
				}
				if (text.Length == 0)
				{
					return emptyLines;
				}
				return StringSplitHelper.GetLines(text);
			}
		}

		public ILexicalParser LexicalParser => lexicalParser;

		public string Text => text;

		public IList<ConflictBlock> ConflictBlocks => conflictBlocks;

		public CompareTextInfo(string text)
		{
			this.text = text;
		}

		public CompareTextInfo(string text, ILexicalParser lexicalParser, IList<ConflictBlock> conflictBlocks)
		{
			this.text = text;
			this.lexicalParser = lexicalParser;
			this.conflictBlocks = conflictBlocks;
		}

		/// <summary>
		/// Joins lines [startLine, endLine) with Environment.NewLine, splitting the text again on
		/// each call.
		/// </summary>
		public string GetText(int startLine, int endLine)
		{
			return string.Join(Environment.NewLine, Lines, startLine, endLine - startLine);
		}
	}
}
