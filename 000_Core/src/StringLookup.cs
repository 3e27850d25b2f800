/// <summary>
/// A hidden string accessor whose table was not shipped: each number answers the text of
/// StringTable for the same number.
/// </summary>
internal static class StringLookup
{
	internal static string QX0k207OgY(int id)
	{
		return StringTable.GetString(id);
	}
}
