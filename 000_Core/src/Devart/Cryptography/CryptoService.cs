using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  /// <summary>
  /// The CBC transform base of 097's TripleDesEncryptor and TripleDesDecryptor (written from them):
  /// it holds the algorithm whose EncryptCbc/DecryptCbc they call, checks the buffers, and runs the
  /// final block through the same TransformBlock (no padding: whole 8-byte blocks only).
  /// </summary>
  internal abstract class CryptoService : ICryptoTransform
  {
    private const int BlockSize = 8;

    protected TripleDesCore _algo;

    protected CryptoService(TripleDesCore algo)
    {
      _algo = algo;
    }

    public int InputBlockSize { get { return BlockSize; } }

    public int OutputBlockSize { get { return BlockSize; } }

    public bool CanTransformMultipleBlocks { get { return true; } }

    public bool CanReuseTransform { get { return false; } }

    public abstract int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
      byte[] output = new byte[inputCount];
      if (inputCount > 0)
        TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
      return output;
    }

    protected void ValidateParameters(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      if (inputBuffer == null)
        throw new ArgumentNullException("inputBuffer");
      if (outputBuffer == null)
        throw new ArgumentNullException("outputBuffer");
      if (inputOffset < 0 || inputCount < 0 || inputOffset + inputCount > inputBuffer.Length)
        throw new ArgumentOutOfRangeException("inputCount");
      if (inputCount % BlockSize != 0)
        throw new CryptographicException("The data is not a whole number of blocks.");
      if (outputOffset < 0 || outputOffset + inputCount > outputBuffer.Length)
        throw new ArgumentOutOfRangeException("outputOffset");
    }

    public void Dispose()
    {
      _algo = null;
    }
  }
}
