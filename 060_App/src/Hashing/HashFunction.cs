/*
 * Computes a 32-bit non-cryptographic hash of a byte range, which LicenseReader compares with the
 * checksum stored at the start of a buffer. After checking the arguments, the hash is seeded with
 * the length and mixed with two little-endian 16-bit halves for each 4-byte chunk. One to three
 * trailing bytes get their own mixing, and a fixed series of shifts and XORs finishes the value.
 * An empty range hashes to 0.
 */
namespace Hashing
{
	internal static class HashFunction
	{
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ComputeHash(byte[] data)
		{
			if (data == null)
			{
				throw new global::System.ArgumentNullException(global::StringTable.COopNLROZq(13770));
			}
			// Hashes the whole array.
			return ComputeHash(data, 0, data.Length);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ComputeHash(byte[] data, int offset, int length)
		{
			if (data == null)
			{
				throw new global::System.ArgumentNullException(global::StringTable.COopNLROZq(13770));
			}
			// An offset equal to data.Length is allowed, since it names an empty range.
			if (offset < 0 || offset > data.Length)
			{
				throw new global::System.ArgumentException(global::StringTable.COopNLROZq(13782), global::StringTable.COopNLROZq(13816));
			}
			if (length < 0 || length > data.Length)
			{
				throw new global::System.ArgumentException(global::StringTable.COopNLROZq(13832), global::StringTable.COopNLROZq(13866));
			}
			// Checked as data.Length - offset so that offset + length cannot overflow int.
			if (length > data.Length - offset)
			{
				throw new global::System.ArgumentException(global::StringTable.COopNLROZq(13876), global::StringTable.COopNLROZq(13948));
			}
			// A zero-length range returns 0 without any mixing.
			if (length <= 0 || data == null)
			{
				return 0;
			}
			// Seeding with the length makes ranges of different lengths start from different
			// states.
			uint hash = (uint)length, temp;
			// For a length of 7 the loop runs once over 4 bytes and remainder is 3.
			int remainder = length & 3;
			for (length >>= 2;
			     length > 0;
			     length--)
			{
				// The first 16-bit half of the chunk is added and the second is shifted left 11
				// and XORed in, both read little-endian.
				hash += (ushort)(data[offset++] + (data[offset++] << 8));
				temp = (uint)((ushort)(data[offset++] + (data[offset++] << 8)) << 11) ^ hash;
				hash = (hash << 16) ^ temp;
				hash += hash >> 11;
			}
			// Each tail size from 1 to 3 bytes has its own shift amounts; a remainder of 0 skips
			// straight to the final mixing.
			switch (remainder)
			{
				case 3:
					hash += (ushort)(data[offset++] + (data[offset++] << 8));
					hash ^= hash << 16;
					hash ^= (uint)data[2] << 18;
					hash += hash >> 11;
					break;
				case 2:
					hash += (ushort)(data[offset++] + (data[offset++] << 8));
					hash ^= hash << 11;
					hash += hash >> 17;
					break;
				case 1:
					hash += (uint)data[offset];
					hash ^= hash << 10;
					hash += hash >> 1;
					break;
			}
			// Final avalanche so that every input bit affects the high bits of the result.
			hash ^= hash << 3;
			hash += hash >> 5;
			hash ^= hash << 4;
			hash += hash >> 17;
			hash ^= hash << 25;
			hash += hash >> 6;

			return (int)hash;
		}
	}
}
