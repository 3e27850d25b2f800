using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Represents a container of compare infromation of a text file.
	/// </summary>
	public class CompareTextInfo : ICompareTextInfo
	{
		private readonly string _text;
		private readonly ILexicalParser _lexicalParser;
		private readonly IList<ConflictBlock> _conflictBlocks;

		/// <summary>
		/// Initializes a new instance of the <see cref="CompareTextInfo"/> class.
		/// </summary>
		/// <param name="text">The text.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CompareTextInfo(string text)
		{
			_text = text;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CompareTextInfo"/> class.
		/// </summary>
		/// <param name="text">The text to be processed.</param>
		/// <param name="lexicalParser">Instance of language-aware lexical parser.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CompareTextInfo(string text, ILexicalParser lexicalParser, IList<ConflictBlock> conflictBlocks)
		{
			_text = text;
			_lexicalParser = lexicalParser;
			_conflictBlocks = conflictBlocks;
		}

		/// <summary>
		/// Gets the document text lines.
		/// </summary>
		/// <value></value>
		public string[] Lines
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A null text has no lines, while an empty text yields a single "\0" entry.
				if (_text == null)
					return new string[0];
				if (_text.Length == 0)
					return separators;
				return StringSplitHelper.GetLines(_text);
			}
		}

		/// <summary>
		/// Gets a language-aware lexical parser.
		/// </summary>
		/// <value><see cref="ILexicalParser"/> instance or null, if lexical parser is not defined.</value>
		public ILexicalParser LexicalParser
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _lexicalParser; }
		}

		/// <summary>
		/// Gets a string, containing all lines of the document separated by 
		/// <see cref="System.Environment.NewLine"/>.
		/// </summary>
		/// <value>String, containing all lines of the document.</value>
		public string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _text; }
		}

		/// <summary>
		/// Gets a collection of conflict blocks.
		/// </summary>
		/// <value>IList, containing a list of comflict blocks.</value>
		public IList<ConflictBlock> ConflictBlocks
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _conflictBlocks; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetText(int startLine, int endLine)
		{
			// endLine is exclusive: lines 2..5 join lines 2, 3 and 4. Lines is rebuilt on every
			// call.
			return String.Join(Environment.NewLine, Lines, startLine, endLine - startLine);
		}

		/// <summary>
		/// Returned as-is for empty text, so this one shared array is handed to every caller.
		/// </summary>
		private static readonly string[] separators = new string[] { "\0" };
	}
}
