// A field of a Salesforce object that has a list of values (a picklist): its name, whether several values may be chosen, whether other values may be typed, and the values (written from PartnerSchemaLoader.GetMetadataTypes, which fills it).
namespace Devart.Data.Salesforce
{
	internal sealed class EnumFieldInfo
	{
		public string Name { get; internal set; }

		public bool IsMultiPicklist { get; internal set; }

		public bool IsCombobox { get; internal set; }

		public KeyValueOptions[] Values { get; internal set; }
	}
}
