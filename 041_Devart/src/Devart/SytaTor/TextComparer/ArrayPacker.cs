/*
 * Packs 2-bit values four to a byte, lowest bits first, so index 5 reads byte 1 shifted right by
 * 2.
 */
using System;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
	public static class ArrayPacker
	{
		public static byte GetValueFrom2BitsArray(byte[] packedArray, int index)
		{
			int remainder;
			int arrayIndex = Math.DivRem(index, 4, out remainder);
			remainder *= 2;

			return (byte)(packedArray[arrayIndex] >> remainder & 3);
		}

		public static void Fill2BitsArrayWithValue(byte[] packedArray, byte value)
		{
			// Copies the low two bits into all four slots, so value 2 becomes 170.
			value = (byte)(value | (value << 2) | (value << 4) | (value << 6));

			for (int i = 0; i < packedArray.Length; i++)
			{
				packedArray[i] = value;
			}
		}
	}
}
