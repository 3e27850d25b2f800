// A constant column of a Salesforce query: it answers the select list's value for every record (written from SalesforceDataReader's calls).
namespace Devart.Data.Salesforce
{
	using Devart.Data.Internal.PartnerService;

	internal sealed class ConstantFieldAccessor : FieldAccessor
	{
		private readonly object value;

		internal ConstantFieldAccessor(object value)
			: base(-1)
		{
			this.value = value;
		}

		internal override object GetValue(sObject record)
		{
			return value;
		}

		internal override bool IsNull(sObject record)
		{
			return value == null;
		}
	}
}
