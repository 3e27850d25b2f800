/*
 * A completion item for a language keyword: it holds a token number, its text and a flag-style
 * category. The category is queried through HasFlag, and the text is the only filter part.
 */
namespace Devart.SytaTor.ZalbeLia {
	using System;
	using System.Diagnostics;

	[DebuggerDisplay("Text = {Text} Category = {category}")]
	public class KeywordItem : ICompletionItem, IFilterableItem {
		private int token;
		private String text;
		private TokenCategory category;
		/// <summary>
		/// Null or empty text throws InvalidOperationException, so Text and FilterParts never hold
		/// an empty string.
		/// </summary>
		public KeywordItem(int token, String text, TokenCategory tokenCategory) {
			if (String.IsNullOrEmpty(text))
				throw new InvalidOperationException();
			this.token = token;
			this.text = text;
			this.category = tokenCategory;
		}
		public int Token {
			get { return token; }
		}

		public TokenCategory Category {
			get { return category; }
		}

		/// <summary>
		/// The category is tested with HasFlag, so one item can be a command, a function and a data
		/// type at once when several flags are set.
		/// </summary>
		public bool IsCommand {
			get { return this.category.HasFlag(TokenCategory.Command); }
		}
		public bool IsFunction {
			get { return this.category.HasFlag(TokenCategory.Function); }
		}
		public bool IsDataType {
			get { return this.category.HasFlag(TokenCategory.DataType); }
		}
		public bool IsCharset {
			get { return this.category.HasFlag(TokenCategory.Charset); }
		}

		public int ImageIndex {
			get { return 1217; }
		}

		public int OverlayIndex {
			get { return -1; }
		}

		public virtual string Text {
			get { return text; }
		}

		public bool CanSelectAsBestMatch { get { return true; } }

		/// <summary>
		/// Allocates a new one-element array on each access; because Text is virtual, an override
		/// changes what filtering matches.
		/// </summary>
		public string[] FilterParts {
			get { return new string[] { Text }; }
		}

	}
}
