namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>An asymmetric key: its algorithm, or the file or assembly it is read from, and its password.</summary>
  public class SqlAsymmetricKeyModel : SqlCryptographicKeyModel
  {
    public SqlAsymmetricKeyModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.AsymmetricKey, name, null, location)
    {
    }

    public AsymmetricAlgorithm Algorithm { get; set; }

    public string Password { get; set; }

    public string FilePath { get; set; }

    public bool IsExecutable { get; set; }
  }
}
