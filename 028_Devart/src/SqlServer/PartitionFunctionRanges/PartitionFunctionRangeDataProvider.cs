/*
 * Collects the boundary values of one named partition function and appends them to the matching
 * SqlPartitionFunctionModel already loaded into the context. BeforeFetch must run before any Read,
 * because it fetches the partition function collection that Read searches by name.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace SqlServer.PartitionFunctionRanges
{
	internal class PartitionFunctionRangeDataProvider : SqlLoaderBase
	{
		public PartitionFunctionRangeDataProvider(string name)
			: base("PartitionFunctionRange")
		{
			partitionFunctionName = name;
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			retrievedPartitionFunctions = Context.GetCollection(this, DbObjectType.PartitionFunction);
		}

		public override string GetQuery(string schemaObjectTypeSelection)
		{
			if (IsPartitioningSupported())
			{
				return string.Format(@"SELECT
  pr.value as partition_value,
  pf.name
FROM sys.partition_range_values pr WITH (NOLOCK)
INNER JOIN sys.partition_functions pf WITH (NOLOCK) ON pf.function_id = pr.function_id
WHERE pf.name = N{0}
ORDER BY pf.name, pr.parameter_id, pr.boundary_id", Context.NameConverter.ValidateString(partitionFunctionName));
			}
			throw new NotSupportedException();
		}

		public override void Read(IDataReader reader)
		{
			// Rows arrive ordered by parameter and boundary id, so Values is filled in boundary
			// order; a row whose function is not in the collection is skipped.
			var function = ModelHelpers.FindModel(retrievedPartitionFunctions, reader.GetString(reader.GetOrdinal("name")), ref currentFunctionId) as SqlPartitionFunctionModel;
			if (function != null)
			{
				function.Values.Add(reader.GetValue(reader.GetOrdinal("partition_value")));
			}
		}

		private IDescribeModelCollection retrievedPartitionFunctions;
		private int currentFunctionId;
		private string partitionFunctionName;
	}
}
