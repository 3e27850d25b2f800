// The errors that the Salesforce service returned for the records of one call or bulk batch, in the order it returned them (written from SalesforceConnection's and SalesforceException's calls).
namespace Devart.Data.Salesforce
{
	using System;
	using System.Collections.ObjectModel;

	[Serializable]
	internal sealed class ErrorCollection : Collection<ApiErrorInfo>
	{
		internal void AddError(ApiErrorInfo error)
		{
			Add(error);
		}
	}
}
