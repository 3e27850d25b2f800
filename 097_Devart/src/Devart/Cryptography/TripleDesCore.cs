/*
 * Provides a Triple DES SymmetricAlgorithm that supports only CBC mode. Setting Key expands a 16-
 * or 24-byte key into three DES key schedules, and the encryptor and decryptor classes hand each
 * TransformBlock straight to EncryptCbc or DecryptCbc on the shared algorithm instance. Those
 * methods treat IVValue as the running chaining block and overwrite it per block, so transforms
 * from one instance share that chain and consecutive calls continue it. SetDecrypting flips a flag
 * that reverses the three DES stages in both methods.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  internal sealed class TripleDesCore : TripleDesAlgorithm
  {
    private const int DES_BLOCK_SIZE = 8;
    private const int TRIPLE_DES_KEY_LENGTH = 24;

    /// <summary>
    /// Always holds the 24-byte form the three schedules are built from; the Key getter returns a
    /// copy of it.
    /// </summary>
    private byte[] _key;
    private static KeySizes[] s_legalBlockSizes = new KeySizes[] {
			new KeySizes(64, 64, 0)
		};
    private static KeySizes[] s_legalKeySizes = new KeySizes[] {
			new KeySizes(128, 192, 64)
		};

    // constructor(s)
    public TripleDesCore()
    {
      KeySizeValue = 192;
      BlockSizeValue = 64;
      LegalBlockSizesValue = s_legalBlockSizes;
      LegalKeySizesValue = s_legalKeySizes;

      _key = new byte[TRIPLE_DES_KEY_LENGTH];
      // Assigning Key runs the setter, so the three schedules exist before any transform is
      // created.
      Key = new byte[TRIPLE_DES_KEY_LENGTH];
      KeyValue = new byte[TRIPLE_DES_KEY_LENGTH];
      IVValue = new byte[TRIPLE_DES_KEY_LENGTH];
    }

    // method to create a TripDES encryptor
    public override ICryptoTransform CreateEncryptor()
    {
      // Any ModeValue other than CBC throws when a transform is requested.
      if (ModeValue == CipherMode.CBC)
        return new TripleDesEncryptor(this);
      else
        throw new NotSupportedException("Only CBC cipher mode is supported.");
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
      // These overloads store the arguments on the algorithm itself, so they also change the key
      // and IV for transforms created later.
      Key = rgbKey;
      IV = rgbIV;
      return CreateEncryptor();
    }

    // method to create a TripDES decryptor

    public override ICryptoTransform CreateDecryptor()
    {
      if (ModeValue == CipherMode.CBC)
        return new TripleDesDecryptor(this);
      else
        throw new NotSupportedException("Only CBC cipher mode is supported.");

    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
      Key = rgbKey;
      IV = rgbIV;
      return CreateDecryptor();
    }

    public void EncryptCbc(byte[] _Src, int StartPos, int CountBlock, byte[] _Dst, int StartDest)
    {
      // CountBlock is a byte count; the loop steps one 8-byte DES block at a time.
      for (int i = 0; i < CountBlock; i += DES_BLOCK_SIZE)
      {
        // XOR the input block into the IV
        Common.CryptoUtilities.XorBytes(_Src, StartPos + i, DES_BLOCK_SIZE, IVValue, 0);
        // Normally a block is encrypted with key 1, decrypted with key 2, encrypted with key 3;
        // with the flag set the inverse sequence runs.
        if (!m_DeEncryptFlag)
        {
          DESEncrypt.pdesenc(IVValue, 0, _Dst, StartDest + i, m_desKey1);
          DESEncrypt.pdesdec(_Dst, StartDest + i, _Dst, StartDest + i, m_desKey2);
          DESEncrypt.pdesenc(_Dst, StartDest + i, _Dst, StartDest + i, m_desKey3);
        }
        else
        {
          DESEncrypt.pdesdec(IVValue, 0, _Dst, StartDest + i, m_desKey3);
          DESEncrypt.pdesenc(_Dst, StartDest + i, _Dst, StartDest + i, m_desKey2);
          DESEncrypt.pdesdec(_Dst, StartDest + i, _Dst, StartDest + i, m_desKey1);
        }


        // copy out the last buffer

        Buffer.BlockCopy(_Dst, StartDest + i, IVValue, 0, DES_BLOCK_SIZE);
      }
    }

    public void DecryptCbc(byte[] _Src, int StartPos, int CountBlock, byte[] _Dst, int StartDest)
    {
      // Holding the cipher block lets decryption run in place: when _Src and _Dst overlap, the
      // source block is overwritten before its chaining use.
      byte[] saved = new byte[DES_BLOCK_SIZE];
      for (int i = 0; i < CountBlock; i += DES_BLOCK_SIZE)
      {
        // Keep the cipher block, it becomes the next IV
        Buffer.BlockCopy(_Src, StartPos + i, saved, 0, DES_BLOCK_SIZE);
        if (!m_DeEncryptFlag)
        {
          DESEncrypt.pdesdec(_Src, StartPos + i, _Dst, StartDest + i, m_desKey3);
          DESEncrypt.pdesenc(_Dst, StartDest + i, _Dst, StartDest + i, m_desKey2);
          DESEncrypt.pdesdec(_Dst, StartDest + i, _Dst, StartDest + i, m_desKey1);
        }
        else
        {
          DESEncrypt.pdesenc(_Src, StartPos + i, _Dst, StartDest + i, m_desKey1);
          DESEncrypt.pdesdec(_Dst, StartDest + i, _Dst, StartDest + i, m_desKey2);
          DESEncrypt.pdesenc(_Dst, StartDest + i, _Dst, StartDest + i, m_desKey3);
        }

        Common.CryptoUtilities.XorBytes(IVValue, 0, DES_BLOCK_SIZE, _Dst, StartDest + i);
        // copy out the last buffer
        Buffer.BlockCopy(saved, 0, IVValue, 0, DES_BLOCK_SIZE);
      }
    }

    // Generates a random IV
    public override void GenerateIV()
    {
      IVValue = Common.CryptoUtilities.GenerateRandomBytes(TRIPLE_DES_KEY_LENGTH);
    }

    public override void GenerateKey()
    {
      // The random bytes go through the Key setter so the schedules match KeyValue.
      KeyValue = Common.CryptoUtilities.GenerateRandomBytes(TRIPLE_DES_KEY_LENGTH);
      Key = KeyValue;
    }

    public override byte[] Key
    {
      get
      {
        byte[] key = new byte[TRIPLE_DES_KEY_LENGTH];
        Buffer.BlockCopy(_key, 0, key, 0, TRIPLE_DES_KEY_LENGTH);
        return key;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException("value");

        // Accepts 24 bytes as three keys or 16 as two; 16 bytes k0..k15 become k0..k15 followed by
        // k0..k7, reusing the first key third.
        if ((value.Length != TRIPLE_DES_KEY_LENGTH) && (value.Length != (DES_BLOCK_SIZE * 2)))
          throw new ArgumentException("Invalid key length.");

        if (value.Length == TRIPLE_DES_KEY_LENGTH)
          Buffer.BlockCopy(value, 0, _key, 0, TRIPLE_DES_KEY_LENGTH);
        else
        {
          Buffer.BlockCopy(value, 0, _key, 0, (DES_BLOCK_SIZE * 2));
          Buffer.BlockCopy(value, 0, _key, (DES_BLOCK_SIZE * 2), DES_BLOCK_SIZE);
        }
        // Schedules from offsets 0, 8 and 16 are rebuilt on each assignment via DESEncrypt.KS.
        m_desKey1 = DESEncrypt.KS(_key, 0);
        m_desKey2 = DESEncrypt.KS(_key, 8);
        m_desKey3 = DESEncrypt.KS(_key, 16);
      }
    }

    public override byte[] IV
    {
      get
      {
        if (IVValue == null)
          return null;

        // Returns the first 8 bytes of IVValue; after a transform this is the current chaining
        // block.
        byte[] iv = new byte[DES_BLOCK_SIZE];
        Buffer.BlockCopy(IVValue, 0, iv, 0, DES_BLOCK_SIZE);
        return iv;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException("value");
        if (value.Length != DES_BLOCK_SIZE)
          throw new ArgumentException("Invalid IV length.");

        // Stores a copy, so later changes to the caller's array leave the chain alone.
        byte[] Buf = new byte[DES_BLOCK_SIZE];
        Buffer.BlockCopy(value, 0, Buf, 0, DES_BLOCK_SIZE);
        IVValue = Buf;
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public new bool Create()
    {
      // Returns the direction flag rather than creating an instance.
      return m_DeEncryptFlag;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetDecrypting(bool value)
    {
      m_DeEncryptFlag = value;
    }

    /// <summary>
    /// Compares two ranges within one array.
    /// </summary>
    private static bool ByteArrEquality(byte[] b1, int pos1, int pos2, int count)
    {
      for (int j = 0; j < count; j++)
      {
        if (b1[pos1 + j] != b1[pos2 + j])
          return false;
      }
      return true;
    }

    private static bool IsKeyingRight(byte[] rgbKey)
    {
      if ((rgbKey.Length != DES_BLOCK_SIZE * 2) && (rgbKey.Length != TRIPLE_DES_KEY_LENGTH))
        return false;

      return true;
    }

    public static bool IsWeakKey(byte[] rgbKey)
    {
      // weak keys: identical second and third keys
      if (!IsKeyingRight(rgbKey))
        throw new CryptographicException("Specified key is not a valid size for this algorithm.");

      // Only a 24-byte key whose second and third 8-byte parts match counts as weak; 16-byte keys
      // never do.
      if ((rgbKey.Length == TRIPLE_DES_KEY_LENGTH) &&
        ByteArrEquality(rgbKey, (DES_BLOCK_SIZE * 1), (DES_BLOCK_SIZE * 2), DES_BLOCK_SIZE))
        return true;

      return false;
    }

    #region Fields
    private bool m_DeEncryptFlag = false;
    private uint[] m_desKey1 = null;
    private uint[] m_desKey2 = null;
    private uint[] m_desKey3 = null;
    #endregion
  }

  internal sealed class TripleDesEncryptor : CryptoService
  {
    public TripleDesEncryptor(TripleDesCore algo)
      : base(algo)
    {
    }

    public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      ValidateParameters(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      // The whole span goes to EncryptCbc; the returned count equals the input count.
      _algo.EncryptCbc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      return inputCount;
    }
  }

  internal sealed class TripleDesDecryptor : CryptoService
  {
    public TripleDesDecryptor(TripleDesCore algo)
      : base(algo)
    {
    }

    public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      ValidateParameters(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      _algo.DecryptCbc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      return inputCount;
    }
  }

}
