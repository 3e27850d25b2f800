/*
 * Describes one partition scheme by name on SQL Server 2005 or later, with its partition function
 * and the type of its destination data spaces. Read creates the scheme model and adds a reference
 * to the function in the Source role. It then passes the model and row to the base Read.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class PartitionSchemeDescriber : ParameterizedTypedDescriber
	{
		private readonly string _name;

		public PartitionSchemeDescriber(string name)
			: base("PartitionScheme")
		{
			_name = name;
		}

		public override string GetQuery(string database)
		{
			if (IsSqlServer2005OrLater())
			{
				// The subquery lists each scheme with the distinct types of the data spaces it
				// maps to. Its inner joins leave out schemes with no such destinations.
				return string.Format(
@"SELECT
  schemas.name,
  schemas.is_default,
  schemas.data_space_id as object_id,
  functions.name as [functionName],
  schemaTypeQuery.destination_type
FROM sys.partition_schemes schemas WITH (NOLOCK)
LEFT JOIN sys.partition_functions functions WITH (NOLOCK) ON functions.function_id=schemas.function_id
INNER JOIN
(
  SELECT DISTINCT
    partit_schemas.data_space_id AS partit_schema_id,
    targetspaces.type AS destination_type
  FROM
    sys.partition_schemes partit_schemas WITH (NOLOCK)
    LEFT OUTER JOIN sys.destination_data_spaces dds WITH (NOLOCK)
      ON partit_schemas.data_space_id = dds.partition_scheme_id
    INNER JOIN sys.data_spaces targetspaces WITH (NOLOCK)
      ON targetspaces.data_space_id = dds.data_space_id
) AS schemaTypeQuery
ON schemas.data_space_id = schemaTypeQuery.partit_schema_id
WHERE schemas.name = N{0}
ORDER BY schemas.name",
					TrimName(_name));
			}

			throw new NotSupportedException();
		}

		public override void Read(IDataReader reader)
		{
			var scheme = new SqlPartitionSchemeModel(new ObjectModelName(Context.NameConverter), GetDescription());
			// The function is referenced by name alone, without a schema.
			scheme.AddReference(GetIdentifierModel(
				reader.GetString(reader.GetOrdinal("functionName")),
				DbObjectType.PartitionFunction, "Source"));
			Read(scheme, reader);
		}
	}
}
