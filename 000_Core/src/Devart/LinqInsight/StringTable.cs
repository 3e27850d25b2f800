namespace Devart.LinqInsight
{
	/// <summary>
	/// The package's hidden string accessor, whose table was not shipped: each number answers a
	/// text made from the number alone.
	/// </summary>
	internal static class StringTable
	{
		internal static string iPSrPc19U8(int id)
		{
			return "S" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
