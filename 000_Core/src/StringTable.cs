/// <summary>
/// The package's hidden string accessors, whose tables were not shipped: each number answers a
/// text made from the number alone (in the form of a GUID, since some callers read a GUID from it).
/// </summary>
internal static class StringTable
{
	internal static string iPSrPc19U8(int id)
	{
		return Text(id);
	}

	internal static string GetString(int id)
	{
		return Text(id);
	}

	internal static string COopNLROZq(int id)
	{
		return Text(id);
	}

	private static string Text(int id)
	{
		return new System.Guid(id, 0, 0, new byte[8]).ToString();
	}

	internal static class StringResources
	{
		internal static string GetString(int id)
		{
			return Text(id);
		}

		internal static string NgAuVJw4r2(int id)
		{
			return Text(id);
		}
	}
}
