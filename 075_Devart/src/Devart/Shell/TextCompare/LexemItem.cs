using System;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents compare lexem.
  /// </summary>
  public struct LexemItem : IEquatable<LexemItem>
  {
    #region Enums
    [Flags]
    private enum LexemItemFlags : byte
    {
      None = 0,
      IsWord = 1,
      IsWhitespace = 2,
      IsEof = 4
    }
    #endregion
    #region Fields
    private readonly int hashCode;
    private readonly ushort length;
    private LexemType type;
    private LexemItemFlags flags;

    /// <summary>
    /// Represents an empty eof lexem item.
    /// </summary>
    public static LexemItem Eof = new LexemItem(LexemItemFlags.IsEof);
    #endregion

    #region Ctors
    /// <summary>
    /// Initializes a new instance of the <see cref="LexemItem"/> struct.
    /// </summary>
    /// <param name="word">The word.</param>
    public LexemItem(string word) : this(word, LexemType.Word) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="LexemItem"/> struct.
    /// </summary>
    /// <param name="word">The word.</param>
    /// <param name="type">Item type</param>
    public LexemItem(string word, LexemType type)
    {
      this.type = type;
      // The type goes into bits 16 and up so the same word typed differently gets a different
      // hash.
      hashCode = (((byte)type) << 16) ^ word.GetHashCode();
      // Length is stored as ushort, so words longer than 65535 characters wrap.
      length = (ushort)word.Length;
      flags = LexemItemFlags.IsWord;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LexemItem"/> struct.
    /// </summary>
    /// <param name="symbol">The symbol.</param>
    public LexemItem(char symbol) : this(symbol, LexemType.Word) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="LexemItem"/> struct.
    /// </summary>
    /// <param name="symbol">The symbol.</param>
    /// <param name="type">Item type.</param>
    public LexemItem(char symbol, LexemType type)
    {
      this.type = type;
      // A char hash is the code point with the type mixed in, so it differs from a one-letter
      // word's string hash.
      hashCode = (((byte)type) << 16) ^ symbol;
      length = 1;
      // Whitespace inside a string lexem is not flagged, so trimming and whitespace skipping keep
      // it.
      if (char.IsWhiteSpace(symbol) && type != LexemType.String)
        flags = LexemItemFlags.IsWhitespace;
      else
        flags = LexemItemFlags.None;
    }

    public LexemItem(LexemItem item, LexemType type)
    {
      // XORing the old type bits out and the new ones in changes the type and keeps the same text
      // hash.
      hashCode = item.hashCode ^ (((byte)item.type) << 16) ^ (((byte)type) << 16);
      length = item.length;
      this.type = type;
      flags = item.flags;
    }

    /// <summary>
    /// Eof is a null char plus the Eof flag; the flag makes it unequal to an ordinary null char
    /// lexem.
    /// </summary>
    private LexemItem(LexemItemFlags flagsValue) : this('\0')
    {
      this.flags |= flagsValue;
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets the length.
    /// </summary>
    /// <value>The length.</value>
    public int Length
    {
      get { return length; }
    }

    /// <summary>
    /// Gets the type.
    /// </summary>
    /// <value>The type.</value>
    public LexemType Type
    {
      get { return type; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is word.
    /// </summary>
    /// <value>
    /// 	<see langword="true"/> if this instance is word; otherwise, <see langword="false"/>.
    /// </value>
    public bool IsWord
    {
      get { return (flags & LexemItemFlags.IsWord) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is whitespace.
    /// </summary>
    /// <value>
    /// 	<see langword="true"/> if this instance is whitespace; otherwise, <see langword="false"/>.
    /// </value>
    public bool IsWhitespace
    {
      get { return (flags & LexemItemFlags.IsWhitespace) != 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is eof.
    /// </summary>
    /// <value>
    /// 	<see langword="true"/> if this instance is eof; otherwise, <see langword="false"/>.
    /// </value>
    public bool IsEof
    {
      get { return (flags & LexemItemFlags.IsEof) != 0; }
    }
    #endregion
    #region Methods
    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
      return string.Format("{0} - ({1})", Type, length);
    }

    /// <summary>
    /// Serves as a hash function for a particular type. 
    /// </summary>
    /// <returns>A hash code for the current Object.</returns>
    public override int GetHashCode()
    {
      return hashCode;
    }

    #endregion
    #region IOptComparable<LexemItem> Members

    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="first">The first.</param>
    /// <param name="second">The second.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator ==(LexemItem first, LexemItem second)
    {
      return first.Equals(second);
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="first">The first.</param>
    /// <param name="second">The second.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator !=(LexemItem first, LexemItem second)
    {
      return !first.Equals(second);
    }

    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type.
    /// </summary>
    /// <param name="other">An object to compare with this object.</param>
    /// <returns>
    /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
    /// </returns>
    public bool Equals(LexemItem other)
    {
      // All fields must match, so same hash with different type, length or flags is still unequal.
      return other.hashCode == hashCode && other.type == type && other.length == length && other.flags == flags;
    }

    /// <summary>
    /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns>
    /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
    /// </returns>
    public override bool Equals(object obj)
    {
      if (!(obj is LexemItem))
        return false;
      return Equals((LexemItem)obj);
    }
    #endregion
  }
}
