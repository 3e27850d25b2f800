/*
 * Reads and fills byte arrays that pack four 2-bit values into each byte. The value at index i
 * sits in byte i/4, at bit offset (i%4)*2.
 */
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
    public static class ArrayPacker
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte GetValueFrom2BitsArray(byte[] packedArray, int index)
        {
            int bitIndex;
            // Example: index 6 gives byte 1 and bit offset 4, so the result is bits 4–5 of
            // packedArray[1].
            var byteIndex = System.Math.DivRem(index, 4, out bitIndex);
            bitIndex *= 2;

            return (byte)((packedArray[byteIndex] >> bitIndex) & 3);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Fill2BitsArrayWithValue(byte[] packedArray, byte value)
        {
            // Copies the low two bits into all four slots, so a value of 2 becomes 0xAA and one
            // byte write sets four entries.
            value |= (byte)(value << 2);
            value |= (byte)(value << 4);
            value |= (byte)(value << 6);

            for (var i = 0; i < packedArray.Length; i++)
            {
                packedArray[i] = value;
            }
        }
    }
}
