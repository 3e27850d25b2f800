/*
 * Loads a license record from a file or a byte buffer, returning null on any failure instead of
 * throwing. The first four bytes must match HashFunction's hash of the remaining bytes; if they
 * don't, the buffer goes through PayloadTransform.c6xrHO64fj once and the checksum is tested
 * again. On a match, the header bytes give a session key through CipherHelper.JuWrXrKnhq, which
 * CipherHelper.QlprOY2BPR applies to the payload. The result is parsed into numbered fields, and
 * IsValidRecord must accept them before a LicenseRecord is built.
 */
namespace Storage
{
	internal static class LicenseReader
	{
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static global::Storage.LicenseRecord LoadFile(string path)
		{
			try
			{
				// CheckFile throws for a missing file or a size outside 128 bytes to 2 MiB, and
				// the catch below turns that into null.
				CheckFile(path);
				byte[] data = global::System.IO.File.ReadAllBytes(path);
				if (data.Length < 4)
				{
					return null;
				}
				// No transform data is passed when loading from a file.
				return ParseBuffer(data, null);
			}
			catch (global::System.Exception)
			{
				return null;
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static global::Storage.LicenseRecord ParseBuffer(byte[] data, byte[] transformData)
		{
			try
			{
				// The checksum covers every byte after the 4-byte checksum itself.
				int checksum = global::Hashing.HashFunction.ComputeHash(data, 4, data.Length - 4);
				int storedChecksum = ReadInt32(data, 0);
				bool transformed = false;
				if (storedChecksum != checksum)
				{
					// The transform reports through transformed whether it changed the data, and
					// that flag picks the key pair used in DecryptPayload.
					data = global::PayloadTransform.c6xrHO64fj(data, out transformed, transformData);
					if (data.Length < 4)
					{
						return null;
					}
				}
				checksum = global::Hashing.HashFunction.ComputeHash(data, 4, data.Length - 4);
				// After a transform, the checksum is read again from the new buffer.
				if (ReadInt32(data, 0) == checksum)
				{
					// Decryption errors and malformed lengths throw, and the catch below turns
					// them into null.
					data = DecryptPayload(data, transformed);
					global::System.Collections.Generic.Dictionary<int, object> fields = ReadFields(data);
					if (fields != null && IsValidRecord(fields))
					{
						return new global::Storage.LicenseRecord(fields);
					}
				}
				return null;
			}
			catch (global::System.Exception)
			{
				return null;
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void CheckFile(string path)
		{
			if (!global::System.IO.File.Exists(path))
			{
				throw new global::System.IO.FileNotFoundException();
			}
			global::System.IO.FileInfo info = new global::System.IO.FileInfo(path);
			// Accepted sizes run from 128 bytes up to 2097152 bytes (2 MiB).
			if (info.Length < 128L || info.Length > 2097152L)
			{
				throw new global::System.IO.InvalidDataException();
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static byte[] DecryptPayload(byte[] data, bool transformed)
		{
			int offset = 4;
			// Layout: checksum at bytes 0 to 3, header length at 4 to 7, then the header bytes,
			// then the payload length, the padded length and the payload.
			int headerLength = ReadInt32(data, offset);
			offset += 4;
			// The header must be 1 to 128 bytes long and leave at least one byte after it.
			if (headerLength <= 0 || headerLength > 128 || headerLength >= data.Length - offset)
			{
				throw new global::System.IO.InvalidDataException();
			}
			string keyText;
			string ivText;
			// The key and IV texts are string table entries, with a separate pair for transformed
			// input.
			if (transformed)
			{
				keyText = global::StringTable.COopNLROZq(11482);
				ivText = global::StringTable.COopNLROZq(11494);
			}
			else
			{
				keyText = global::StringTable.COopNLROZq(12010);
				ivText = global::StringTable.COopNLROZq(12022);
			}
			byte[] sessionKey = global::CipherHelper.JuWrXrKnhq(keyText, ivText, data, offset, headerLength);
			offset += headerLength;
			int payloadLength = ReadInt32(data, offset);
			offset += 4;
			int paddedLength = ReadInt32(data, offset);
			offset += 4;
			// paddedLength is only checked here: at least 16, a multiple of 16 and no smaller than
			// payloadLength. Only payloadLength bytes are passed on, and they must fit in the rest
			// of the buffer.
			if (payloadLength <= 0 || paddedLength < payloadLength || paddedLength < 16 || (paddedLength % 16) != 0 || payloadLength > data.Length - offset)
			{
				throw new global::System.IO.InvalidDataException();
			}
			return global::CipherHelper.QlprOY2BPR(sessionKey, data, offset, payloadLength);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static global::System.Collections.Generic.Dictionary<int, object> ReadFields(byte[] data)
		{
			// Each entry is a 4-byte id, a 1-byte kind, a 2-byte length and then the value; the
			// length is used only for strings, as a count of UTF-16 characters.
			global::System.Collections.Generic.Dictionary<int, object> fields = new global::System.Collections.Generic.Dictionary<int, object>();
			int offset = 0;
			while (offset < data.Length)
			{
				int id = ReadInt32(data, offset);
				offset += 4;
				global::ValueSerialization.ValueKind kind = (global::ValueSerialization.ValueKind)data[offset];
				offset++;
				short length = ReadInt16(data, offset);
				offset += 2;
				switch (kind)
				{
					// A repeated id keeps the last value read for it.
					case global::ValueSerialization.ValueKind.Boolean: fields[id] = data[offset++] != 0; break;
					case global::ValueSerialization.ValueKind.Byte: fields[id] = data[offset++]; break;
					case global::ValueSerialization.ValueKind.Int16: fields[id] = ReadInt16(data, offset); offset += 2; break;
					case global::ValueSerialization.ValueKind.Int32: fields[id] = ReadInt32(data, offset); offset += 4; break;
					case global::ValueSerialization.ValueKind.Int64: fields[id] = ReadInt64(data, offset); offset += 4; break;
					case global::ValueSerialization.ValueKind.DateTime: fields[id] = new global::System.DateTime(ReadInt64(data, offset), global::System.DateTimeKind.Utc); offset += 8; break;
					case global::ValueSerialization.ValueKind.String: fields[id] = ReadString(data, offset, length); offset += length * 2; break;
					case global::ValueSerialization.ValueKind.Guid: fields[id] = ReadGuid(data, offset); offset += 16; break;
					// An unknown kind makes the whole record unreadable, and null is returned.
					default: return null;
				}
			}
			return fields;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsValidRecord(global::System.Collections.Generic.Dictionary<int, object> fields)
		{
			object value;
			// Required fields: 0 is the kind byte, 1 a non-empty string, 2 an int and 3 a Guid.
			if (!fields.TryGetValue(0, out value) || !(value is byte))
			{
				return false;
			}
			global::Storage.ResultKind kind = (global::Storage.ResultKind)(byte)value;
			if (!fields.TryGetValue(1, out value) || string.IsNullOrEmpty(value as string))
			{
				return false;
			}
			if (!fields.TryGetValue(2, out value) || !(value is int))
			{
				return false;
			}
			if (!fields.TryGetValue(3, out value) || !(value is global::System.Guid))
			{
				return false;
			}
			// TimeLimited records also need DateTime fields 4 and 5; Perpetual and Site records
			// need nothing more, and any other kind is rejected.
			if (kind == global::Storage.ResultKind.TimeLimited)
			{
				if (!fields.TryGetValue(4, out value) || !(value is global::System.DateTime))
				{
					return false;
				}
				if (!fields.TryGetValue(5, out value) || !(value is global::System.DateTime))
				{
					return false;
				}
			}
			else if (kind != global::Storage.ResultKind.Perpetual && kind != global::Storage.ResultKind.Site)
			{
				return false;
			}
			return true;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static short ReadInt16(byte[] data, int offset)
		{
			// Little-endian; the bytes 0xFF, 0xFF give -1, and a negative string length then makes
			// ReadString throw.
			return (short)(data[offset++] | data[offset++] << 8);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int ReadInt32(byte[] data, int offset)
		{
			return data[offset++] | data[offset++] << 8 | data[offset++] << 16 | data[offset++] << 24;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static long ReadInt64(byte[] data, int offset)
		{
			// The low half goes through uint so its top bit cannot sign-extend into the high half;
			// the bytes 01 00 00 00 02 00 00 00 give 0x0000000200000001.
			uint low = (uint)(data[offset++] | data[offset++] << 8 | data[offset++] << 16) | (uint)data[offset++] << 24;
			return (long)(uint)(data[offset++] | data[offset++] << 8 | data[offset++] << 16 | data[offset++] << 24) << 32 | low;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string ReadString(byte[] data, int offset, int length)
		{
			// Each character takes two little-endian bytes, so length characters use length * 2
			// bytes.
			char[] chars = new char[length];
			int index = 0;
			while (index < length)
			{
				chars[index] = (char)ReadInt16(data, offset);
				index++;
				offset += 2;
			}
			return new string(chars);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static global::System.Guid ReadGuid(byte[] data, int offset)
		{
			byte[] bytes = new byte[16];
			global::System.Buffer.BlockCopy(data, offset, bytes, 0, 16);
			// Guid(byte[]) reads the first three groups little-endian, so the bytes match
			// Guid.ToByteArray output.
			return new global::System.Guid(bytes);
		}
	}
}
