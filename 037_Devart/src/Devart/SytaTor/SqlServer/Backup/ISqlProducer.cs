namespace Devart.SytaTor.SqlServer.Backup
{
  /// <summary>
  /// Denotes recovery model for the database.
  /// </summary>
  public enum RecoveryModelType
  {
    /// <summary>
    /// None is zero and is the default value. It names no recovery model.
    /// </summary>
    None,

    /// <summary>
    /// Full recovery model.
    /// </summary>
    Full,

    /// <summary>
    /// Bulk-logged recovery model.
    /// </summary>
    BulkLogged,

    /// <summary>
    /// Simple recovery model.
    /// </summary>
    Simple
  }

  /// <summary>
  /// Denotes the encryption algorithm for the backup.
  /// </summary>
  public enum EncryptAlgorithm
  {
    /// <summary>
    /// None is zero, so an unset EncryptAlgorithm means no encryption algorithm.
    /// </summary>
    None = 0,

    /// <summary>
    /// Aes 128.
    /// </summary>
    Aes128 = 1,
    
    /// <summary>
    /// Aes 192.
    /// </summary>
    Aes192 = 2,
    
    /// <summary>
    /// Aes 256.
    /// </summary>
    Aes256 = 3,
    
    /// <summary>
    /// Triple Des.
    /// </summary>
    TrippleDes = 4,
  }
}
