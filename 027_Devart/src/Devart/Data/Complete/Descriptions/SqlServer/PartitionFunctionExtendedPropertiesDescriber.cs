/*
 * Reads extended properties on one named partition function and attaches each one to that
 * function. Class 21 selects such properties, with major_id being the function_id. The parent is
 * identified by the function name alone, with no schema.
 */
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class PartitionFunctionExtendedPropertiesDescriber : ObjectDescriber
	{
		private readonly string _name;

		public PartitionFunctionExtendedPropertiesDescriber(string name)
			: base("PartitionFunctionExtendedProperties")
		{
			_name = name;
		}

		public override string GetQuery(string database)
		{
			return string.Format(
@"SELECT
  pf.name AS function_name,
  p.name,
  p.class,
  p.value as property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') as precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.partition_functions AS pf WITH(NOLOCK) ON p.major_id = pf.function_id
WHERE
  p.class = 21 AND pf.name = N{0}
ORDER BY
  pf.name,
  p.name",
	TrimName(_name)
			);
		}

		public override void Read(IDataReader reader)
		{
			var model = GetModel(reader);
			var name = reader.GetString(reader.GetOrdinal("function_name"));
			// Each returned row becomes its own property model under the same function, in
			// property-name order.
			model.Parent = GetIdentifierModel(name, DbObjectType.PartitionFunction);
			AddExtendingModel(model);
		}
	}
}
