/*
 * Builds a new JObject by passing each property, with a MarketoObject structure, to the JProperty
 * overload of the same method; the IfPresent variant returns an empty object for null input.
 */
using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
	internal static partial class JsonStructureMerger
	{
		public static JObject MergeStructure(JObject a_json, MarketoObject a_structure)
		{
			JObject tmp = new JObject();
			foreach (JProperty prop in a_json.Properties())
				tmp.Add(MergeStructure(prop, a_structure));
			return tmp;
		}

		public static JObject MergeStructureIfPresent(JObject a_json, MarketoObject a_structure)
		{
			JObject tmp = new JObject();
			if (a_json != null)
			{
				foreach (JProperty prop in a_json.Properties())
					tmp.Add(MergeStructureIfPresent(prop, a_structure));
			}
			return tmp;
		}
	}
}
