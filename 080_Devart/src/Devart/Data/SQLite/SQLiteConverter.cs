/*
 * Converts between native SQLite memory and .NET values. Static readers copy UTF-8 text, UTF-16
 * text or raw bytes out of unmanaged pointers. A length of -1 (UTF-8) or a scan for a zero code
 * unit (UTF-16) marks a terminated string. ToUtf8Bytes builds zero-terminated UTF-8 for the
 * reverse direction. Instance members depend on two answers from the subclass: UsesUtf16 picks the
 * text decoder in ReadText, and GetDateFormat decides whether dates and time spans are written as
 * tick counts or as text in the first format of the static tables.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;

namespace Devart.Data.SQLite
{
	internal abstract class SQLiteConverter
	{
		public abstract bool UsesUtf16();

		public abstract SQLiteDateFormats GetDateFormat();

		public static string ReadUtf8String(nint pointer, int length)
		{
			if (length == 0 || pointer == IntPtr.Zero)
				return string.Empty;
			if (length == -1)
			{
				// With -1 the loop counts the bytes up to the terminator. length becomes 0, then
				// grows while the byte at that offset is non-zero, so "ab" followed by a zero
				// gives 2.
				do
				{
					length++;
				}
				while (Marshal.ReadByte(pointer, length) != 0);
			}
			byte[] array = new byte[length];
			Marshal.Copy(pointer, array, 0, length);
			return Encoding.UTF8.GetString(array, 0, length);
		}

		public static byte[] ReadBytes(nint pointer, int length)
		{
			if (length == 0 || pointer == IntPtr.Zero)
				return null;
			if (length == -1)
			{
				do
				{
					length++;
				}
				while (Marshal.ReadByte(pointer, length) != 0);
			}
			if (length == 0)
				return null;
			// The array is one byte longer than the copied data, so its last element stays zero; 3
			// bytes read give a 4-byte array.
			byte[] array = new byte[length + 1];
			Marshal.Copy(pointer, array, 0, length);
			return array;
		}

		public static string ReadUtf8Terminated(nint pointer)
		{
			return SQLiteConverter.ReadUtf8String(pointer, -1);
		}

		public static string ReadUtf16Terminated(nint pointer)
		{
			if (pointer == IntPtr.Zero)
				return string.Empty;
			int i = 0;

			// i counts bytes in steps of two, so it is already the byte length that
			// ReadUtf16String expects.
			for (i = 0; i < int.MaxValue - 1; i += 2)
			{
				if (Marshal.ReadInt16(pointer, i) == 0)
					break;
			}

			return SQLiteConverter.ReadUtf16String(pointer, i);
		}

		public static string ReadUtf16String(nint pointer, int length)
		{
			if (pointer == IntPtr.Zero)
				return string.Empty;

			// length is a byte count and is halved into UTF-16 characters, so 6 bytes read 3
			// characters.
			if (length <= 0)
				return "";
			else
				return Marshal.PtrToStringUni(pointer, length / 2);
		}

		public static byte[] ToUtf8Bytes(string value)
		{
			if (value == null)
				return null;

			// One extra byte holds the zero terminator; "abc" gives 4 bytes, the last of them 0.
			int num = Encoding.UTF8.GetByteCount(value) + 1;
			byte[] array = new byte[num];
			num = Encoding.UTF8.GetBytes(value, 0, value.Length, array, 0);
			array[num] = 0;
			return array;
		}

		public byte[] DateToBytes(DateTime value)
		{
			return SQLiteConverter.ToUtf8Bytes(this.DateToString(value));
		}

		static SQLiteConverter()
		{
			string[] formats = new string[25];
			formats[0] = "yyyy-MM-dd HH:mm:ss.ffffff";
			formats[1] = "yyyy-MM-dd HH:mm:ss.fffff";
			formats[2] = "yyyy-MM-dd HH:mm:ss.ffff";
			formats[3] = "yyyy-MM-dd HH:mm:ss.fff";
			formats[4] = "yyyy-MM-dd HH:mm:ss.ff";
			formats[5] = "yyyy-MM-dd HH:mm:ss.f";
			formats[6] = "yyyy-MM-dd HH:mm:ss";
			formats[7] = "yyyy-MM-dd HH:mm";
			formats[8] = "yyyyMMddHHmmss";
			formats[9] = "yyyyMMddHHmm";
			formats[10] = "yyyyMMddTHHmmssffffff";
			formats[11] = "yyyy-MM-dd";
			formats[12] = "yy-MM-dd";
			formats[13] = "yyyyMMdd";
			formats[14] = "HH:mm:ss";
			formats[15] = "HH:mm";
			formats[16] = "THHmmss";
			formats[17] = "THHmm";
			formats[18] = "yyyy-MM-dd HH:mm:ss.fff";
			formats[19] = "yyyy-MM-ddTHH:mm";
			formats[20] = "yyyy-MM-ddTHH:mm:ss";
			formats[21] = "yyyy-MM-ddTHH:mm:ss.fff";
			formats[22] = "yyyy-MM-ddTHH:mm:ss.ffffff";
			formats[23] = "HH:mm:ss.fff";
			formats[24] = "yyyy-MM-dd HH:mm:ss.fffffff";
			DateTimeFormats = formats;
			formats = new string[10];
			formats[0] = "HH:mm:ss.ffffff";
			formats[1] = "HH:mm:ss.fffff";
			formats[2] = "HH:mm:ss.ffff";
			formats[3] = "HH:mm:ss.fff";
			formats[4] = "HH:mm:ss.ff";
			formats[5] = "HH:mm:ss.f";
			formats[6] = "HH:mm:ss";
			formats[7] = "HH:mm";
			formats[8] = "THHmmss";
			formats[9] = "THHmm";
			TimeSpanFormats = formats;
		}

		public byte[] TimeSpanToBytes(TimeSpan value)
		{
			return SQLiteConverter.ToUtf8Bytes(this.TimeSpanToString(value));
		}

		public string DateToString(DateTime value)
		{
			// Only Ticks writes a number; ISO8601 and every other format give the same text, with
			// six fraction digits.
			switch (this.GetDateFormat())
			{
				case SQLiteDateFormats.Ticks:
					return value.Ticks.ToString(CultureInfo.InvariantCulture);
				case SQLiteDateFormats.ISO8601:
					return value.ToString(DateTimeFormats[0], CultureInfo.InvariantCulture);
				default:
					return value.ToString(DateTimeFormats[0], CultureInfo.InvariantCulture);
			}
		}

		public string TimeSpanToString(TimeSpan value)
		{
			switch (this.GetDateFormat())
			{
				case SQLiteDateFormats.Ticks:
					return value.Ticks.ToString(CultureInfo.InvariantCulture);
				case SQLiteDateFormats.ISO8601:
					// The span is rebuilt as a DateTime from its ticks, so only the time of day is
					// written. 1 h 2 min 3.5 s gives "01:02:03.500000", and whole days do not
					// appear.
					return new DateTime(value.Ticks).ToString(TimeSpanFormats[0], CultureInfo.InvariantCulture);
				default:
					return new DateTime(value.Ticks).ToString(TimeSpanFormats[0], CultureInfo.InvariantCulture);
			}
		}

		public string ReadText(nint pointer, int length)
		{
			if (this.UsesUtf16())
				return SQLiteConverter.ReadUtf16String(pointer, length);
			else
				return SQLiteConverter.ReadUtf8String(pointer, length);
		}

		public static string[] DateTimeFormats;
		public static string[] TimeSpanFormats;
	}
}
