/*
 * Builds SSH ciphers and MACs and encodes and decodes the SSH binary packet format.
 * SshCipherFactory and HmacFactory map each algorithm enum value to an object, a key or output
 * size, and an SSH name, and throw SshException for values they do not handle. PacketReader
 * decodes big-endian integers, booleans and length-prefixed byte strings from an array, throwing
 * IOException when it would read past the end. Two writer bases produce the same encodings, one
 * into a self-growing array and one into a MemoryStream. SshPacketReader and SshPacketWriter add
 * big-integer forms, and PacketBuffer tracks unread bytes between two offsets that start after a
 * 4-byte header.
 */
using Devart.Common;
using Devart.Common.Devart.Data.PostgreSql94180;
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Devart.Cryptography;
using Devart.Cryptography.PKI;
using Devart.Data.PostgreSql;
using BigInteger = Devart.Cryptography.Devart.Data.PostgreSql94180.a;

namespace Devart.Security.Ssh 
{
	/// <summary>
	/// The switches here must stay in step: each enum value handled by CreateCipher also needs a
	/// key length, a block size and a name, otherwise SshException is thrown.
	/// </summary>
	internal class SshCipherFactory
	{
		/// <summary>
		/// With SSH1 the cipher uses ECB and no IV. Other protocols get CBC with the algorithm's
		/// own IV. Only TripleDesCbc and BlowfishCbc are handled, and AES values throw.
		/// </summary>
		public static SymmetricAlgorithm CreateCipher(SshProtocol algorithmClass, CipherAlgorithm algorithm, byte[] key)
		{
			if (algorithmClass == SshProtocol.SSH1)
			{
				switch (algorithm)
				{
					case CipherAlgorithm.TripleDesCbc:
						return new Devart.Cryptography.a1
						{
							Key = key,
							Mode = CipherMode.ECB
						};
					case CipherAlgorithm.BlowfishCbc:
						return new Devart.Cryptography.o(key)
						{
							Mode = CipherMode.ECB
						};
					default:
						throw new SshException("unknown algorithm " + algorithm);
				}
			}
			switch (algorithm)
			{
				case CipherAlgorithm.TripleDesCbc:
					return new Devart.Cryptography.a1
					{
						Key = key,
						Mode = CipherMode.CBC
					};
				case CipherAlgorithm.BlowfishCbc:
					return new Devart.Cryptography.o(key)
					{
						Mode = CipherMode.CBC
					};
				default:
					throw new SshException("unknown algorithm " + algorithm);
			}
		}

