/*
 * Adds encryption details to symmetric key models that have already been loaded. BeforeFetch gets
 * the symmetric key collection, and each row, one per key encryption, is matched to its key by
 * name. Depending on the encryption type code, Read adds a reference to the protecting asymmetric
 * key, certificate or symmetric key, records a password, or marks master key encryption.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace MetadataQueries.SymmetricKeyMechanisms 
{
  /// <summary>
  /// Fetches symmetric key encryption mechanisms
  /// </summary>
  internal class SymmetricKeyMechanismQuery : CollectionQueryBase
  {
    /// <summary>
    /// Filled in BeforeFetch, so Read depends on BeforeFetch having been called first.
    /// </summary>
    IDescribeModelCollection symmetricKeys;
    /// <summary>
    /// Passed by ref to every lookup, so the search position carries over from one row to the next.
    /// The rows arrive ordered by sk.name.
    /// </summary>
    private int symmetricKeyIndex;

    public SymmetricKeyMechanismQuery() : base("SymmetricKeyMechanism")
    {
    }

    public override string GetQuery(string text)
    {
      if (Is2005())
      {
        // Each LEFT JOIN is gated on its own crypt_type, so at most one matches and COALESCE
        // yields that protector's name. 'ESKS' matches on key_guid instead of a thumbprint.
        return
          @"SELECT
  sk.name,
  ke.crypt_type,
  COALESCE(ak.name, c.name, sk1.name) AS crypt_name,
  ke.crypt_property
FROM
  sys.symmetric_keys AS sk WITH(NOLOCK)
INNER JOIN sys.key_encryptions ke WITH(NOLOCK) ON ke.key_id = sk.symmetric_key_id
LEFT JOIN sys.asymmetric_keys ak WITH(NOLOCK) ON ke.thumbprint = ak.thumbprint AND ke.crypt_type = 'EPUA'
LEFT JOIN sys.certificates c WITH(NOLOCK) ON ke.thumbprint = c.thumbprint AND ke.crypt_type = 'EPUC'
LEFT JOIN sys.symmetric_keys sk1 WITH(NOLOCK) ON ke.thumbprint = sk1.key_guid AND ke.crypt_type = 'ESKS'
ORDER BY sk.name";
      }
      throw new NotSupportedException();
    }
    
    public override void BeforeFetch()
    {
      base.BeforeFetch();
      symmetricKeys = Context.GetCollection(this, DbObjectType.SymmetricKey);
    }

    public override void Read(IDataReader idr)
    {
      var iDbObjectModel = DataReaderHelper.FindModelByName(symmetricKeys, idr.GetString(idr.GetOrdinal("name")), ref symmetricKeyIndex) as SqlSymmetricKeyModel;
      DbObjectType referenceType;
      string s;

      var cryptType = idr.GetString(idr.GetOrdinal("crypt_type"));
      // The first three codes only choose a reference type and go on to the reference step. 'ESKP'
      // and 'ESKM' update the model and return, and other codes are ignored.
      switch (cryptType)
      {
        case "EPUA":
          referenceType = DbObjectType.AsymmetricKey;
          break;
        case "EPUC":
          referenceType = DbObjectType.Certificate;
          break;
        case "ESKS":
          referenceType = DbObjectType.SymmetricKey;
          break;
        case "ESKP":
          iDbObjectModel.Passwords.Add(idr.GetString(idr.GetOrdinal("crypt_property")));
          return;
        case "ESKM":
          iDbObjectModel.IsEncryptedByMasterKey = true;
          return;
        default:
          return;
      }

      // crypt_name is NULL when no joined protector matched the thumbprint, and then no reference
      // is added.
      s = idr.IsDBNull(idr.GetOrdinal("crypt_name")) ? null : idr.GetString(idr.GetOrdinal("crypt_name"));
      if (s != null)
      {
        iDbObjectModel.AddReference(CreateLocalReference(s, referenceType));
      }
    }
  }
} 
