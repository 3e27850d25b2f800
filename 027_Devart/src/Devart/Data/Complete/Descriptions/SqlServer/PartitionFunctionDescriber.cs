/*
 * Describes one partition function by name on SQL Server 2005 or later. The query returns its
 * boundary side and parameter type. Read builds the function model, sets its range side and adds a
 * reference to that type.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class PartitionFunctionDescriber : ParameterizedTypedDescriber
	{
		private readonly string _name;

		public PartitionFunctionDescriber(string name)
			: base("PartitionFunction")
		{
			_name = name;
		}

		public override string GetQuery(string database)
		{
			if (IsSqlServer2005OrLater())
			{
				// For nchar and nvarchar, max_length counts bytes at two per character, so 40
				// becomes a length of 20. The type join keeps only rows where system_type_id
				// equals user_type_id.
				return string.Format(
@"SELECT
  pf.name as name,
  pf.boundary_value_on_right AS is_right_range,
  CASE WHEN t.name IN (N'nchar', N'nvarchar') THEN pp.max_length/2 ELSE pp.max_length END AS type_length,
  pp.precision,
  pp.scale,
  t.name as type_name,
  t.scale AS type_scale,
  t.precision AS type_precision,
  t.is_user_defined,
  s.name AS type_schema_name
FROM sys.partition_functions as pf WITH (NOLOCK)
INNER JOIN sys.partition_parameters as pp WITH (NOLOCK) ON pf.function_id = pp.function_id
INNER JOIN sys.types as t WITH (NOLOCK) ON pp.system_type_id = t.system_type_id AND t.system_type_id=t.user_type_id
INNER JOIN sys.schemas s WITH (NOLOCK) ON t.schema_id = s.schema_id
WHERE pf.name = N{0}
ORDER BY pf.name",
					TrimName(_name));
			}

			throw new NotSupportedException();
		}

		public override void Read(IDataReader reader)
		{
			var model = new SqlPartitionFunctionModel(new ObjectModelName(Context.NameConverter), GetDescription());
			Read(model, reader);
			// A true boundary_value_on_right gives RIGHT; false gives LEFT.
			model.RangeSide = reader.GetBoolean(reader.GetOrdinal("is_right_range")) ? PartitionSide.RIGHT : PartitionSide.LEFT;
			model.AddReference(GetIdentifierModel(reader, "type_name"));
		}
	}
}