		public static SymmetricAlgorithm CreateCipher(SshProtocol algorithmClass, CipherAlgorithm algorithm, byte[] key, byte[] iv)
		{
			// SSH1 ignores iv and falls back to the overload above.
			if (algorithmClass == SshProtocol.SSH1) return CreateCipher(algorithmClass, algorithm, key);
			switch (algorithm)
			{
				case CipherAlgorithm.TripleDesCbc:
					return new Devart.Cryptography.a1
					{
						Key = key,
						IV = iv,
						Mode = CipherMode.CBC
					};
				case CipherAlgorithm.BlowfishCbc:
					return new Devart.Cryptography.o(key, iv)
					{
						Mode = CipherMode.CBC
					};
				case CipherAlgorithm.Aes128Cbc:
				{
					// The three CBC AES cases are built the same way, so the key length (16, 24 or
					// 32 from GetKeyLength) is what tells them apart. Because padding is None,
					// each transform must be given whole 16-byte blocks.
					SymmetricAlgorithm symmetricAlgorithm = Devart.Cryptography.l.b();
					symmetricAlgorithm.Key = key;
					symmetricAlgorithm.IV = iv;
					symmetricAlgorithm.Mode = CipherMode.CBC;
					symmetricAlgorithm.Padding = PaddingMode.None;
					return symmetricAlgorithm;
				}
				case CipherAlgorithm.Aes128Ctr:
				{
					// The Ctr cases pass iv to f's constructor and set only Key.
					return new Devart.Cryptography.f(Devart.Cryptography.l.b(), iv)
					{
						Key = key
					};
				}
				case CipherAlgorithm.Aes192Cbc:
				{
					SymmetricAlgorithm symmetricAlgorithm2 = Devart.Cryptography.l.b();
					symmetricAlgorithm2.Key = key;
					symmetricAlgorithm2.IV = iv;
					symmetricAlgorithm2.Mode = CipherMode.CBC;
					symmetricAlgorithm2.Padding = PaddingMode.None;
					return symmetricAlgorithm2;
				}
				case CipherAlgorithm.Aes192Ctr:
					return new Devart.Cryptography.f(Devart.Cryptography.l.b(), iv)
					{
						Key = key
					};
				case CipherAlgorithm.Aes256Cbc:
				{
					SymmetricAlgorithm symmetricAlgorithm3 = Devart.Cryptography.l.b();
					symmetricAlgorithm3.Key = key;
					symmetricAlgorithm3.IV = iv;
					symmetricAlgorithm3.Mode = CipherMode.CBC;
					symmetricAlgorithm3.Padding = PaddingMode.None;
					return symmetricAlgorithm3;
				}
				case CipherAlgorithm.Aes256Ctr:
					return new Devart.Cryptography.f(Devart.Cryptography.l.b(), iv)
					{
						Key = key
					};
				default:
					throw new SshException("unknown algorithm " + algorithm);
			}
		}

		public static int GetKeyLength(CipherAlgorithm algorithm)
		{
			switch (algorithm)
			{
				case CipherAlgorithm.TripleDesCbc:
					return 24;
				case CipherAlgorithm.BlowfishCbc:
					return 16;
				case CipherAlgorithm.Aes128Cbc:
					return 16;
				case CipherAlgorithm.Aes128Ctr:
					return 16;
				case CipherAlgorithm.Aes192Cbc:
					return 24;
				case CipherAlgorithm.Aes192Ctr:
					return 24;
				case CipherAlgorithm.Aes256Cbc:
					return 32;
				case CipherAlgorithm.Aes256Ctr:
					return 32;
				default:
					throw new SshException("unknown algorithm " + algorithm);
			}
		}

		/// <summary>
		/// Values are in bytes: 8 for TripleDesCbc and BlowfishCbc, 16 for every AES variant.
		/// </summary>
		public static int GetBlockSize(CipherAlgorithm algorithm)
		{
			switch (algorithm)
			{
				case CipherAlgorithm.TripleDesCbc:
					return 8;
				case CipherAlgorithm.BlowfishCbc:
					return 8;
				case CipherAlgorithm.Aes128Cbc:
					return 16;
				case CipherAlgorithm.Aes128Ctr:
					return 16;
				case CipherAlgorithm.Aes192Cbc:
					return 16;
				case CipherAlgorithm.Aes192Ctr:
					return 16;
				case CipherAlgorithm.Aes256Cbc:
					return 16;
				case CipherAlgorithm.Aes256Ctr:
					return 16;
				default:
					throw new SshException("unknown algorithm " + algorithm);
			}
		}

		public static string GetCipherName(CipherAlgorithm algorithm)
		{
			switch (algorithm)
			{
				case CipherAlgorithm.TripleDesCbc:
					return "3des-cbc";
				case CipherAlgorithm.BlowfishCbc:
					return "blowfish-cbc";
				case CipherAlgorithm.Aes128Cbc:
					return "aes128-cbc";
				case CipherAlgorithm.Aes128Ctr:
					return "aes128-ctr";
				case CipherAlgorithm.Aes192Cbc:
					return "aes192-cbc";
				case CipherAlgorithm.Aes192Ctr:
					return "aes192-ctr";
				case CipherAlgorithm.Aes256Cbc:
					return "aes256-cbc";
				case CipherAlgorithm.Aes256Ctr:
					return "aes256-ctr";
				default:
					throw new SshException("unknown algorithm " + algorithm);
			}
		}

