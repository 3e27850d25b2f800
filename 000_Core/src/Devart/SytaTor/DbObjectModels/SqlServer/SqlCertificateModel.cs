namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A certificate of a database.</summary>
  public class SqlCertificateModel : DbObjectModel, ISqlAuthorizableModel
  {
    public SqlCertificateModel(ObjectModelName name, ILocation location)
      : base(DbObjectType.Certificate, name, null, location)
    {
    }

    public string Subject { get; set; }

    public string ExpiryDate { get; set; }

    public string StartDate { get; set; }

    public bool IsBeginDialog { get; set; }

    public string DecryptionPassword { get; set; }

    public string EncryptionPassword { get; set; }

    public string PrivateKeyBinarySource { get; set; }

    public string PrivateKeyFilePath { get; set; }

    public string BinarySource { get; set; }

    public string FilePath { get; set; }

    public bool IsExecutable { get; set; }
  }
}
