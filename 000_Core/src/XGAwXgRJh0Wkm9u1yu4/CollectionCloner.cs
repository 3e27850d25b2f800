using System.Collections.Generic;

namespace XGAwXgRJh0Wkm9u1yu4
{
	/// <summary>
	/// Copies of the settings' dictionaries, so that what is serialized is never the live one.
	/// </summary>
	internal static class CollectionCloner
	{
		internal static Dictionary<string, string> hhB6bZV26M(Dictionary<string, string> source)
		{
			return source == null ? null : new Dictionary<string, string>(source);
		}

		internal static Dictionary<string, string> Yyk6vqHjtE(Dictionary<string, string> source)
		{
			return source == null ? new Dictionary<string, string>() : new Dictionary<string, string>(source);
		}
	}
}
