using System;

namespace Devart.Shell.TextCompare
{

  /// <summary>
  /// Represents an array packer.
  /// </summary>
  public static class ArrayPacker
  {
    #region Methods
    /// <summary>
    /// Gets the <see cref="Byte"/> "value" from <see cref="Byte"/> at the index position.
    /// </summary>
    /// <param name="packedArray">The packed array.</param>
    /// <param name="index">The index.</param>
    /// <returns>The 2-bit value.</returns>
    public static byte GetValueFrom2BitsArray(byte[] packedArray, int index)
    {
      int offsetInByte;
      // Four 2-bit values per byte; for example index 6 reads byte 1 at bit offset 4.
      int packedIndex = Math.DivRem(index, 4, out offsetInByte);
      offsetInByte = offsetInByte << 1;
      // Masking with 3 keeps only the two bits of this entry.
      return (byte)((packedArray[packedIndex] >> offsetInByte) & 3);
    }

    /// <summary>
    /// Fills the 2 bits array with value.
    /// </summary>
    /// <param name="packedArray">The packed array.</param>
    /// <param name="value">The value.</param>
    public static void Fill2BitsArrayWithValue(byte[] packedArray, byte value)
    {
      //Fill all bits into the byte with the corresponding value
      value = (byte)(value | (value << 2) | (value << 4) | (value << 6));

      for (int i = 0; i < packedArray.Length; i++)
      {
        packedArray[i] = value;
      }
    }
    #endregion
  }
}
