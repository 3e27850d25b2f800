// Reads one selected field of a partner service record: the record's field elements stand in the order of the query's select list, so a field is found by its position there (written from the Salesforce readers' calls).
namespace Devart.Data.Salesforce
{
	using System.Xml;
	using Devart.Data.Internal.PartnerService;

	internal class FieldAccessor
	{
		private readonly int index;

		internal FieldAccessor(int index)
		{
			this.index = index;
		}

		internal virtual object GetValue(sObject record)
		{
			XmlElement element = GetElement(record);
			return IsNil(element) ? null : element.InnerText;
		}

		internal virtual bool IsNull(sObject record)
		{
			return IsNil(GetElement(record));
		}

		protected XmlElement GetElement(sObject record)
		{
			if (record.Any == null || index >= record.Any.Length)
				return null;
			return record.Any[index];
		}

		/// <summary>
		/// The service marks an empty field with xsi:nil.
		/// </summary>
		protected static bool IsNil(XmlElement element)
		{
			return element == null || element.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance") == "true";
		}
	}
}
