/*
 * Adapts a BlockCipher to the .NET ICryptoTransform interface, with subclasses overriding
 * TransformBlock to do the per-block work. TransformFinalBlock sizes its output to the input count
 * and passes it through TransformBlock, and the block-size properties convert the cipher's bit
 * size to bytes.
 */
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  internal abstract class CryptoTransformBase : ICryptoTransform
  {
    protected BlockCipher cipher;

    public CryptoTransformBase(BlockCipher cipher) => this.cipher = cipher;

    /// <summary>
    /// Subclasses override this; the base version writes nothing and returns zero.
    /// </summary>
    public virtual int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) => 0;

    public virtual byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
      byte[] m = new byte[inputCount];
      this.TransformBlock(inputBuffer, inputOffset, inputCount, m, 0);
      return m;
    }

    protected void ValidateBlockArguments(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      if (inputBuffer == null)
        throw new System.ArgumentNullException(nameof (inputBuffer));
      if (outputBuffer == null)
        throw new System.ArgumentNullException(nameof (outputBuffer));
      if (inputOffset < 0)
        throw new System.ArgumentOutOfRangeException("Negative offset is invalid");
      // With a 128-bit cipher the block is 16 bytes, so a count of 32 passes and a count of 20 is
      // rejected.
      if (inputCount <= 0 || inputCount % this.InputBlockSize != 0 || inputCount > inputBuffer.Length)
        throw new System.ArgumentException("Invalid input arguments");
      if (inputBuffer.Length - inputCount < inputOffset)
        throw new System.ArgumentException("Input buffer doesn't contain enough data");
    }

    /// <summary>
    /// Clears the cipher reference, which both block-size properties read.
    /// </summary>
    public void Dispose() => this.cipher = (BlockCipher) null;

    public bool CanReuseTransform => true;

    public bool CanTransformMultipleBlocks => true;

    public int InputBlockSize => this.cipher.BlockSize / 8;

    public int OutputBlockSize => this.cipher.BlockSize / 8;
  }
}