		/// <summary>
		/// This is the exact, case-sensitive inverse of GetCipherName.
		/// </summary>
		public static CipherAlgorithm ParseCipherName(string algorithmName)
		{
			if(algorithmName == "3des-cbc") return CipherAlgorithm.TripleDesCbc;
			if (algorithmName == "blowfish-cbc") return CipherAlgorithm.BlowfishCbc;
			if (algorithmName == "aes128-cbc") return CipherAlgorithm.Aes128Cbc;
			if (algorithmName == "aes128-ctr") return CipherAlgorithm.Aes128Ctr;
			if (algorithmName == "aes192-cbc") return CipherAlgorithm.Aes192Cbc;
			if (algorithmName == "aes192-ctr") return CipherAlgorithm.Aes192Ctr;
			if (algorithmName == "aes256-cbc") return CipherAlgorithm.Aes256Cbc;
			if (algorithmName == "aes256-ctr") return CipherAlgorithm.Aes256Ctr;
			throw new SshException("Unknown algorithm " + algorithmName);
		}
		}

	internal class HmacFactory
	{
		/// <summary>
		/// HmacSha1 goes through ap with a SHA1CryptoServiceProvider. The other two use the
		/// framework HMAC classes directly, and every result is wrapped in ao.
		/// </summary>
		public static Devart.Cryptography.an CreateHmac(MacAlgorithm algorithm, byte[] key)
		{
			if (algorithm == MacAlgorithm.HmacSha1)
			{
				return new Devart.Cryptography.ao(new Devart.Cryptography.ap(new SHA1CryptoServiceProvider(), key));
			}
			if (algorithm == MacAlgorithm.HmacSha256)
			{
				return new Devart.Cryptography.ao(new HMACSHA256(key));
			}
			if (algorithm == MacAlgorithm.HmacSha512)
			{
				return new Devart.Cryptography.ao(new HMACSHA512(key));
			}
			throw new SshException("unknown hmac algorithm" + algorithm);
		}

		/// <summary>
		/// These are the digest lengths of SHA-1, SHA-256 and SHA-512, in bytes.
		/// </summary>
		public static int GetHmacSize(MacAlgorithm algorithm)
		{
			if (algorithm == MacAlgorithm.HmacSha1) return 20;
			if (algorithm == MacAlgorithm.HmacSha256) return 32;
			if (algorithm == MacAlgorithm.HmacSha512) return 64;
			throw new SshException("unknown hmac algorithm" + algorithm);
		}
	}

	/// <summary>
	/// position only moves forward. Every read checks bounds first and throws IOException rather
	/// than reading past the end.
	/// </summary>
	internal abstract class PacketReader
	{
		protected byte[] buffer;
		protected int position;

		public PacketReader(byte[] buffer)
		{
			this.buffer = buffer;
			position = 0;
		}

		public byte[] GetBuffer() => buffer;

		public int GetPosition() => position;
		public abstract BigInteger ReadValue();

		public int ReadInt32()
		{
			if (position + 3 >= buffer.Length) throw new IOException(ExceptionMessages.cdt("UnexpectedEOF"));
			// Big-endian. For example, 00 00 01 02 gives 258, and a first byte of 128 or more
			// gives a negative number.
			int num = (buffer[position] << 24) + (buffer[position + 1] << 16) + (buffer[position + 2] << 8) + buffer[position + 3];
			position += 4;
			return num;
		}
		public short ReadInt16()
		{
			if (position + 1 >= buffer.Length) throw new IOException(ExceptionMessages.cdt("UnexpectedEOF"));
			int num = (buffer[position] << 8) + buffer[position + 1];
			position += 2;
			// The cast keeps the sign, so FF FF gives -1.
			return (short)num;
		}

		public byte ReadByte()
		{
			if (position >= buffer.Length) throw new IOException(ExceptionMessages.cdt("UnexpectedEOF"));
			return buffer[position++];
		}

