namespace Devart.SytaTor.SqlServer.DatabaseEncryption
{
  internal enum EncryptionState
  {
    /// <summary>
    /// NoEncryption (0) is distinct from Unencrypted (1). Zero is also the enum default.
    /// </summary>
    NoEncryption = 0,
    Unencrypted = 1,  // Database is in unencrypted state
    EncryptionInProgress = 2,  // Encryption scan in progress - creating or enabling database encryption key
    Encrypted = 3,  // Database is encrypted.
    KeyChangeInProgress = 4,  // Encryption key change in progress.
    DecryptionInProgress = 5,  // Decryption scan in progress
    ProtectionChangeInProgress = 6  // Protection change is in progress. The current encryption key is being encrypted with the new protection mechanism.
  }
}
