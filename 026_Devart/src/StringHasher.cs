/// <summary>
/// Computes a 32-bit FNV-1a hash over each UTF-16 char of the string; a null string hashes to 0.
/// </summary>
sealed class StringHasher
{
	internal static uint ComputeStringHash(string s)
	{
		uint ret = 0;
		if (s != null) {
			ret = 2166136261;

			for (int i = 0; i < s.Length; i++)
				ret = ((ret ^ s[i]) * 16777619);
		}
		return ret;
	}
}
