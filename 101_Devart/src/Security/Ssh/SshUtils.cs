/*
 * Converts between the SSH wire names and the enums for public key, key exchange and MAC
 * algorithms, and turns a public key into a hash and a hex fingerprint. ComputeFingerprint builds
 * on ComputeKeyHash, which writes the key's fields into an SshPacketWriter and hashes the result
 * with whatever HashAlgorithm the caller supplies. Names or enum values with no matching case
 * throw SshException.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Devart.Cryptography.PKI;

namespace Devart.Security.Ssh
{
  internal class SshAlgorithms : SshProtocolBase
  {
    public static string ToSshName(PublicKeyAlgorithm publicKeyAlgorithm)
    {
      switch (publicKeyAlgorithm)
      {
        case PublicKeyAlgorithm.DSA:
          return "ssh-dss";
        case PublicKeyAlgorithm.RSA:
          return "ssh-rsa";
        default: 
          throw new SshException("Unknown Public Key Algorithm " + publicKeyAlgorithm.ToString());
      }
    }
    public static PublicKeyAlgorithm FromSshName(string algorithm)
    {
      // The name is lower-cased before matching, so "SSH-RSA" also maps to RSA.
      switch (algorithm.ToLower())
      { 
        case "ssh-dss": 
          return PublicKeyAlgorithm.DSA; 
        case "ssh-rsa": 
          return PublicKeyAlgorithm.RSA; 
        default: 
          throw new SshException("Unknown Public Key Algorithm " + algorithm); 
      }
    }
    public static byte[] ComputeKeyHash(PublicKeyProvider key, HashAlgorithm shaHashAlgorithm)
    {
      SshPacketWriter publicKeyData = new SshPacketWriter(); 
      
      // Any algorithm other than RSA takes the DSA branch, so the key must then cast to
      // DsaPublicKey.
      if (key.Algorithm == PublicKeyAlgorithm.RSA)
      {
        RsaPublicKey rsacipher = (RsaPublicKey)key;
        // The fields are written in SSH public key blob order: the name, then exponent and modulus
        // for RSA, or P, Q, G and Y for DSA.
        publicKeyData.WriteBytesWithLength(System.Text.Encoding.ASCII.GetBytes("ssh-rsa")); 
        publicKeyData.WriteValue(rsacipher.Exponent); 
        publicKeyData.WriteValue(rsacipher.Modulus);

        return shaHashAlgorithm.ComputeHash(publicKeyData.ToArray()); 
      }
      else
      {
        DsaPublicKey dsaCipher = (DsaPublicKey)key;

        publicKeyData.WriteBytesWithLength(System.Text.Encoding.ASCII.GetBytes("ssh-dss")); 
        publicKeyData.WriteValue(dsaCipher.P);
        publicKeyData.WriteValue(dsaCipher.Q);
        publicKeyData.WriteValue(dsaCipher.G);
        publicKeyData.WriteValue(dsaCipher.Y);

        return shaHashAlgorithm.ComputeHash(publicKeyData.ToArray()); 
      }
    }

    public static string ComputeFingerprint(PublicKeyProvider key, HashAlgorithm shaHashAlgorithm)
    {
      byte[] hashData = ComputeKeyHash(key, shaHashAlgorithm); 
      System.Text.StringBuilder buffer = new System.Text.StringBuilder();
      // Each byte becomes two lower-case hex digits joined by colons, so bytes 0x0a and 0xff give
      // "0a:ff", and a 20-byte hash gives 59 characters.
      for (int i = 0; i < hashData.Length; i++)
      {
        buffer.Append(hashData[i].ToString("x2"));
        // No colon follows the last byte.
        if (i != hashData.Length - 1)
          buffer.Append(":"); 
      }
      return buffer.ToString(); 
    }

    public static string KeyExchangeName(KeyExchangeAlgorithm keyExchangeAlgorithm)
    {
      switch (keyExchangeAlgorithm)
      {
        case KeyExchangeAlgorithm.DiffieHellGroup1SHA1:
          return "diffie-hellman-group1-sha1";
        case KeyExchangeAlgorithm.DiffieHellGroup14SHA1:
          return "diffie-hellman-group14-sha1";
        case KeyExchangeAlgorithm.DiffieHellGroupExchangeSHA1:
          return "diffie-hellman-group-exchange-sha1";
        case KeyExchangeAlgorithm.DiffieHellGroupExchangeSHA256:
          return "diffie-hellman-group-exchange-sha256";
        default:
          throw new SshException("Unknown Key Exchange  Algorithm " + keyExchangeAlgorithm.ToString());
      }
    }

    public static string MacName(MacAlgorithm macAlgorithm)
    {
      switch (macAlgorithm)
      {
        case MacAlgorithm.HMAC_SHA1:
          return "hmac-sha1";
        case MacAlgorithm.HMAC_SHA256:
          return "hmac-sha2-256";
        case MacAlgorithm.HMAC_SHA512:
          return "hmac-sha2-512";
        default:
          throw new SshException("Unknown MAC  Algorithm " + macAlgorithm.ToString());
      }
    }
  }

  internal class SshException : System.Exception
  {
    byte[] data = null;

    /// <summary>
    /// Keeps the given bytes with the message; the message-only constructor leaves them null.
    /// </summary>
    public SshException(string message, byte[] data): base(message)
    {
      this.data = data;
    }
    
    public SshException(string message): base(message)
    {
    }
  }
}
