using System;

namespace Devart.Cryptography.PKI
{
  /// <summary>What a public key is written into when it is imported (PublicKeyProvider.ImportKey).</summary>
  internal abstract class PkiWriter
  {
  }
}
