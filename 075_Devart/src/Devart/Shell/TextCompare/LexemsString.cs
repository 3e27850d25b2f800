using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a lexical string.
  /// </summary>
  public class LexemsString : IEnumerable<LexemItem>
  {
    #region Constants

    /// <summary>
    /// The maximum number of lexem hashes kept in <see cref="SortedLexemHashes"/>.
    /// </summary>
    internal const int SortedHashLimit = 8;

    #endregion

    #region Private Fields

    private readonly LexemItem[] lexems;
    /// <summary>
    /// Lazily computed caches; the lexem array is never changed after construction, so they never
    /// go stale.
    /// </summary>
    private int? allLength;

    /// <summary>
    /// The count of significant lexems.
    /// </summary>
    private int lexemCount = 0;
    private int[] hashCodesSortedByAbc;
    private int? hashCode;
    private int? hashTrimCode;


    #endregion
    #region Constructors
    public LexemsString() : this(new LexemItem[0])
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LexemsString"/> class.
    /// </summary>
    /// <param name="lexemsString">The lexems string.</param>
    public LexemsString(LexemItem[] lexemsString)
    {
      lexems = lexemsString;
    }

    #endregion
    #region Operators
    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="elem1">The elem1.</param>
    /// <param name="elem2">The elem2.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator ==(LexemsString elem1, LexemsString elem2)
    {
      if ((object)elem1 == null && (object)elem2 == null)
        return true;
      if ((object)elem1 == null || (object)elem2 == null)
        return false;
      return elem1.Equals(elem2);
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="elem1">The elem1.</param>
    /// <param name="elem2">The elem2.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator !=(LexemsString elem1, LexemsString elem2)
    {
      return !(elem1 == elem2);
    }
    #endregion
    #region Properties
    /// <summary>
    /// Gets the length.
    /// </summary>
    /// <value>The length.</value>
    public int Length
    {
      get { return Buffer.Length; }
    }

    /// <summary>
    /// Gets all length.
    /// </summary>
    /// <value>All length.</value>
    public int AllLength
    {
      get
      {
        if (allLength == null)
        {
          // Sum of the character lengths of all lexems, whitespace included, computed once.
          allLength = 0;
          for (int i = 0; i < Length; i++)
            allLength += Buffer[i].Length;
        }
        return allLength.Value;
      }
    }

    /// <summary>
    /// Gets the <see cref="T:LexemItem"/> at the specified index.
    /// </summary>
    /// <value>The lexem item.</value>
    public LexemItem this[int index]
    {
      get
      {
        if (index >= 0 && index < Length)
          return Buffer[index];
        throw new ArgumentOutOfRangeException("index");
      }
    }

    /// <summary>
    /// Gets the buffer.
    /// </summary>
    /// <value>The buffer.</value>
    private LexemItem[] Buffer
    {
      get { return lexems; }
    }

    #endregion
    #region Methods
    /// <summary>
    /// Retrieves a substring from this instance.
    /// </summary>
    /// <param name="startIndex">The start index.</param>
    /// <param name="length">The length.</param>
    /// <returns>The lexems substring.</returns>
    public LexemsString Substring(int startIndex, int length)
    {
      // Returns this instance only when the length equals the whole string; the start index is
      // then not checked.
      if (Length == length)
        return this;

      LexemItem[] ret = new LexemItem[length];
      for (int i = 0; i < length; i++)
      {
        ret[i] = Buffer[i + startIndex];
      }
      return new LexemsString(ret);
    }

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>
    /// A <see cref="T:IEnumerator`LexemItem`"/> that can be used to iterate through the collection.
    /// </returns>
    IEnumerator<LexemItem> IEnumerable<LexemItem>.GetEnumerator()
    {
      // Iterates over a copy, so callers cannot reach the internal array through the enumerator.
      return new List<LexemItem>(Buffer).GetEnumerator();
    }

    /// <summary>
    /// Returns an enumerator that iterates through a collection.
    /// </summary>
    /// <returns>
    /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
    /// </returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return lexems.GetEnumerator();
    }

    /// <summary>
    /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns><see langword="true"/> if the objects are equal; otherwise, <see langword="false"/>.</returns>
    public override bool Equals(object obj)
    {
      if (obj is LexemsString)
        return GetHashCode() == obj.GetHashCode();
      else
        return base.Equals(obj);
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      for (int i = 0; i < Length; i++)
      {
        builder.Append(Buffer[i].ToString());
        if (i != Length - 1)
          builder.Append(';');
      }
      return builder.ToString();
    }

    /// <summary>
    /// Gets the sorted hashes of the first significant lexems, taken alternately from the start and the end of the string.
    /// </summary>
    /// <value>The sorted lexem hashes.</value>
    public int[] SortedLexemHashes
    {
      get
      {
        ParseSortedLexemHashes();
        return hashCodesSortedByAbc;
      }
    }

    /// <summary>
    /// Gets the significant lexem count.
    /// </summary>
    /// <value>The significant lexem count.</value>
    public int SignificantLexemCount
    {
      get
      {
        ParseSortedLexemHashes();
        return lexemCount;
      }
    }

    #region IHasher overrides
    /// <summary>
    /// Returns the hash code for string, without whitespaces at the end and at the start.
    /// </summary>
    /// <returns>
    /// A 32-bit signed integer hash code.
    /// </returns>
    public int GetTrimHashCode()
    {
      if (hashTrimCode == null)
        hashTrimCode = ParseHash(true);
      return hashTrimCode.Value;
    }

    /// <summary>
    /// Serves as a hash function for a particular type. 
    /// </summary>
    /// <returns>A hash code for the current Object.</returns>
    public override int GetHashCode()
    {
      if (hashCode == null)
        hashCode = ParseHash(false);
      return hashCode.Value;
    }
    #endregion

    #region Private Methods

    private int GetMurmurHash32(int hash1, int hash2)
    {
      // Shift-and-add mix with a final XOR; the order of lexems changes the result.
      return ((hash1 << 5) + hash1 + (hash1 >> 27)) ^ hash2;
    }

    private void ParseSortedLexemHashes()
    {
      if (hashCodesSortedByAbc == null)
      {
        lexemCount = 0;
        hashCodesSortedByAbc = new int[SortedHashLimit];

        int index = 0;
        for (int i = 0; i < lexems.Length; i++)
        {
          //Process first LexemItem, last LexemItem, second LexemItem, penultimate LexemItem and so on
          LexemItem item = lexems[(i & 1) == 0 ? i / 2 : (lexems.Length - 1 - i / 2)];
          // Ignored and whitespace lexems neither count nor add a hash, so spacing does not change
          // the similarity data.
          if (item.Type == LexemType.Ignore || item.IsWhitespace)
            continue;
          lexemCount++;
          if (index < SortedHashLimit)
          {
            hashCodesSortedByAbc[index++] = item.GetHashCode();
          }
        }

        // Trimmed to the hashes actually taken, then sorted so two strings can be compared as sets
        // regardless of order.
        Array.Resize<int>(ref hashCodesSortedByAbc, index);
        Array.Sort(hashCodesSortedByAbc);
      }
    }

    private int ParseHash(bool isTrimmed)
    {
      //Use 2 groups of hashCoding for optimal result (32bit + 32bit)
      int hashCode = 352654597;
      int hashCode2 = hashCode;
      int startIndex = 0;
      // The trimmed hash skips leading and trailing whitespace, folds runs of whitespace into one
      // space and hashes all whitespace as a plain space.
      if (isTrimmed)
        while (startIndex < Buffer.Length && Buffer[startIndex].IsWhitespace)
          startIndex++;

      // An all-whitespace line in trimmed mode leaves both seeds unchanged, so it hashes like an
      // empty line.
      if (startIndex < Buffer.Length)
      {
        int endIndex = Buffer.Length - 1;
        if (isTrimmed)
          while (endIndex > 0 && Buffer[endIndex].IsWhitespace)
            endIndex--;

        bool prevSpaceChar = false;
        bool fHash1 = false;
        for (int i = startIndex; i <= endIndex; i++)
        {
          LexemItem item = Buffer[i];
          int hash = item.GetHashCode();
          if (isTrimmed)
          {
            bool curSpaceChar = item.IsWhitespace;
            if (curSpaceChar && prevSpaceChar)
              continue;
            if (curSpaceChar)
              hash = spaceHashCode;
            prevSpaceChar = curSpaceChar;
          }
          // Lexems alternate between two running hashes: even positions go to the second and odd
          // positions to the first.
          if (fHash1)
            hashCode = GetMurmurHash32(hashCode, hash);
          else
            hashCode2 = GetMurmurHash32(hashCode2, hash);

          fHash1 = !fHash1;
        }
      }
      // The multiply combines the halves unevenly so swapping their contents changes the result;
      // overflow wraps silently.
      return hashCode + hashCode2 * 1566083941;
    }

    #endregion

    /// <summary>
    /// Every whitespace lexem in a trimmed hash uses this one value, so tabs and spaces hash the
    /// same.
    /// </summary>
    private static readonly int spaceHashCode = ' '.GetHashCode();
    #endregion
  }
}
