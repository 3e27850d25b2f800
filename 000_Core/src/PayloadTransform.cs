/// <summary>
/// The second form of a licence file's payload: the data combined byte by byte with the given
/// transform data. Without transform data the payload is taken as it is.
/// </summary>
internal static class PayloadTransform
{
	internal static byte[] c6xrHO64fj(byte[] data, out bool transformed, byte[] transformData)
	{
		transformed = transformData != null && transformData.Length > 0;
		if (!transformed)
			return data;
		var result = new byte[data.Length];
		for (int i = 0; i < data.Length; i++)
			result[i] = (byte)(data[i] ^ transformData[i % transformData.Length]);
		return result;
	}
}
