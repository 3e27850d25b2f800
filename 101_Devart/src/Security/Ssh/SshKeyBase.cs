/*
 * Base class for SSH keys that holds a key's name, comment, fingerprint, public key provider,
 * public and private cipher data, display name and bit length. Subclasses supply GetKeyType.
 */
using System;
using Devart.Cryptography.PKI;

namespace Devart.Security.Ssh
{
  internal abstract class SshKeyBase
  {
    /// <summary>
    /// The fields are internal, so code in the same assembly fills them in. The properties below
    /// only read them, with no validation, and return null or 0 for anything left unassigned.
    /// </summary>
    internal String algorithmName;
    internal String comment;
    internal String fingerprint;
    internal PublicKeyProvider publicKey;
    internal CipherAlgorithm publicData;
    internal CipherAlgorithm privateData;
    internal String displayName;
    internal Int32 bitLength;

    public abstract String GetKeyType();

    #region Key properties

    public String AlgorithmName
    {
      get { return algorithmName; }
    }

    public String Comment
    {
      get { return comment; }
    }

    public String Fingerprint
    {
      get { return fingerprint; }
    }

    public CipherAlgorithm PublicData
    {
      get { return publicData; }
    }

    public CipherAlgorithm PrivateData
    {
      get { return privateData; }
    }

    public PublicKeyProvider PublicKey
    {
      get { return publicKey; }
    }

    public String DisplayName
    {
      get { return displayName; }
    }

    public Int32 BitLength
    {
      get { return bitLength; }
    }

    #endregion
  }
}
