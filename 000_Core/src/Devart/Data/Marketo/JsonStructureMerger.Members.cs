using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// The half of 093's JsonStructureMerger that no file holds, written from its callers: a
  /// property is merged into a copy under its own name, and an array of records is merged record
  /// by record (a record that is not an object is copied as it is). No caller shows more of what
  /// the structure table (the field's StructureType) changes, so its fields change nothing here.
  /// </summary>
  internal static partial class JsonStructureMerger
  {
    public static JProperty MergeStructure(JProperty a_prop, MarketoObject a_structure)
    {
      return new JProperty(a_prop.Name, a_prop.Value.DeepClone());
    }

    public static JProperty MergeStructureIfPresent(JProperty a_prop, MarketoObject a_structure)
    {
      return MergeStructure(a_prop, a_structure);
    }

    public static JArray MergeStructureIfPresent(JArray a_json, MarketoObject a_structure)
    {
      JArray tmp = new JArray();
      if (a_json != null)
        foreach (JToken item in a_json)
          tmp.Add(item is JObject ? MergeStructureIfPresent((JObject)item, a_structure) : item.DeepClone());
      return tmp;
    }
  }
}
