/// <summary>
/// Computes the 32-bit FNV-1a hash of a string's UTF-16 characters, one char per step; null yields
/// 0.
/// </summary>
sealed class StringHasher
{
	internal static uint ComputeStringHash(string s)
	{
		uint res = 0;
		if (s != null)
		{
			res = 0x811c9dc5;
			for (int i = 0; i < s.Length; i++)
			{
				res = (s[i] ^ res) * 16777619;
			}
		}
		return res;
	}
}