		public bool ReadBool()
		{
			if (position >= buffer.Length) throw new IOException(ExceptionMessages.cdt("UnexpectedEOF"));
			if (buffer[position++] != 0) return true;
			return false;
		}

		/// <summary>
		/// A negative length or one longer than the remaining bytes throws IOException.
		/// </summary>
		public byte[] ReadBytesWithLength()
		{
			int count = ReadInt32();
			return ReadBytes(count);
		}

		/// <summary>
		/// A count of 0 returns an empty array without moving.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			if (count < 0 || count > buffer.Length - position) throw new IOException(ExceptionMessages.cdt("UnexpectedEOF"));
			byte[] result = new byte[count];
			for (int i = 0; i < result.Length; i++)
			{
				if (position == buffer.Length) throw new IOException(ExceptionMessages.cdt("UnexpectedEOF"));
				result[i] = buffer[position++];
			}

			return result;
		}

		/// <summary>
		/// Does not move position. An array that is already fully read gives an empty result.
		/// </summary>
		public byte[] ReadRemainingBytes()
		{
			byte[] result = new byte[buffer.Length - position];
			Buffer.BlockCopy(buffer, position, result, 0, result.Length);
			return result;
		}

		/// <summary>
		/// Does not move position.
		/// </summary>
		public byte PeekByte()
		{
			if (position >= buffer.Length) throw new IOException(ExceptionMessages.cdt("UnexpectedEOF"));
			return buffer[position];
		}

