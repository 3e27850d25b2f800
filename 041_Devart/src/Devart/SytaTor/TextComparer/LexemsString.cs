using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Linq;

namespace Devart.SytaTor.TextComparer
{
	/// <summary>
	/// Ensures that the same instances of LexemsString return same results when accessing SortedLexemHashes
	/// and other lazily calculated values.
	/// </summary>
	public class LexemsString : IEnumerable<LexemItem>
	{
		/// <summary>
		/// The array is stored as given, and Substring can return this same instance.
		/// </summary>
		readonly LexemItem[] lexemsString;
		/// <summary>
		/// Cached values are computed on first use and never reset, so the items must not change
		/// afterwards.
		/// </summary>
		int? allHashCode;
		int? hashCode;
		int significantCount;
		int[] sortedLexemHashes;

		/// <summary>
		/// Creates new instance of <see cref="LexemsString"/> class with no lexems.
		/// </summary>
		public LexemsString() : this(new LexemItem[] {})
		{
		}

		/// <summary>
		/// -1 marks AllLength as not yet computed.
		/// </summary>
		int calculatedAllLength = -1;

		/// <summary>
		/// Creates a new instance of <see cref="LexemsString"/> class with stated lexems.
		/// </summary>
		public LexemsString(LexemItem[] lexemsString)
		{
			this.lexemsString = lexemsString;
		}

		/// <summary>
		/// Gets sorted array of hashes of the lexems.
		/// If there are significant items, then significant items are used, otherwise the other items are used;
		/// of more than eight items only the first four and the last four are kept.
		/// </summary>
		public int[] SortedLexemHashes
		{
			get
			{
				this.CalculateSortedLexemHashes();
				return this.sortedLexemHashes;
			}
		}

		/// <summary>
		/// Gets significant lexem count.
		/// </summary>
		public int SignificantLexemCount
		{
			get
			{
				this.CalculateSortedLexemHashes();
				return this.significantCount;
			}
		}

		#region StringBuilder-like functions

		/// <summary>
		/// Compare of two <see cref="LexemsString"/>.
		/// </summary>
		public static bool operator ==(LexemsString elem1, LexemsString elem2)
		{
			if ((object)elem1 == null && (object)elem2 == null)
			{
				return true;
			}
			if ((object)elem1 == null || (object)elem2 == null)
			{
				return false;
			}
			// Reaches Equals, which compares hash codes only.
			return elem1.Equals(elem2);
		}

		/// <summary>
		/// Compare of two <see cref="LexemsString"/>.
		/// </summary>
		public static bool operator !=(LexemsString elem1, LexemsString elem2)
		{
			return !(elem1 == elem2);
		}

		/// <summary>
		/// Gets length of the <see cref="LexemsString"/>.
		/// </summary>
		public int Length
		{
			get { return this.lexemsString.Length; }
		}

		/// <summary>
		/// Gets AllLength of the <see cref="LexemsString"/>.
		/// </summary>
		public int AllLength
		{
			get
			{
				if (calculatedAllLength == -1)
				{
					// Sums lexem lengths, so a word lexem counts all its characters.
					calculatedAllLength = 0;
					for (int i = 0; i < Length; i++)
						calculatedAllLength += lexemsString[i].Length;
				}
				return calculatedAllLength;
			}
		}

		/// <summary>
		/// Gets <see cref="LexemItem"/> by given index.
		/// </summary>
		public LexemItem this[int index]
		{
			get
			{
				if (index >= 0 && index < Length)
				{
					return this.lexemsString[index];
				}
				throw new ArgumentOutOfRangeException("index");
			}
		}

		/// <summary>
		/// Returns true if text is empty or consists only of spaces.
		/// </summary>
		public bool IsEmptyOrWhiteSpace()
		{
			// An empty string counts as whitespace only.
			foreach (LexemItem i in this)
				if (!i.IsWhitespace)
					return false;
			return true;
		}

		/// <summary>
		/// Returns a new instance of <see cref="LexemsString"/> with same items as this instance,
		/// but with length specified.
		/// </summary>
		/// <param name="startIndex">Start item index.</param>
		/// <param name="length">Length of the new instance.</param>
		public LexemsString Substring(int startIndex, int length)
		{
			// When the requested length equals the whole length, this instance is returned as is,
			// whatever startIndex is.
			if (this.Length == length)
			{
				return this;
			}
			var les = new LexemItem[length];

			for (int i = 0; i < length; i++)
				les[i] = this.lexemsString[i + startIndex];

			return new LexemsString(les);
		}

		IEnumerator<LexemItem> IEnumerable<LexemItem>.GetEnumerator()
		{
			// Enumerates a copy of the items.
			return new List<LexemItem>(this.lexemsString).GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.lexemsString.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Check for equals.
		/// </summary>
		/// <param name="obj">Object for compare.</param>
		/// <returns>True/False.</returns>
		public override bool Equals(object obj)
		{
			if (obj is LexemsString)
			{
				// Two instances are equal whenever their GetHashCode values match.
				return this.GetHashCode() == obj.GetHashCode();
			}

			return base.Equals(obj);
		}

		/// <summary>
		/// Returns a string representation of lexems in LexemsString.
		/// </summary>
		/// <returns>String value of <see cref="LexemItem"/>.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < Length; i++)
			{
				sb.Append(lexemsString[i].ToString());
				if (i != Length - 1)
				{
					sb.Append(';');
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns a significant hash code for this instance.
		/// </summary>
		/// <returns>Significant hash code for this instance.</returns>
		public int GetSignificantHashCode()
		{
			if (!this.allHashCode.HasValue)
			{
				// Only significant lexems count, so changes in punctuation or spacing leave this
				// value unchanged.
				this.allHashCode = HashUtils.GetHashCode(this.lexemsString, lexem => lexem.IsSignificant);
			}

			return this.allHashCode.Value;
		}

		/// <summary>
		/// Returns hash code of this instance.
		/// </summary>
		/// <returns>Hash code of this instance.</returns>
		public override int GetHashCode()
		{
			if (!this.hashCode.HasValue)
			{
				// Eof lexems are left out, so an Eof marker does not change a line's hash.
				this.hashCode = HashUtils.GetHashCode(this.lexemsString, lexem => !lexem.IsEof);
			}
			return this.hashCode.Value;
		}

		private void CalculateSortedLexemHashes()
		{
			if (this.sortedLexemHashes == null)
			{
				var bagSignificant = new List<int>(this.lexemsString.Length);
				var bagOther = new List<int>(this.lexemsString.Length);

				foreach (var lexemItem in lexemsString)
				{
					if (lexemItem.IsSignificant)
					{
						bagSignificant.Add(lexemItem.GetHashCode());
					}
					else
					{
						bagOther.Add(lexemItem.GetHashCode());
					}
				}

				// Counts all significant items, before trimming to eight.
				this.significantCount = bagSignificant.Count;

				// Falls back to the other items only when there is no significant one.
				var cc = this.significantCount != 0 ? bagSignificant : bagOther;
				var removeCount = cc.Count - 8;

				if (removeCount > 0)
				{
					// Trimming is by position, before sorting. With 11 items, indexes 4 to 6 go,
					// leaving the first four and the last four.
					cc.RemoveRange(4, removeCount);
				}

				cc.Sort();

				this.sortedLexemHashes = cc.ToArray();
			}
		}
	}
}
