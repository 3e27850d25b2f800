/*
 * Reads extended properties on one named partition scheme and ties each one to that scheme by
 * name. Class 20 covers data spaces, and the join on data_space_id narrows the rows to partition
 * schemes.
 */
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class PartitionSchemeExtendedPropertiesDescriber : ObjectDescriber
	{
		private readonly string _schemeName;

		public PartitionSchemeExtendedPropertiesDescriber(string schemeName)
			: base("PartitionSchemeExtendedProperties")
		{
			_schemeName = schemeName;
		}

		public override string GetQuery(string database)
		{
			return string.Format(
@"SELECT
  ps.name AS scheme_name,
  p.name,
  p.class,
  p.value as property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.partition_schemes AS ps WITH(NOLOCK) ON p.major_id = ps.data_space_id
WHERE
  p.class = 20 AND ps.name = N{0}
ORDER BY
  ps.name,
  p.name",
	TrimName(_schemeName)
			);
		}

		public override void Read(IDataReader reader)
		{
			var model = GetModel(reader);
			var name = reader.GetString(reader.GetOrdinal("scheme_name"));
			// Each row gives one property model. The parent is the scheme identified by name
			// alone, without a schema.
			model.Parent = GetIdentifierModel(name, DbObjectType.PartitionScheme);
			AddExtendingModel(model);
		}
	}
}