		public int RemainingCount => buffer.Length - position;
	}

	internal abstract class PacketWriterBase : Devart.Cryptography.PKI.e
	{
		public static int DefaultCapacity = 128;
		private static int MaxGrowth = 1024;

		private byte[] data2;
		private int length;
		private int capacity;

		public abstract void WriteValue(BigInteger value);

		public PacketWriterBase() : this(DefaultCapacity)
		{
		}

		public PacketWriterBase(int capacity)
		{
			data2 = new byte[capacity];
			this.capacity = capacity;
		}
		/// <summary>
		/// Grows by the larger of min(capacity, 1024) and the shortfall. For example, with capacity
		/// 128, length 120 and 20 bytes needed, the shortfall is 12 and the increment is 128,
		/// giving 256. At capacity 4096 the array grows by at least 1024.
		/// </summary>
		private void CheckCapacity(int neededBytes)
		{
			if (length + neededBytes > capacity)
			{
				int increment = Math.Max(Math.Min(capacity, MaxGrowth), length + neededBytes - capacity);

				byte[] tmp = new byte[capacity + increment];
				Buffer.BlockCopy(data2, 0, tmp, 0, length);
				data2 = tmp;
				capacity += increment;
			}
		}

		/// <summary>
		/// Keeps the array, so later writes overwrite the old bytes.
		/// </summary>
		public void Reset()
		{
			length = 0;
		}

		/// <summary>
		/// Copies only the bytes written so far.
		/// </summary>
		public byte[] ToArray()
		{
			byte[] buffer = new byte[length];
			Buffer.BlockCopy(data2, 0, buffer, 0, length);
			return buffer;
		}

		public long Length => length;

		public void WriteBytes(byte[] T_0)
		{
			CheckCapacity(T_0.Length);

			Buffer.BlockCopy(T_0, 0, data2, length, T_0.Length);
			length += T_0.Length;
		}

		public void WriteBytes(byte[] T_0, int T_1, int T_2)
		{
			CheckCapacity(T_2);

			Buffer.BlockCopy(T_0, T_1, data2, length, T_2);
			length += T_2;
		}

		public void WriteByte(byte T_0)
		{
			CheckCapacity(1);

			Buffer.SetByte(data2, length, T_0);
			length++;
		}

		public void WriteBool(bool value)
		{
			CheckCapacity(1);

			Buffer.SetByte(data2, length, value ? (byte)1 : (byte)0);
			length++;
		}

		/// <summary>
		/// Writes the four bytes most significant first, so 258 becomes 00 00 01 02.
		/// </summary>
		public void WriteInt32(int value)
		{
			CheckCapacity(4);

			int i = value;
			uint b;
			b = (uint)(i & -16777216);
			b >>= 24;
			Buffer.SetByte(data2, length, (byte)b);
			length++;

			b = (uint)(i & 16711680);
			b >>= 16;
			Buffer.SetByte(data2, length, (byte)b);
			length++;

			b = (uint)(i & 65280);
			b >>= 8;
			Buffer.SetByte(data2, length, (byte)b);
			length++;

			b = (uint)(i & 255);
			Buffer.SetByte(data2, length, (byte)b);
			length++;
		}

		/// <summary>
		/// The prefix is the character count. Encoding.ASCII writes one byte per character,
		/// replacing non-ASCII characters with '?', so the prefix always matches the bytes written.
		/// </summary>
		public void WriteString(string value)
		{
			WriteInt32(value.Length);
			if (value.Length > 0) WriteBytes(Encoding.ASCII.GetBytes(value));
		}

		public void WriteBytesWithLength(byte[] value)
		{
			WriteInt32(value.Length);
			if (value.Length != 0) WriteBytes(value);
		}

		public void WriteBytesWithLength(byte[] T_0, int T_1, int T_2)
		{
			WriteInt32(T_2);
			if (T_2 > 0) WriteBytes(T_0, T_1, T_2);
		}
	}

	/// <summary>
	/// Same encodings as PacketWriterBase, but the MemoryStream handles growth and there is no
	/// Reset.
	/// </summary>
	internal abstract class StreamPacketWriterBase : Devart.Cryptography.PKI.e
	{
		protected MemoryStream stream;

		public abstract void WriteValue(BigInteger value);

		public StreamPacketWriterBase() => stream = new MemoryStream(512);

		public byte[] ToArray() => stream.ToArray();

		public long Length => stream.Length;

		public void WriteBytes(byte[] T_0) => stream.Write(T_0, 0, T_0.Length);

		public void WriteBytes(byte[] T_0, int T_1, int T_2) => stream.Write(T_0, T_1, T_2);

		public void WriteByte(byte T_0) => stream.WriteByte(T_0);

		public void WriteBool(bool value) => stream.WriteByte(value ? (byte)1 : (byte)0);

		public void WriteInt32(int value)
		{
			int i = value;
			uint b;
			b = (uint)(i & -16777216);
			b >>= 24;
			stream.WriteByte((byte)b);

			b = (uint)(i & 16711680);
			b >>= 16;
			stream.WriteByte((byte)b);

			b = (uint)(i & 65280);
			b >>= 8;
			stream.WriteByte((byte)b);

			b = (uint)(i & 255);
			stream.WriteByte((byte)b);
		}

		public void WriteString(string value)
		{
			WriteInt32(value.Length);
			if (value.Length > 0) WriteBytes(Encoding.ASCII.GetBytes(value));
		}

		public void WriteBytesWithLength(byte[] T_0)
		{
			WriteInt32(T_0.Length);
			if (T_0.Length != 0) WriteBytes(T_0);
		}

		public void WriteBytesWithLength(byte[] T_0, int T_1, int T_2)
		{
			WriteInt32(T_2);
			if (T_2 > 0) WriteBytes(T_0, T_1, T_2);
		}
	}

	internal class SshPacketReader : PacketReader
	{
		public SshPacketReader(byte[] buffer) : base(buffer) { }

		public BigInteger ReadMpInt()
		{
			// The prefix is a bit count rounded up to bytes: 1024 gives 128 and 1025 gives 129.
			int bytes = (ReadInt32() + 7)/8;
			return new BigInteger(ReadBytes(bytes));
		}

		/// <summary>
		/// Tag 2 is followed by a length byte. 129 means the length is in the next byte, 130 means
		/// it is in the next two bytes, and any other value is the length itself. Leading zero
		/// bytes are skipped and taken off the length, so 02 81 81 00 … reads 128 bytes. Tag 4
		/// skips one byte and builds the value from zero bytes. Any other tag returns null.
		/// </summary>
		public BigInteger ReadAsn1Integer()
		{
			int len = 0;
			byte st = ReadByte();
			if (st != 2)
			{
				if (st == 4)
				{
					ReadByte();
				}
				else
				{
					return null;
				}
				len = 0;
			}
			else
			{
				st = ReadByte();
				if (st == 129)
				{
					len = ReadByte();
				}
				else if (st == 130)
				{
					len = ReadInt16();
				}
				else
				{
					len = (int)st;
				}
				while (PeekByte() == 0)
				{
					ReadByte();
					len--;
				}
			}
			return new BigInteger(ReadBytes(len));
		}

		/// <summary>
		/// Unlike ReadBytesWithLength, an out-of-range length returns null instead of throwing,
		/// after the 4-byte length has been consumed.
		/// </summary>
		public BigInteger ReadBoundedBytes()
		{
			int largeint = ReadInt32();
			if (largeint < 0 || largeint > (GetBuffer().Length - GetPosition())) return null;
			return new BigInteger(ReadBytes(largeint));
		}

		public override BigInteger ReadValue() => new BigInteger(ReadBytesWithLength());

		public PacketTypeSsh2 ReadPacketType() => (PacketTypeSsh2) ReadByte();
	}

	internal class SshPacketWriter : PacketWriterBase
	{
		public override void WriteValue(BigInteger value)
		{
			byte[] data = value.i();
			int len = data.Length;
			// A zero byte is put in front when the top bit is set, so the value is not read as
			// negative. For example, 80 01 is written as length 3 followed by 00 80 01. data must
			// not be empty.
			if (data[0] >= 128)
			{
				WriteInt32(++len);
				WriteByte(0);
			}
			else
			{
				WriteInt32(len);
			}
			WriteBytes(data);
		}

		public void WriteMpInt(BigInteger value)
		{
			WriteInt32(value.d());
			WriteBytes(value.i());
		}

		public void WritePacketType(PacketTypeSsh2 value)
		{
			WriteByte((byte)value);
		}
		public SshPacketWriter() { }
	}

	/// <summary>
	/// Unread bytes lie between start and end. The first 4 bytes (HeaderSize) are kept free, so
	/// both offsets start at 4.
	/// </summary>
	internal class PacketBuffer
	{
		public const int InitialCapacity = 35840;

		public const int HeaderSize = 4;

		private byte[] data;

		public int GetReadOffset() => start;

		public void SetReadOffset(int value) => start = value;

		public int GetWriteOffset() => end;

		public void SetWriteOffset(int value) => end = value;

		private int start, end;

		public bool HasUnreadData() => start < end;

		public byte[] GetBuffer() => data;

		public PacketBuffer()
		{
			data = new byte[InitialCapacity];
			start = 4;
			end = 4;
		}

		/// <summary>
		/// When largeint more bytes do not fit after end, the array grows to end+largeint and all
		/// old bytes are copied over. For example, with a length of 35840, end at 35000 and 1000
		/// needed, it becomes 36000. It never shrinks.
		/// </summary>
		public void EnsureCapacity(int largeint) 
		{
			if (largeint > (data.Length - end))
			{
				byte[] tmp = new byte[end + largeint];
				Buffer.BlockCopy(data, 0, tmp, 0, data.Length);
				data = tmp;
			}
		}

		/// <summary>
		/// Moves unread bytes back to offset 4. For example, start 100 and end 150 become 4 and 54.
		/// An empty buffer just resets both offsets.
		/// </summary>
		public void Compact()
		{
			if (start == end)
			{
				start = 4;
				end = 4;
			}
			else
			{
				int cnt = end - start;
				Buffer.BlockCopy(data, start, data, 4, cnt);
				start = 4;
				end = 4 + cnt;
			}
		}
	}
}
