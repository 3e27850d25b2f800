using System;

namespace Devart.SytaTor.TextComparer
{
	/// <summary>
	/// Represents lexical item.
	/// </summary>
	public struct LexemItem : IEquatable<LexemItem>
	{
		/// <summary>
		/// Flag bits take part in Equals, so Eof differs from a plain '\0' symbol.
		/// </summary>
		[Flags]
		private enum eOptions : byte
		{
			None = 0,
			Word = 1,
			Whitespace = 1 << 1,
			Eof = 1 << 2,
			Significant = 1 << 3,
			LineSeparator = 1 << 4,
		}

		private readonly int hash;

		private readonly ushort length;

		private readonly LexemType type;

		private readonly eOptions flag;

		public static readonly LexemItem Eof = new LexemItem(eOptions.Eof);

		/// <summary>
		/// Creates a new instance of <see cref="LexemItem"/>.
		/// </summary>
		/// <param name="word">The value of the lixem.</param>
		/// <param name="type">Type of the lixem.</param>
		public LexemItem(String word, LexemType type)
		{
			// Length is stored as a ushort, so longer words are rejected.
			if (word.Length > ushort.MaxValue)
			{
				throw new ArgumentException("string is too long");
			}

			this.type = type;
			// The type sits in bits 16 to 23, so the same text with different types hashes
			// differently.
			this.hash = (byte)type << 16 ^ word.GetHashCode();
			this.length = (ushort)word.Length;
			this.flag = eOptions.Word;

			foreach (var symbol in word)
			{
				// One letter, digit or underscore is enough to make the word significant.
				if (this.IsWordSymbol(symbol))
				{
					this.flag |= eOptions.Significant;
					return;
				}
			}
		}

		/// <summary>
		/// Creates a new instance of <see cref="LexemItem"/>.
		/// Lexem type by default is 'Symbol'.
		/// </summary>
		/// <param name="symbol">Value of the lexem.</param>
		public LexemItem(char symbol) : this(symbol, LexemType.Symbol) { }

		/// <summary>
		/// Creates a new instance of <see cref="LexemItem"/>
		/// </summary>
		/// <param name="symbol">Value of the lexem.</param>
		/// <param name="type">Type of the lexem.</param>
		public LexemItem(char symbol, LexemType type)
		{
			this.type = type;
			// A char fills only the low 16 bits, so type and symbol never overlap. 'a' (97) with a
			// type of value 1 gives 65633.
			this.hash = (byte)type << 16 ^ symbol;
			this.length = 1;
			// Whitespace inside a String lexem is not flagged as whitespace.
			this.flag = Char.IsWhiteSpace(symbol) && type != LexemType.String ? eOptions.Whitespace : eOptions.None;

			// \r and \n each count as a line separator on their own.
			if (symbol == '\n' || symbol == '\r')
			{
				this.flag |= eOptions.LineSeparator;
			}

			if (this.IsWordSymbol(symbol))
			{
				this.flag |= eOptions.Significant;
			}
		}

		/// <summary>
		/// Creates a new instance of <see cref="LexemItem"/>.
		/// </summary>
		/// <param name="item">Typed of new lexem item.</param>
		/// <param name="type">Type of the lexem.</param>
		public LexemItem(LexemItem item, LexemType type)
		{
			// Swaps the type bits in the hash. Going from type 1 to 3 xors in 2 << 16 and leaves
			// the text part intact.
			this.hash = item.hash ^ ((byte)item.type ^ (byte)type) << 16;
			this.length = item.length;
			this.type = type;
			this.flag = item.flag;
		}

		/// <summary>
		/// Eof is a '\0' symbol plus the Eof flag.
		/// </summary>
		private LexemItem(eOptions flags) : this('\0')
		{
			this.flag |= flags;
		}

		/// <summary>
		/// Gets value wich shows how long lexem is.
		/// </summary>
		public Int32 Length
		{
			get { return this.length; }
		}

		/// <summary>
		/// Gets the type of the lexem.
		/// </summary>
		public LexemType Type
		{
			get { return this.type; }
		}


		/// <summary>
		/// Gets value which indicates whether current lexem item is word or not.
		/// </summary>
		public Boolean IsWord
		{
			get { return (this.flag & eOptions.Word) != eOptions.None; }
		}


		/// <summary>
		/// Gets whether current lexem item is a whitespace or not.
		/// </summary>
		public Boolean IsWhitespace
		{
			get { return (this.flag & eOptions.Whitespace) != eOptions.None; }
		}


		/// <summary>
		/// Gets value which indicates whether current lexem item is a line separator or not.
		/// </summary>
		public Boolean IsLineSeparator
		{
			get { return (this.flag & eOptions.LineSeparator) != eOptions.None; }
		}

		/// <summary>
		/// Gets value which indicates whether current lexem item is EOF or not.
		/// </summary>
		public Boolean IsEof
		{
			get { return (this.flag & eOptions.Eof) != eOptions.None; }
		}

		/// <summary>
		/// Gets value which indicates whether current lexem item is significant or not.
		/// Significant lexem items contain a letter, a digit or an underscore.
		/// </summary>
		public Boolean IsSignificant
		{
			get { return (this.flag & eOptions.Significant) != eOptions.None; }
		}


		/// <summary>
		/// Compare of two lexems.
		/// </summary>
		/// <param name="first">First lexem.</param>
		/// <param name="second">Second lexem.</param>
		public static bool operator ==(LexemItem first, LexemItem second)
		{
			return first.Equals(second);
		}

		/// <summary>
		/// Compare of two lexems.
		/// </summary>
		/// <param name="first">First lexem.</param>
		/// <param name="second">Second lexem.</param>
		public static bool operator !=(LexemItem first, LexemItem second)
		{
			return !first.Equals(second);
		}

		/// <summary>
		/// Returns a string that indicates
		/// the type and length of lexem.
		/// </summary>
		/// <returns>A value that indicates type and length of lexem.</returns>
		public override String ToString()
		{
			return String.Format("{0} - ({1})", this.Type, this.length);
		}

		public override int GetHashCode()
		{
			return this.hash;
		}

		private Boolean IsWordSymbol(Char symbol)
		{
			return Char.IsLetterOrDigit(symbol) || symbol == '_';
		}

		public Boolean Equals(LexemItem other)
		{
			// All four fields must match. A matching hash alone is not enough.
			return other.hash == this.hash && other.type == this.type && other.length == this.length && other.flag == this.flag;
		}

		public override bool Equals(object obj)
		{
			if (obj is LexemItem)
			{
				var o = (LexemItem)obj;

				return this.Equals(o);
			}

			return false;
		}
	}
}
