
/*
 * Loads object signatures and counter signatures as signature models. Each signature is read from
 * one row that names the signed object or assembly and the certificate or asymmetric key used.
 * Read resolves the signed object's type and the crypto type from short codes, builds two
 * references and a crypto list entry, and adds the model.
 */
namespace SignatureQueries
{
	internal class SignatureQuery : CollectionQueryBase
	{
		public SignatureQuery()
			: base("Signature")
		{
		}

		public override string GetQuery(string filter)
		{
			// COALESCE picks the object name, or the assembly name when major_id matches no
			// object. In that case the type becomes 'ASM' and schema_name is null.
			// password_specified is 1 only when the key's pvt_key_encryption_type is 'PW'.
			return @"SELECT
  cp.crypt_type,
  COALESCE(o.name, a.name) AS object_name,
  CASE WHEN o.name IS NOT NULL THEN s.name ELSE NULL END AS schema_name,
  COALESCE(o.type, 'ASM') AS type,
  CASE WHEN c.name IS NOT NULL THEN c.name ELSE ask.name END AS crypto_name,
  CASE WHEN (CASE WHEN c.name IS NOT NULL THEN c.pvt_key_encryption_type ELSE ask.pvt_key_encryption_type END) = 'PW' THEN 1 ELSE 0 END AS password_specified
FROM
  sys.crypt_properties AS cp WITH(NOLOCK)
LEFT JOIN sys.objects AS o WITH(NOLOCK)
  ON o.object_id = cp.major_id
LEFT OUTER JOIN sys.assemblies a
  ON a.assembly_id = cp.major_id
LEFT JOIN sys.schemas AS s WITH(NOLOCK)
  ON o.schema_id = s.schema_id
LEFT JOIN sys.asymmetric_keys AS ask WITH(NOLOCK)
  ON (cp.crypt_type = 'SPVA' OR cp.crypt_type = 'CPVA') AND (ask.thumbprint = cp.thumbprint)
LEFT JOIN sys.certificates AS c WITH(NOLOCK)
  ON (cp.crypt_type = 'SPVC' OR cp.crypt_type = 'CPVC') AND (c.thumbprint = cp.thumbprint)
ORDER BY schema_name, object_name";
		}

		public override void Read(System.Data.IDataReader reader)
		{
			Devart.SytaTor.DbObjectModels.SqlServer.SqlSignatureModel model = new Devart.SytaTor.DbObjectModels.SqlServer.SqlSignatureModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(Context.NameConverter), GetLocation());
			Devart.SytaTor.DbObjectType objectType = GetObjectType(reader.GetString(reader.GetOrdinal("type")));
			string cryptType = reader.GetString(reader.GetOrdinal("crypt_type"));
			Devart.SytaTor.DbObjectType cryptoType = GetCryptoType(cryptType);
			// The query yields 1 or 0 for this column; Convert.ToBoolean maps those to true and
			// false.
			bool passwordSpecified = System.Convert.ToBoolean(reader.GetValue(reader.GetOrdinal("password_specified")));
			string objectName = reader.GetString(reader.GetOrdinal("object_name"));
			Devart.SytaTor.IDbObjectReference parentReference, cryptoReference;
			// Assemblies have no schema, so they get a local reference. For example, a row with
			// type 'ASM' and a null schema_name takes this branch and never reads schema_name.
			if (objectType == Devart.SytaTor.DbObjectType.Assembly)
			{
				parentReference = CreateLocalReference(objectName, objectType, "Parent");
			}
			else
			{
				string schemaName = reader.GetString(reader.GetOrdinal("schema_name"));
				parentReference = CreateSchemaReference(schemaName, objectName, objectType, "Parent");
			}
			model.AddReference(parentReference);
			cryptoReference = CreateLocalReference(reader.GetString(reader.GetOrdinal("crypto_name")), cryptoType, null);
			model.AddReference(cryptoReference);
			model.CryptoList.Add(new Devart.SytaTor.DbObjectModels.SqlServer.CryptoSpecItem()
			{
				Encryptor = cryptoReference,
				Specification = passwordSpecified ? Devart.SytaTor.DbObjectModels.SqlServer.CryptoSpec.Password : Devart.SytaTor.DbObjectModels.SqlServer.CryptoSpec.NoSpecification
			});
			// crypt_type values beginning with "C", such as CPVA and CPVC in the query's joins,
			// mark counter signatures. SPVA and SPVC do not.
			model.IsCounter = cryptType.StartsWith("C");
			AddModel(model, null);
		}

		private Devart.SytaTor.DbObjectType GetCryptoType(string cryptType)
		{
			// Mirrors the query's join conditions: SPVA and CPVA join asymmetric keys, and any
			// other code is treated as a certificate.
			if (cryptType == "SPVA" || cryptType == "CPVA")
				return Devart.SytaTor.DbObjectType.AsymmetricKey;
			else
				return Devart.SytaTor.DbObjectType.Certificate;
		}

		private Devart.SytaTor.DbObjectType GetObjectType(string typeCode)
		{
			// Trim and ToUpper normalise the code, so a padded value like "P " becomes "P". Codes
			// outside this list map to Unknown and still reach CreateSchemaReference.
			switch (typeCode.Trim().ToUpper())
			{
				case "P":
					return Devart.SytaTor.DbObjectType.Procedure;
				case "ASM":
					return Devart.SytaTor.DbObjectType.Assembly;
				case "TF":
					return Devart.SytaTor.DbObjectType.TableValuedFunction;
				case "AG":
					return Devart.SytaTor.DbObjectType.Aggregate;
				case "FN":
					return Devart.SytaTor.DbObjectType.Function;
				case "TR":
					return Devart.SytaTor.DbObjectType.Trigger;
				case "U":
					return Devart.SytaTor.DbObjectType.Table;
				default:
					return Devart.SytaTor.DbObjectType.Unknown;
			}
		}
	}
}
