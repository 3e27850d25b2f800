/*
 * Reads extended properties on one named database principal and hangs each one on the matching
 * user or database role model. BeforeFetch takes both collections, and Read picks one of them by
 * the principal's type code. Properties whose principal has another type, or is not found, are
 * dropped.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Repository;

namespace Devart.Data.Complete.Descriptions.SqlServer
{
	internal class PrincipalExtendedPropertiesDescriber : ObjectDescriber
	{
		private IDescribeModelCollection userCollection;
		/// <summary>
		/// Each collection keeps its own lookup position, so user rows and role rows do not share
		/// one.
		/// </summary>
		private int userIndex;

		private IDescribeModelCollection roleCollection;
		private int roleIndex;

		private string _principalName;

		public PrincipalExtendedPropertiesDescriber(string principalName)
			: base("PrincipalExtendedProperties")
		{
			this._principalName = principalName;
		}

		/// <summary>
		/// Codes S, U, G, C and K are looked up among users; they are compared after the trim in
		/// Read.
		/// </summary>
		private bool IsUserPrincipal(string princType)
		{
			var princTypeU = princType;
			return princTypeU == "S" || princTypeU == "U" || princTypeU == "G" || princTypeU == "C" || princTypeU == "K";
		}

		/// <summary>
		/// Codes A and R are looked up among database roles.
		/// </summary>
		private bool IsDBRolePrincipal(string princType)
		{
			var princTypeU = princType;
			return princTypeU == "A" || princTypeU == "R";
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			userCollection = Context.GetCollection(this, DbObjectType.User);
			roleCollection = Context.GetCollection(this, DbObjectType.DatabaseRole);
		}

		public override string GetQuery(string database)
		{
			return string.Format(
@"SELECT
  dp.name AS principal_name,
  dp.type,
  p.class,
  p.name,
  p.value AS property_value,
  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,
  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,
  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,
  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,
  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength
FROM sys.extended_properties AS p WITH(NOLOCK)
JOIN sys.database_principals AS dp WITH(NOLOCK) ON p.major_id = dp.principal_id
WHERE p.class = 4 AND dp.name = N{0}
ORDER BY
  dp.name,
  p.name",
	TrimName(_principalName)
			);
		}

		public override void Read(IDataReader reader)
		{
			var model = GetModel(reader);
			var principal_name = reader.GetString(reader.GetOrdinal("principal_name"));
			// The code is trimmed so that surrounding spaces cannot stop a match.
			var princ_type = (reader.GetString(reader.GetOrdinal("type"))).Trim();

			IDbObjectModel parentModel = null;

			if (IsUserPrincipal(princ_type))
			{
				parentModel = DescriberHelper.GetModel(userCollection, principal_name, ref userIndex);
			}
			else if (IsDBRolePrincipal(princ_type))
			{
				parentModel = DescriberHelper.GetModel(roleCollection, principal_name, ref roleIndex);
			}

			// On a match, the property takes the parent's root UID and UID and is registered.
			// Otherwise nothing is added.
			if (parentModel != null)
			{
				model.RootUID = parentModel.RootUID;
				model.ParentUID = parentModel.UID;
				model.Parent = GetIdentifierModel(principal_name, parentModel.Type);
				AddExtendingModel(model);
			}
		}
	}
}
