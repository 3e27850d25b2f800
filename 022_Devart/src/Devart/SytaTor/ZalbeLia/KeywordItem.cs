/*
 * Wraps a keyword token, its text and its category flags as a completion entry that can be
 * filtered by its text; the Is properties each read one flag from the category.
 * StringCompletionItem reuses it for plain text with a fixed token, an empty category and no
 * image.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
	[System.Diagnostics.DebuggerDisplay("Text = {Text} Category = {category}")]
	public class KeywordItem : ICompletionItem, IFilterableItem
	{
		private int token;

		private string text;

		private TokenCategory category;

		public KeywordItem(int token, string text, TokenCategory tokenCategory)
		{
			// Null or empty text throws InvalidOperationException, so Text is never empty.
			if (string.IsNullOrEmpty(text))
			{
				throw new InvalidOperationException();
			}
			this.token = token;
			this.text = text;
			this.category = tokenCategory;
		}

		public int Token
		{
			get
			{
				return this.token;
			}
		}

		public TokenCategory Category
		{
			get
			{
				return this.category;
			}
		}

		public bool IsCommand
		{
			get
			{
				// HasFlag is true only when every bit of SelectStatement is set in the category.
				return this.category.HasFlag(TokenCategory.SelectStatement);
			}
		}

		public bool IsFunction
		{
			get
			{
				return this.category.HasFlag(TokenCategory.Function);
			}
		}

		public bool IsDataType
		{
			get
			{
				return this.category.HasFlag(TokenCategory.DataType);
			}
		}

		public bool IsCharset
		{
			get
			{
				return this.category.HasFlag(TokenCategory.Charset);
			}
		}

		public virtual int ImageIndex
		{
			get
			{
				return 1217;
			}
		}

		public int OverlayIndex
		{
			get
			{
				return -1;
			}
		}

		public virtual string Text
		{
			get
			{
				return this.text;
			}
		}

		public bool CanSelectAsBestMatch
		{
			get
			{
				return true;
			}
		}

		public string[] FilterParts
		{
			get
			{
				// Builds a new one-element array on each call, so the whole text is the only part
				// that filtering matches.
				return new string[] { Text };
			}
		}
	}
	public class StringCompletionItem : KeywordItem
	{
		public StringCompletionItem(string text) : base(17, text, TokenCategory.Empty) { }

		public override int ImageIndex
		{
			get
			{
				return -1;
			}
		}
	}
}
