namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A symmetric key: its algorithm, key source, identity value and the passwords that encrypt it.</summary>
  public class SqlSymmetricKeyModel : SqlCryptographicKeyModel
  {
    public SqlSymmetricKeyModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.SymmetricKey, name, null, location)
    {
    }

    public SymmetricAlgorithm Algorithm { get; set; }

    public string KeySource { get; set; }

    public string IdentityValue { get; set; }

    public bool IsEncryptedByMasterKey { get; set; }

    public System.Collections.Generic.List<string> Passwords { get; } = new System.Collections.Generic.List<string>();
  }
}
