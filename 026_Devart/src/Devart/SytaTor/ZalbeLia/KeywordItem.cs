/*
 * Describes a keyword offered as a completion item, holding its token number, its text and its
 * category flags. Each Is property tests one flag of the category, and filtering matches on the
 * text alone.
 */
using System;
using System.Diagnostics;
using Devart.SytaTor.SqlParser;

namespace Devart.SytaTor.ZalbeLia
{
	[DebuggerDisplay("Text = {Text} Category = {category}")]
	public class KeywordItem : ICompletionItem, IFilterableItem
	{
		readonly int _token;
		readonly string _text;
		readonly TokenCategory _category;

		public KeywordItem(int token, string text, TokenCategory tokenCategory)
		{
			// Null or empty text is rejected here, so Text and FilterParts always hold at least
			// one character unless a subclass overrides Text.
			if (string.IsNullOrEmpty(text))
			{
				throw new InvalidOperationException();
			}
			_token = token;
			_text = text;
			_category = tokenCategory;
		}

		public int Token
		{
			get { return _token; }
		}

		public TokenCategory Category
		{
			get { return _category; }
		}

		public bool IsCommand
		{
			// HasFlag is true when every bit of Command is set, so a category that combines
			// Command with other flags still counts as a command.
			get { return _category.HasFlag(TokenCategory.Command); }
		}

		public bool IsFunction
		{
			get { return _category.HasFlag(TokenCategory.Function); }
		}

		public bool IsDataType
		{
			get { return _category.HasFlag(TokenCategory.DataType); }
		}

		public bool IsCharset
		{
			get { return _category.HasFlag(TokenCategory.Charset); }
		}

		public int ImageIndex
		{
			get { return 1417; }
		}

		public int OverlayIndex
		{
			get { return -1; }
		}

		public virtual string Text
		{
			get { return _text; }
		}

		public bool CanSelectAsBestMatch => true;
		/// <summary>
		/// Each access builds a new one-element array holding the current Text.
		/// </summary>
		public string[] FilterParts => new[] { Text };
	}
}
