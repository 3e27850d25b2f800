/*
 * Adds filegroup references to partition schemes that are already described. BeforeFetch takes the
 * PartitionScheme collection. GetQuery (SQL Server 2005 or later) lists each destination filegroup
 * of the named scheme, and Read adds one FileGroup reference per row.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class PartitionSchemeFilegroupDescriber : ObjectDescriber
	{
		private IDescribeModelCollection collection;

		/// <summary>
		/// Lookup position, passed by ref on each Read and kept between rows.
		/// </summary>
		private int index;
		private string _schemeName;

		public PartitionSchemeFilegroupDescriber(string schemeName)
			: base("PartitionSchemeFilegroup")
		{
			_schemeName = schemeName;
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			collection = Context.GetCollection(this, DbObjectType.PartitionScheme);
		}

		public override string GetQuery(string database)
		{
			if (IsSqlServer2005OrLater())
			{
				// Ordering by destination_id adds the references in destination order, e.g.
				// destination 1's filegroup before destination 2's. The join to ps supplies the
				// name used for the lookup.
				return string.Format(
@"SELECT
  ps.name,
  dataSpaces.name as filegroupName
FROM sys.partition_schemes schemas WITH (NOLOCK)
LEFT JOIN sys.destination_data_spaces data_spaces WITH (NOLOCK) ON data_spaces.partition_scheme_id = schemas.data_space_id
LEFT JOIN sys.data_spaces dataSpaces WITH (NOLOCK) ON dataSpaces.data_space_id=data_spaces.data_space_id
LEFT JOIN sys.partition_schemes AS ps WITH (NOLOCK) ON schemas.data_space_id = ps.data_space_id
WHERE schemas.name = N{0}
ORDER BY schemas.name, data_spaces.destination_id",
	TrimName(_schemeName));
			}

			throw new NotSupportedException();
		}

		public override void Read(IDataReader reader)
		{
			var schema = DescriberHelper.GetModel(collection, reader.GetString(reader.GetOrdinal("name")), ref index);
			schema.AddReference(GetIdentifierModel(reader.GetString(reader.GetOrdinal("filegroupName")), DbObjectType.FileGroup));
		}
	}
}
