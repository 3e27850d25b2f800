/*
 * Internal enums for bulk results, actions and states, each with explicit consecutive values
 * starting at zero.
 */
using System.ServiceModel;

namespace Devart.Data.Salesforce.Bulk
{
	internal enum ResultType
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4
	}

	internal enum BulkAction
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
		Value5 = 5
	}

	internal enum BulkState
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3
	}
}
