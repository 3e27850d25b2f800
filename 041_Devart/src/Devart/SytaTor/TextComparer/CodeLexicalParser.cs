using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
	/// <summary>
	/// Parent for all of code lexical parsers.
	/// </summary>
	public abstract class CodeLexicalParser : TextLexicalParser
	{
		/// <summary>
		/// Creates wrapped lexical parser for current language.
		/// </summary>
		/// <param name="text">A value that represents the text to be parsed.</param>
		/// <returns>Specified wrap for current lexical parser.</returns>
		/// <remarks>When you are inherit this class, you should override this method,
		/// and return the parser, specified for the certain language.
		/// 
		/// If wrap is not created (i.e. this method returns null),
		/// then lexems will be splited by <see cref="TextLexicalParser.Parse"/>.
		/// </remarks>
		public abstract IWrappedParser CreateLexicalParser(string text);

		public override List<LexemsString> Parse(string text)
		{
			// Options must be CodeLexicalParserOptions. Any other type throws before parsing
			// starts.
			var options = Options as CodeLexicalParserOptions;
			if (options == null)
			{
				throw new InvalidOperationException("Options should conform to CodeLexicalParserOptions.");
			}

			// A null wrap falls back to plain text parsing. The using statement tolerates null.
			using (var wraped = CreateLexicalParser(text))
			{
				if (wraped == null)
				{
					return base.Parse(text);
				}

				// Shares the same options object, so the temporary IgnoreSpaces change below is
				// seen by both.
				wraped.Options = this.Options;

				var lexem_str = new List<LexemsString>();

				var lastLine = 0;

				bool inRegion = false;

				List<LexemItem> items = new List<LexemItem>();

				while (wraped.NextToken())
				{
					// A token starting on a later line than the last one ended closes the current
					// line. Region marking stops there.
					if (lastLine < wraped.StartLine)
					{
						AddLexemsSafely(lexem_str, items.ToArray(), options);
						items.Clear();
						inRegion = false;
					}
					var lexType = wraped.TokenType;

					// After a Region token, the rest of that line is typed Region too.
					if (inRegion)
					{
						lexType = LexemType.Region;
					}
					if (lexType == LexemType.Region)
					{
						inRegion = true;
					}

					if (wraped.IsCompoundToken)
					{
						AddLexemsSafely(items, wraped.Token, lexType);
					}
					else
					{
						bool ignoredSpaces = false;

						// Whitespace and comment tokens keep their own type rather than Ignore.
						// The flag is switched off here and restored after.
						if ((lexType == LexemType.Whitespace
							|| lexType == LexemType.Comment)
							&& options.IgnoreSpaces)
						{
							options.IgnoreSpaces = false;
							ignoredSpaces = true;
						}

						if (options.SymbolComparison == SymbolComparisonType.Word)
						{
							ParseStringByWords(wraped.Token, items, lexType);
						}
						else
						{
							string str = wraped.Token;

							for (int i = 0; i < str.Length; i++)
							{
								char ch = str[i];

								// Null characters are dropped. Only a line with no other items
								// gets Eof.
								if (ch != '\0')
								{
									if (options.IgnoreSpaces && char.IsWhiteSpace(ch))
									{
										items.Add(new LexemItem(ch, LexemType.Ignore));
									}
									else
									{
										items.Add(new LexemItem(ch, lexType));
									}
								}
								else if (items.Count == 0)
								{
									items.Add(LexemItem.Eof);
								}
							}
						}

						if (ignoredSpaces)
						{
							options.IgnoreSpaces = true;
							ignoredSpaces = false;
						}
					}

					// A token spanning lines is split at line separators. A second separator right
					// after the first stays with it, as in \r\n.
					if (lastLine == wraped.StartLine && lastLine < wraped.EndLine
						|| wraped.StartLine < wraped.EndLine)
					{
						var start = 0;

						for (int i = 0; i < items.Count; i++)
						{
							if (!items[i].IsLineSeparator)
							{
								continue;
							}

							i++;

							if (i < items.Count)
								if (items[i].IsLineSeparator)
									i++;

							// A cut is made only while at least one item follows it. The tail
							// waits for the next flush.
							if (i < items.Count)
							{
								AddLexemsSafely(lexem_str, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(items, start), i - start)), options);
								start = i;
								i--;
							}
						}

						// Drops the prefix already added as lines, so it is not emitted twice.
						if (start > 0 && start < items.Count)
						{
							items.RemoveRange(0, start);
						}
					}

					lastLine = wraped.EndLine;
				}

				// The last line is flushed even when it is empty.
				AddLexemsSafely(lexem_str, items.ToArray(), options);
				items.Clear();

				return lexem_str;
			}
		}

		private void AddLexemsSafely(List<LexemsString> lexemString, LexemItem[] lexems, CodeLexicalParserOptions options)
		{
			// An empty line still gets its own entry.
			if (lexems.Length == 0)
			{
				lexemString.Add(new LexemsString(lexems));
				return;
			}

			// When ignoring spaces and the line ends with ignored items, trailing whitespace turns
			// to Ignore. A line of only whitespace becomes a single ignored space.
			if (options.IgnoreSpaces && lexems.Length != 0 && lexems[lexems.Length - 1].Type == LexemType.Ignore)
			{
				bool lastLinItem = true;

				for (int i = lexems.Length - 2; i >= 0; i--)
				{
					if (lexems[i].Type != LexemType.Ignore)
					{
						LexemItem lst = lexems[i];
						if (lst.IsWhitespace)
						{
							lexems[i] = new LexemItem(lst, LexemType.Ignore);
						}
						else
						{
							lastLinItem = false;
							break;
						}
					}
				}

				if (lastLinItem)
				{
					lexemString.Add(new LexemsString(new LexemItem[] { new LexemItem(' ', LexemType.Ignore) }));
					return;
				}
			}

			lexemString.Add(new LexemsString(lexems));
		}

		/// <summary>
		/// Creates options for code lexical parser.
		/// </summary>
		/// <returns>A new instance of <see cref="CodeLexicalParserOptions"/>.</returns>
		protected override ILexicalParserOptions CreateOptions()
		{
			return new CodeLexicalParserOptions();
		}
	}
}
