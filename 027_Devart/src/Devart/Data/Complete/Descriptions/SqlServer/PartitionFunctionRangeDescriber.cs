/*
 * Fills in the boundary values of partition functions that are already described. BeforeFetch
 * takes the PartitionFunction collection, and Read appends each row's value to the matching model.
 * BeforeFetch must run before Read, because collection is unset until then.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class PartitionFunctionRangeDescriber : ObjectDescriber
	{
		private IDescribeModelCollection collection;

		/// <summary>
		/// Lookup position, passed by ref on every Read, so it persists between rows.
		/// </summary>
		private int index;
		private string _name;

		public PartitionFunctionRangeDescriber(string name)
			: base("PartitionFunctionRange")
		{
			_name = name;
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			collection = Context.GetCollection(this, DbObjectType.PartitionFunction);
		}

		public override string GetQuery(string database)
		{
			if (IsSqlServer2005OrLater())
			{
				// Ordering by boundary_id keeps the boundaries in ascending order, so Values
				// stays in boundary order.
				return string.Format(
@"SELECT
  pr.value as partition_value,
  pf.name
FROM sys.partition_range_values pr WITH (NOLOCK)
INNER JOIN sys.partition_functions pf WITH (NOLOCK) ON pf.function_id = pr.function_id
WHERE pf.name = N{0}
ORDER BY pf.name, pr.parameter_id, pr.boundary_id",
				TrimName(_name)
			);
			}

			throw new NotSupportedException();
		}

		public override void Read(IDataReader reader)
		{
			var part_func = DescriberHelper.GetModel(collection, reader.GetString(reader.GetOrdinal("name")), ref index)
				as SqlPartitionFunctionModel;

			// Rows whose function is not in the collection, or is not a partition function model,
			// are skipped.
			if (part_func != null)
			{
				part_func.Values.Add(reader.GetValue(reader.GetOrdinal("partition_value")));
			}
		}
	}
}
