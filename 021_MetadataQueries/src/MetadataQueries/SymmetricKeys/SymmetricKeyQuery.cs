/*
 * Lists symmetric keys together with their owner name and algorithm code. Read builds a key model,
 * turns the catalog algorithm code into an enum value, and then hands the model and the same row
 * to the inherited Read. The query runs only on SQL Server 2005 or later.
 */
using System;
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace MetadataQueries.SymmetricKeys 
{
  /// <summary>
  /// Fetches Symmetric Keys
  /// </summary>
  internal class SymmetricKeyQuery : AuthorizableQueries.AuthorizableQueryBase
  {
    public SymmetricKeyQuery()
      : base("SymmetricKey")
    {
    }

    public override string GetQuery(string text)
    {
      if (Is2005())
      {
        // The LEFT JOIN keeps keys whose principal has no matching row, and owner is NULL for
        // those keys.
        return
          @"SELECT
  sk.name,
  p.name AS owner,
  sk.key_algorithm
FROM
  sys.symmetric_keys AS sk WITH(NOLOCK)
LEFT JOIN sys.database_principals AS p WITH(NOLOCK)
  ON p.principal_id = sk.principal_id
ORDER BY sk.name";
      }
      // Older servers have no sys.symmetric_keys catalog.
      throw new NotSupportedException();
    }
    
    public override void Read(IDataReader idr)
    {
      var iDbObjectModel = new SqlSymmetricKeyModel(new ObjectModelName(Context.NameConverter), GetLocation());
      iDbObjectModel.Algorithm = ParseAlgorithm(idr.GetString(idr.GetOrdinal("key_algorithm")));
      Read(iDbObjectModel, idr);
    }

    private SymmetricAlgorithm ParseAlgorithm(string algorithm)
    {
      // Trimming and upper-casing make the codes compare without regard to padding or case, so "a3
      // " becomes "A3" and maps to Aes_256.
      var key = algorithm.Trim().ToUpper();
      
      switch (key)
      {
        case "D":
          return SymmetricAlgorithm.DES;
        case "D3":
          return SymmetricAlgorithm.Triple_DES;
        case "R2":
          return SymmetricAlgorithm.RC2;
        case "R4":
          return SymmetricAlgorithm.RC4;
        case "RX":
          return SymmetricAlgorithm.Rijndael;
        case "DT":
          return SymmetricAlgorithm.Triple_DES_3KEY;
        case "DX":
          return SymmetricAlgorithm.DESX;
        case "A1":
          return SymmetricAlgorithm.Aes_128;
        case "A2":
          return SymmetricAlgorithm.Aes_192;
        case "A3":
          return SymmetricAlgorithm.Aes_256;
      }
      // Any code not listed above, including an empty one, yields Unspecified rather than an
      // error.
      return SymmetricAlgorithm.Unspecified;
    }
  }
} 
