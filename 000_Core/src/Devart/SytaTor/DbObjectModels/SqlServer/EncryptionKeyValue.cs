namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>One encrypted value of a column encryption key: the column master key that encrypts it, and the algorithm.</summary>
  public class EncryptionKeyValue
  {
    public IDbObjectReference ColumnMasterKey { get; set; }

    public string Algorithm { get; set; }

    public byte[] EncryptedValue { get; set; }
  }
}
