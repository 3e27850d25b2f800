/*
 * Computes the MD5 message digest one 32-bit word at a time. ProcessWord packs four input bytes
 * little-endian into a 16-word block buffer and runs ProcessBlock whenever that buffer fills.
 * ProcessLength writes the 64-bit message bit count into words 14 and 15, and DoFinal writes the
 * four chaining values out as 16 bytes. The chaining values, the block buffer and the fill
 * position are instance state shared by all these methods. Reset restores that state to its
 * starting values, and DoFinal calls Reset, so one instance can hash message after message, while
 * the copy constructor clones a digest part way through a message.
 */
namespace Digests
{
	/// <summary>
	/// Digest for MD5
	/// </summary>
	internal sealed class Md5Digest : global::DigestBase
	{
		/// <summary>
		/// The four 32-bit chaining values: ProcessBlock adds each block's result into them, and
		/// DoFinal writes them out in the order A, B, C, D.
		/// </summary>
		private int stateA, stateB, stateC, stateD;

		/// <summary>
		/// Sixteen-word block buffer filled by ProcessWord; after ProcessLength, slots 14 and 15
		/// hold the message length in bits.
		/// </summary>
		private int[] words;
		/// <summary>
		/// Next free slot in words, from 0 to 16; reaching 16 triggers ProcessBlock, which sets it
		/// back to 0.
		/// </summary>
		private int wordOffset;

