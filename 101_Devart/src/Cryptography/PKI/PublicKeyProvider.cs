namespace Devart.Cryptography.PKI
{
  /// <summary>
  /// Base for public key types; each subclass reports its algorithm and implements ImportKey.
  /// </summary>
  internal abstract class PublicKeyProvider
  {
    public abstract void ImportKey(PkiWriter writer);

    ///<summary>
    ///Gets the algorithm of the public key.
    ///</summary>
    public abstract PublicKeyAlgorithm Algorithm { get; }
  }
}
