/*
 * Binds a byte payload plus a one-byte flag to the current machine by encrypting it with a key
 * hashed from the machine identifier in the registry. Protect prepends the flag and writes an
 * 8-byte header of the plain length and its 16-rounded length, each XORed with a mask derived from
 * the key, then appends the blocks from LicenseCipher. Unprotect checks that header before
 * decrypting and strips the flag. Unprotect accepts an explicit key; without one, data decrypts
 * only where the derived machine identifier matches.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Devart.Licensing
{
	internal static class MachineBoundCipher
	{
		#region dll

		[DllImport("Advapi32.dll", EntryPoint="RegOpenKeyEx")]
		private static extern uint RegOpenKeyEx(UIntPtr hKey, string lpSubKey, uint ulOptions, int samDesired, out int phkResult);

		[DllImport("Advapi32.dll", EntryPoint="RegCloseKey")]
		private static extern uint RegCloseKey(int hKey);

		[DllImport("Advapi32.dll", EntryPoint="RegQueryValueEx")]
		private static extern int RegQueryValueEx(int hKey, string lpValueName, int lpReserved, ref uint lpType, System.Text.StringBuilder lpData, ref uint lpcbData);
		#endregion

		internal static byte[] Unprotect(byte[] data, out bool flag, byte[] key)
		{
			var keyBytes = key;
			if (keyBytes == null)
				keyBytes = GetMachineKey();

			int mask = Devart.Cryptography.b.a(keyBytes);
			int length = ReadInt32(data, 0) ^ mask;
			int paddedLength = ReadInt32(data, 4) ^ mask;
			// The header must give a positive length, and a padded length that is a multiple of
			// 16, at least 16 and not below length; anything else throws InvalidDataException.
			if (length <= 0 || paddedLength < length || paddedLength < 16 || paddedLength % 16 != 0)
			{
				throw new System.IO.InvalidDataException();
			}
			// Decryption starts after the 8-byte header; byte 0 of the result is the flag written
			// by Protect and the rest is the payload.
			byte[] decrypted = LicenseCipher.DecryptBlocks(keyBytes, data, 8, length);
			flag = (decrypted[0] != 0);
			byte[] result = new byte[decrypted.Length - 1];
			System.Buffer.BlockCopy(decrypted, 1, result, 0, result.Length);
			return result;
		}

		internal static byte[] Protect(byte[] data, bool flag)
		{
			var plain = new byte[data.Length + 1];
			plain[0] = (byte)(flag ? 1 : 0);
			System.Buffer.BlockCopy(data, 0, plain, 1, data.Length);
			int length = plain.Length;
			// Rounds up to a multiple of 16: a 20-byte payload gives plain length 21,
			// (21+15)>>4<<4 = 32, so the output is 40 bytes.
			int paddedLength = length + 15 >> 4 << 4;
			byte[] keyBytes = GetMachineKey();
			int mask = Devart.Cryptography.b.a(keyBytes);
			var result = new byte[8 + paddedLength];
			// The lengths are XORed with the key mask, and Unprotect XORs with the same mask to
			// recover them.
			WriteInt32(result, 0, length ^ mask);
			WriteInt32(result, 4, paddedLength ^ mask);
			byte[] encrypted = LicenseCipher.EncryptBlocks(keyBytes, plain, 0);
			System.Buffer.BlockCopy(encrypted, 0, result, 8, encrypted.Length);
			return result;
		}

		private static byte[] GetMachineKey()
		{
			return ComputeHash(GetMachineId());
		}

		private static byte[] ComputeHash(string text)
		{
			// The UTF-16 bytes of the identifier are hashed, and the output buffer is sized by the
			// hasher object itself.
			var sHA256Managed = new Devart.Cryptography.d();
			var hash = new byte[sHA256Managed.f7()];
			byte[] bytes = Encoding.Unicode.GetBytes(text);
			sHA256Managed.a(bytes, 0, bytes.Length);
			sHA256Managed.ga(hash, 0);
			return hash;
		}

		private static string GetMachineId()
		{
			string text = string.Empty;
			try
			{
				// The identifier falls back from MachineGuid to ProductId, then to a fixed string;
				// exceptions are swallowed, so a key is always produced.
				text = ReadRegistryString(@"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
				if (string.IsNullOrEmpty(text))
				{
					text = ReadRegistryString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductId");
				}
			}
			catch (Exception)
			{
			}
			if (string.IsNullOrEmpty(text))
			{
				text = "{ADB0FE93-556D-4CA2-946D-3E10DE9031A6}";
			}
			return text;
		}

		private static void WriteInt32(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)value;
			buffer[offset + 1] = (byte)(value >> 8);
			buffer[offset + 2] = (byte)(value >> 16);
			buffer[offset + 3] = (byte)(value >> 24);
		}

		private static int ReadInt32(byte[] buffer, int offset)
		{
			// Inverse of WriteInt32, assembling four little-endian bytes.
			return (int)buffer[offset++] | (int)buffer[offset++] << 8 | (int)buffer[offset++] << 16 | (int)buffer[offset++] << 24;
		}

		private static string ReadRegistryString(string subKey, string valueName)
		{
			var uIntPtr = new UIntPtr(2147483650u);
			const int access = 257;
			int keyHandle = 0;
			try
			{
				// Returns null if the key cannot be opened; otherwise the text left in the
				// 1024-character buffer is returned, and an empty result moves GetMachineId to its
				// next source.
				if (RegOpenKeyEx(uIntPtr, subKey, 0u, access, out keyHandle) != 0u)
				{
					return null;
				}
				uint valueType = 0u;
				uint dataSize = 1024u;
				var stringBuilder = new StringBuilder(1024);
				RegQueryValueEx(keyHandle, valueName, 0, ref valueType, stringBuilder, ref dataSize);
				return stringBuilder.ToString();
			}
			finally
			{
				// The handle is closed only when opening set it to a nonzero value.
				if (keyHandle != 0)
				{
					RegCloseKey(keyHandle);
				}
			}
		}
	}
}