		/// <summary>
		/// Left-rotate amounts set in the static constructor; in Sxy, x is the round (1 to 4) and y
		/// the position within each repeating group of four steps.
		/// </summary>
		private static readonly int S11, S12, S13, S14,
			S21, S22, S23, S24,
			S31, S32, S33, S34,
			S41, S42, S43, S44;

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal Md5Digest()
		{
			// Touch has an empty body, so this call changes none of the state set up below.
			global::Initialization.RuntimeGuard.Touch();
			// The buffer must exist before Reset runs, because Reset clears it element by element.
			words = new int[16];
			Reset();
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal Md5Digest(Md5Digest other)
			: base(other)
		{
			global::Initialization.RuntimeGuard.Touch();
			words = new int[16];
			stateA = other.stateA;
			stateB = other.stateB;
			stateC = other.stateC;
			stateD = other.stateD;
			// The words are copied into a new array rather than sharing other.words, so feeding
			// more data to either digest afterwards leaves the other's buffer unchanged.
			global::System.Array.Copy(other.words, 0, words, 0, other.words.Length);
			wordOffset = other.wordOffset;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override string AlgorithmName()
		{
			// The name is fetched from the shared string table by index.
			return global::StringTable.COopNLROZq(13972);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override int GetDigestLength()
		{
			// Sixteen bytes: four 32-bit chaining values of four bytes each.
			return 16;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void ProcessWord(byte[] input, int offset)
		{
			// Little-endian packing: the bytes 0x01, 0x02, 0x03, 0x04 become the word 0x04030201;
			// four bytes from offset are read per call.
			words[wordOffset++] = (input[offset] & 255) | ((input[offset + 1] & 255) << 8) | ((input[offset + 2] & 255) << 16)
				| ((input[offset + 3] & 255) << 24);
			// Compressing as soon as the sixteenth word arrives keeps wordOffset below 16 between
			// calls.
			if (wordOffset == 16)
			{
				ProcessBlock();
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void ProcessLength(long bitLength)
		{
			// The length needs slots 14 and 15 free; at offset 15 the current block is compressed
			// first, and because ProcessBlock zeroes the buffer, the length then sits in an
			// otherwise empty block.
			if (wordOffset > 14)
			{
				ProcessBlock();
			}
			// Low 32 bits go to word 14 and high bits to word 15; a bitLength of 0x100000008 gives
			// words[14] = 8 and words[15] = 1. The ulong cast makes the shift fill with zeros.
			words[14] = (int)(bitLength & 0xFFFFFFFF);
			words[15] = (int)((ulong)bitLength >> 32);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UnpackWord(int word, byte[] output, int offset)
		{
			// Output is little-endian, the mirror of ProcessWord: 0x04030201 is written as 0x01,
			// 0x02, 0x03, 0x04. The caller must leave four bytes of room from offset.
			output[offset] = (byte)word;
			output[offset + 1] = (byte)((uint)word >> 8);
			output[offset + 2] = (byte)((uint)word >> 16);
			output[offset + 3] = (byte)((uint)word >> 24);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override int DoFinal(byte[] output, int offset)
		{
			// ojb1H0UE09 runs before the chaining values are read, so anything it changes in them
			// is part of the output.
			ojb1H0UE09();
			UnpackWord(stateA, output, offset);
			UnpackWord(stateB, output, offset + 4);
			UnpackWord(stateC, output, offset + 8);
			UnpackWord(stateD, output, offset + 12);
			// Output must already have 16 bytes of room from offset; Reset runs only after the
			// chaining values have been written out.
			Reset();
			return 16;
		}

		/// <summary>
		/// reset the chaining variables to the IV values.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void Reset()
		{
			// The base state is reset first, then the chaining values, the fill position and the
			// buffer.
			base.Reset();

			/* Magic Initialization Constants */
			stateA = unchecked((int)0x67452301);
			stateB = unchecked((int)0xefcdab89);
			stateC = unchecked((int)0x98badcfe);
			stateD = unchecked((int)0x10325476);

			// Clearing the offset and every word keeps a partial block from an earlier message out
			// of the next one.
			wordOffset = 0;
			for (int i = 0;
			     i != words.Length;
			     i++)
			{
				words[i] = 0;
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int RotateLeft(int value, int count)
		{
			// Rotation with the bits shifted out on the left coming back in on the right, for
			// counts 1 to 31 (the S constants range from 4 to 23); RotateLeft(0x80000001, 1) gives
			// 0x00000003.
			return (value << count) | (int)((uint)value >> (32 - count));
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int RoundF(int x, int y, int z)
		{
			// Bitwise choice: where x has a 1 the result takes y's bit, otherwise z's; for x =
			// 0xFF00FF00, y = all ones and z = 0, the result equals x.
			return (x & y) | (~x & z);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int RoundG(int x, int y, int z)
		{
			// Bitwise choice steered by z: where z has a 1 the result takes x's bit, otherwise
			// y's.
			return (x & z) | (y & ~z);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int RoundH(int x, int y, int z)
		{
			// Bitwise parity: each result bit is 1 when an odd number of x, y and z have that bit
			// set.
			return x ^ y ^ z;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int RoundI(int x, int y, int z)
		{
			// Each bit of y is flipped wherever x has a 1 or z has a 0.
			return y ^ (x | ~z);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void ProcessBlock()
		{
			// The steps run on local copies, and the chaining fields change only through the
			// additions after the last step.
			int a, b, c, d;
			a = stateA;
			b = stateB;
			c = stateC;
			d = stateD;

			// Every step adds the round function of the other three values, one message word and a
			// constant, rotates the sum, then adds the next value; the roles of a, d, c and b
			// rotate from step to step. Round 1 reads words 0 to 15 in order.
			a = RotateLeft(a + RoundF(b, c, d) + words[0] + unchecked((int)0xd76aa478), S11) + b;
			d = RotateLeft(d + RoundF(a, b, c) + words[1] + unchecked((int)0xe8c7b756), S12) + a;
			c = RotateLeft(c + RoundF(d, a, b) + words[2] + unchecked((int)0x242070db), S13) + d;
			b = RotateLeft(b + RoundF(c, d, a) + words[3] + unchecked((int)0xc1bdceee), S14) + c;

			a = RotateLeft(a + RoundF(b, c, d) + words[4] + unchecked((int)0xf57c0faf), S11) + b;
			d = RotateLeft(d + RoundF(a, b, c) + words[5] + unchecked((int)0x4787c62a), S12) + a;
			c = RotateLeft(c + RoundF(d, a, b) + words[6] + unchecked((int)0xa8304613), S13) + d;
			b = RotateLeft(b + RoundF(c, d, a) + words[7] + unchecked((int)0xfd469501), S14) + c;

			a = RotateLeft(a + RoundF(b, c, d) + words[8] + unchecked((int)0x698098d8), S11) + b;
			d = RotateLeft(d + RoundF(a, b, c) + words[9] + unchecked((int)0x8b44f7af), S12) + a;
			c = RotateLeft(c + RoundF(d, a, b) + words[10] + unchecked((int)0xffff5bb1), S13) + d;
			b = RotateLeft(b + RoundF(c, d, a) + words[11] + unchecked((int)0x895cd7be), S14) + c;

			a = RotateLeft(a + RoundF(b, c, d) + words[12] + unchecked((int)0x6b901122), S11) + b;
			d = RotateLeft(d + RoundF(a, b, c) + words[13] + unchecked((int)0xfd987193), S12) + a;
			c = RotateLeft(c + RoundF(d, a, b) + words[14] + unchecked((int)0xa679438e), S13) + d;
			b = RotateLeft(b + RoundF(c, d, a) + words[15] + unchecked((int)0x49b40821), S14) + c;

			// Round 2 reads word (1 + 5i) mod 16 at step i: 1, 6, 11, 0, 5, and so on.
			a = RotateLeft(a + RoundG(b, c, d) + words[1] + unchecked((int)0xf61e2562), S21) + b;
			d = RotateLeft(d + RoundG(a, b, c) + words[6] + unchecked((int)0xc040b340), S22) + a;
			c = RotateLeft(c + RoundG(d, a, b) + words[11] + unchecked((int)0x265e5a51), S23) + d;
			b = RotateLeft(b + RoundG(c, d, a) + words[0] + unchecked((int)0xe9b6c7aa), S24) + c;

			a = RotateLeft(a + RoundG(b, c, d) + words[5] + unchecked((int)0xd62f105d), S21) + b;
			d = RotateLeft(d + RoundG(a, b, c) + words[10] + unchecked((int)0x02441453), S22) + a;
			c = RotateLeft(c + RoundG(d, a, b) + words[15] + unchecked((int)0xd8a1e681), S23) + d;
			b = RotateLeft(b + RoundG(c, d, a) + words[4] + unchecked((int)0xe7d3fbc8), S24) + c;

			a = RotateLeft(a + RoundG(b, c, d) + words[9] + unchecked((int)0x21e1cde6), S21) + b;
			d = RotateLeft(d + RoundG(a, b, c) + words[14] + unchecked((int)0xc33707d6), S22) + a;
			c = RotateLeft(c + RoundG(d, a, b) + words[3] + unchecked((int)0xf4d50d87), S23) + d;
			b = RotateLeft(b + RoundG(c, d, a) + words[8] + unchecked((int)0x455a14ed), S24) + c;

			a = RotateLeft(a + RoundG(b, c, d) + words[13] + unchecked((int)0xa9e3e905), S21) + b;
			d = RotateLeft(d + RoundG(a, b, c) + words[2] + unchecked((int)0xfcefa3f8), S22) + a;
			c = RotateLeft(c + RoundG(d, a, b) + words[7] + unchecked((int)0x676f02d9), S23) + d;
			b = RotateLeft(b + RoundG(c, d, a) + words[12] + unchecked((int)0x8d2a4c8a), S24) + c;

			// Round 3 reads word (5 + 3i) mod 16 at step i: 5, 8, 11, 14, 1, and so on.
			a = RotateLeft(a + RoundH(b, c, d) + words[5] + unchecked((int)0xfffa3942), S31) + b;
			d = RotateLeft(d + RoundH(a, b, c) + words[8] + unchecked((int)0x8771f681), S32) + a;
			c = RotateLeft(c + RoundH(d, a, b) + words[11] + unchecked((int)0x6d9d6122), S33) + d;
			b = RotateLeft(b + RoundH(c, d, a) + words[14] + unchecked((int)0xfde5380c), S34) + c;

			a = RotateLeft(a + RoundH(b, c, d) + words[1] + unchecked((int)0xa4beea44), S31) + b;
			d = RotateLeft(d + RoundH(a, b, c) + words[4] + unchecked((int)0x4bdecfa9), S32) + a;
			c = RotateLeft(c + RoundH(d, a, b) + words[7] + unchecked((int)0xf6bb4b60), S33) + d;
			b = RotateLeft(b + RoundH(c, d, a) + words[10] + unchecked((int)0xbebfbc70), S34) + c;

			a = RotateLeft(a + RoundH(b, c, d) + words[13] + unchecked((int)0x289b7ec6), S31) + b;
			d = RotateLeft(d + RoundH(a, b, c) + words[0] + unchecked((int)0xeaa127fa), S32) + a;
			c = RotateLeft(c + RoundH(d, a, b) + words[3] + unchecked((int)0xd4ef3085), S33) + d;
			b = RotateLeft(b + RoundH(c, d, a) + words[6] + unchecked((int)0x04881d05), S34) + c;

			a = RotateLeft(a + RoundH(b, c, d) + words[9] + unchecked((int)0xd9d4d039), S31) + b;
			d = RotateLeft(d + RoundH(a, b, c) + words[12] + unchecked((int)0xe6db99e5), S32) + a;
			c = RotateLeft(c + RoundH(d, a, b) + words[15] + unchecked((int)0x1fa27cf8), S33) + d;
			b = RotateLeft(b + RoundH(c, d, a) + words[2] + unchecked((int)0xc4ac5665), S34) + c;

			// Round 4 reads word 7i mod 16 at step i: 0, 7, 14, 5, and so on.
			a = RotateLeft(a + RoundI(b, c, d) + words[0] + unchecked((int)0xf4292244), S41) + b;
			d = RotateLeft(d + RoundI(a, b, c) + words[7] + unchecked((int)0x432aff97), S42) + a;
			c = RotateLeft(c + RoundI(d, a, b) + words[14] + unchecked((int)0xab9423a7), S43) + d;
			b = RotateLeft(b + RoundI(c, d, a) + words[5] + unchecked((int)0xfc93a039), S44) + c;

			a = RotateLeft(a + RoundI(b, c, d) + words[12] + unchecked((int)0x655b59c3), S41) + b;
			d = RotateLeft(d + RoundI(a, b, c) + words[3] + unchecked((int)0x8f0ccc92), S42) + a;
			c = RotateLeft(c + RoundI(d, a, b) + words[10] + unchecked((int)0xffeff47d), S43) + d;
			b = RotateLeft(b + RoundI(c, d, a) + words[1] + unchecked((int)0x85845dd1), S44) + c;

			a = RotateLeft(a + RoundI(b, c, d) + words[8] + unchecked((int)0x6fa87e4f), S41) + b;
			d = RotateLeft(d + RoundI(a, b, c) + words[15] + unchecked((int)0xfe2ce6e0), S42) + a;
			c = RotateLeft(c + RoundI(d, a, b) + words[6] + unchecked((int)0xa3014314), S43) + d;
			b = RotateLeft(b + RoundI(c, d, a) + words[13] + unchecked((int)0x4e0811a1), S44) + c;

			a = RotateLeft(a + RoundI(b, c, d) + words[4] + unchecked((int)0xf7537e82), S41) + b;
			d = RotateLeft(d + RoundI(a, b, c) + words[11] + unchecked((int)0xbd3af235), S42) + a;
			c = RotateLeft(c + RoundI(d, a, b) + words[2] + unchecked((int)0x2ad7d2bb), S43) + d;
			b = RotateLeft(b + RoundI(c, d, a) + words[9] + unchecked((int)0xeb86d391), S44) + c;

			// Adding the block result onto the previous chaining values chains the blocks
			// together; all these sums rely on 32-bit wraparound.
			stateA += a;
			stateB += b;
			stateC += c;
			stateD += d;

			//
			// reset the offset and clean out the word buffer.
			//
			this.wordOffset = 0;
			// The buffer is zeroed after each block, so any slot of the next block that is never
			// written stays zero, and ProcessLength relies on this.
			for (int i = 0;
			     i != words.Length;
			     i++)
			{
				words[i] = 0;
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Md5Digest()
		{
			// Touch does nothing, so only the shift assignments below take effect.
			global::Initialization.RuntimeGuard.Touch();
			// Round 1 rotate amounts, reused for every group of four steps in that round.
			S11 = 7;
			S12 = 12;
			S13 = 17;
			S14 = 22;
			// Round 2 rotate amounts.
			S21 = 5;
			S22 = 9;
			S23 = 14;
			S24 = 20;
			// Round 3 rotate amounts.
			S31 = 4;
			S32 = 11;
			S33 = 16;
			S34 = 23;
			// Round 4 rotate amounts.
			S41 = 6;
			S42 = 10;
			S43 = 15;
			S44 = 21;
		}
	}
}
