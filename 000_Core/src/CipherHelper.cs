using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The licence file's ciphers: the session key is AES-encrypted under a key and IV made from two
/// texts, the payload under the session key.
/// </summary>
internal static class CipherHelper
{
	internal static byte[] JuWrXrKnhq(string keyText, string ivText, byte[] data, int offset, int length)
	{
		using (var sha = SHA256.Create())
		using (var md5 = MD5.Create())
			return Decrypt(sha.ComputeHash(Encoding.UTF8.GetBytes(keyText)), md5.ComputeHash(Encoding.UTF8.GetBytes(ivText)), data, offset, length);
	}

	/// <summary>
	/// The session key holds the AES key and then the IV.
	/// </summary>
	internal static byte[] QlprOY2BPR(byte[] sessionKey, byte[] data, int offset, int length)
	{
		var key = new byte[sessionKey.Length - 16];
		var iv = new byte[16];
		System.Array.Copy(sessionKey, 0, key, 0, key.Length);
		System.Array.Copy(sessionKey, key.Length, iv, 0, 16);
		return Decrypt(key, iv, data, offset, length);
	}

	private static byte[] Decrypt(byte[] key, byte[] iv, byte[] data, int offset, int length)
	{
		using (var aes = Aes.Create())
		using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
			return decryptor.TransformFinalBlock(data, offset, length);
	}
}
