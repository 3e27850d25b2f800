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

    public string IssuerName { get; set; }

    /// <summary>How its private key is encrypted (sys.certificates' pvt_key_encryption_type: NA, MK, PW, SK).</summary>
    public string KeyEncryptionType { get; set; }

    public string SerialNumber { get; set; }

    /// <summary>Its SHA-1 hash, as hex pairs joined by hyphens.</summary>
    public string ThumbPrint { get; set; }
  }
}
