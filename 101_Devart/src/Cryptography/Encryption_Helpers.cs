/*
 * Picks a hash algorithm by the machine's FIPS policy and wraps a block cipher for counter-based
 * transforms. HashFactory asks FipsMode, which reads the policy once and caches it in a static
 * field. It then returns FipsCompliantHash when that value is 1 and MD5 otherwise. CounterCipher
 * forwards its key, size and mode properties to the wrapped algorithm, but builds its encryptor
 * and decryptor from the counter given at construction rather than from any IV.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using Microsoft.Win32;
using Devart.Common;

namespace Devart.Cryptography
{
  /// <summary>
  /// The field keeps a reference to the caller's counter array and to the caller's algorithm
  /// instance, and every transform is built from that same pair.
  /// </summary>
  internal class CounterCipher : SymmetricAlgorithm
  {
    private readonly byte[] _counter;
    private readonly SymmetricAlgorithm _symmetricAlgorithm;

    public CounterCipher(SymmetricAlgorithm symmetricAlgorithm, byte[] counter)
    {
      // The counter must span exactly one cipher block. With a 128-bit block size, 128 / 8 = 16,
      // so a 16-byte counter passes and a 12-byte one throws.
      if (symmetricAlgorithm.BlockSize / 8 != counter.Length)
        throw new System.ArgumentException(String.Format(
          "Invalid counter size '{0}'. Must be same as block size '{1}'.", counter.Length, symmetricAlgorithm.BlockSize / 8));

      _symmetricAlgorithm = symmetricAlgorithm;
      // The wrapped instance is switched to ECB with no padding, so it encrypts single blocks as
      // they are. This changes the caller's own object, which other code may also hold.
      _symmetricAlgorithm.Mode = CipherMode.ECB;
      _symmetricAlgorithm.Padding = PaddingMode.None;

      this._counter = counter;
    }

    public override byte[] Key
    {
      get { return _symmetricAlgorithm.Key; }
      set { _symmetricAlgorithm.Key = value; }
    }

    public override byte[] IV
    {
      get { return _symmetricAlgorithm.IV; }
      set { _symmetricAlgorithm.IV = value; }
    }

    public override CipherMode Mode
    {
      get { return _symmetricAlgorithm.Mode; }
      set { _symmetricAlgorithm.Mode = value; }
    }

    public override PaddingMode Padding
    {
      get { return _symmetricAlgorithm.Padding; }
      set { _symmetricAlgorithm.Padding = value; }
    }

    public override int KeySize
    {
      get { return _symmetricAlgorithm.KeySize; }
      set { _symmetricAlgorithm.KeySize = value; }
    }

    public override int BlockSize
    {
      get { return _symmetricAlgorithm.BlockSize; }
      set { _symmetricAlgorithm.BlockSize = value; }
    }

    public override KeySizes[] LegalKeySizes
    {
      get { return _symmetricAlgorithm.LegalKeySizes; }
    }

    public override KeySizes[] LegalBlockSizes
    {
      get { return _symmetricAlgorithm.LegalBlockSizes; }
    }

    public override int FeedbackSize
    {
      get { return _symmetricAlgorithm.FeedbackSize; }
      set { _symmetricAlgorithm.FeedbackSize = value; }
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
      // rgbIV is not used here. The transform receives the wrapped algorithm, rgbKey and the
      // constructor's counter.
      return new CounterModeTransform(_symmetricAlgorithm, rgbKey, _counter);
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
      // Decryption builds the same kind of transform from the same arguments as encryption.
      return new CounterModeTransform(_symmetricAlgorithm, rgbKey, _counter);
    }

    public override void GenerateKey()
    {
      _symmetricAlgorithm.GenerateKey();
    }

    public override void GenerateIV()
    {
      _symmetricAlgorithm.GenerateIV();
    }
  }

  internal class HashFactory
  {
    public static HashAlgorithm CreateHashAlgorithm()
    {
      // Only an exact 1 selects the FIPS hash. Both 0 and the -1 returned when running on Mono
      // fall through to MD5.
      if (FipsMode.GetFipsMode() == 1)
      {
        return new FipsCompliantHash();
      }
      else
      {
        return new MD5CryptoServiceProvider();
      }
    }
  }

  internal class FipsMode
  {
    private const string LsaRegLoc = "System\\CurrentControlSet\\Control\\Lsa";

    [DllImport("bcrypt.dll")]
    internal static extern uint BCryptGetFipsAlgorithmMode([MarshalAs(
      UnmanagedType.U1)] out bool fipsMode);

    /// <summary>
    /// -1 means not yet read, and any other value is 0 or 1. Once set, the value holds for the rest
    /// of the process, since later calls skip the lookup.
    /// </summary>
    private static int FipsAlgorithmPolicyVariable = -1;

    public static int GetFipsMode()
    {
      if (FipsMode.FipsAlgorithmPolicyVariable == -1 && !ConnectionStringHelper.IsMono())
      {
        // Major version 6 and later ask bcrypt, and older systems read the registry instead.
        if (Environment.OSVersion.Version.Major >= 6)
        {
          bool fipsPolicy = false;
          uint status = 0;
          try
          {
            status = BCryptGetFipsAlgorithmMode(out fipsPolicy);
          }
          catch
          {
            // bcrypt.dll may be missing; fall back to the status check below.
          }

          // A true flag, or any nonzero status other than 0xc0000034, sets 1. If the call throws,
          // status stays 0 and the flag stays false, so the result is 0.
          if ((status != (uint)0 && status != (uint)0xc0000034) || fipsPolicy)
          {
            FipsMode.FipsAlgorithmPolicyVariable = 1;
          }
          else
          {
            FipsMode.FipsAlgorithmPolicyVariable = 0;
          }
        }
        else
        {
          if (FipsMode.GetLegacyFipsPolicy())
          {
            FipsMode.FipsAlgorithmPolicyVariable = 1;
          }
          else
          {
            FipsMode.FipsAlgorithmPolicyVariable = 0;
          }

          // When the registry value exists as a DWORD, it replaces the legacy result as 0 or 1.
          using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
            LsaRegLoc, false))
          {
            if (null != key)
            {
              object fipsAlgorithmPolicy = key.GetValue("FIPSAlgorithmPolicy");
              if (fipsAlgorithmPolicy is int)
              {
                FipsMode.FipsAlgorithmPolicyVariable = (int)fipsAlgorithmPolicy != 0 ? 1 : 0;
              }
            }
          }
        }
      }
      return FipsMode.FipsAlgorithmPolicyVariable;
    }

    [RegistryPermissionAttribute(SecurityAction.Assert, Read = "HKEY_LOCAL_MACHINESystemCurrentControlSetControlLsa")]
    private static bool GetLegacyFipsPolicy()
    {
      try
      {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
          LsaRegLoc, false))
        {
          // A missing key and a missing value both count as FIPS off.
          if (null == key)
          {
            return false;
          }

          object fipsAlgorithmPolicy = key.GetValue("FIPSAlgorithmPolicy");
          if (null == fipsAlgorithmPolicy)
          {
            return false;
          }

          if (key.GetValueKind("FIPSAlgorithmPolicy") != RegistryValueKind.DWord)
          {
            // If the registry value is not a DWORD, we're going to use it
            // for fips compliance to err on the safe side.
            return true;
          }

          // A DWORD counts as on whenever it is nonzero, so both 1 and 2 return true.
          return 0 != (int)fipsAlgorithmPolicy;
        }
      }
      catch (SecurityException)
      {
        // SecurityExcception will be thrown if the user doesn't have full
        // trust permission.  If the user doesn't have full trust, we will
        // assume that they want to use Fips for safe measures.
        return true;
      }
    }
  }
}
