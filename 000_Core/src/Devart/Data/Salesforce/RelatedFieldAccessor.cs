// Reads a field of a related object in a partner service record: the related object is the record's field element at the object's position, and its field is the child element at the field's position (its type and Id come first; written from the Salesforce readers' calls).
namespace Devart.Data.Salesforce
{
	using System.Xml;
	using Devart.Data.Internal.PartnerService;

	internal sealed class RelatedFieldAccessor : FieldAccessor
	{
		private readonly int fieldIndex;

		internal RelatedFieldAccessor(int objectIndex, int fieldIndex)
			: base(objectIndex)
		{
			this.fieldIndex = fieldIndex;
		}

		internal override object GetValue(sObject record)
		{
			XmlElement field = GetField(record);
			return IsNil(field) ? null : field.InnerText;
		}

		internal override bool IsNull(sObject record)
		{
			return IsNil(GetField(record));
		}

		private XmlElement GetField(sObject record)
		{
			XmlElement related = GetElement(record);
			if (IsNil(related))
				return null;
			int position = 0;
			foreach (XmlNode node in related.ChildNodes)
			{
				if (node is XmlElement element && position++ == fieldIndex)
					return element;
			}
			return null;
		}
	}
}
