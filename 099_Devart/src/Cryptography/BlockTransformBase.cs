/*
 * Adapts a BlockCipher to ICryptoTransform for subclasses, deriving both block sizes in bytes from
 * the cipher's BlockSize in bits. TransformFinalBlock returns an array of exactly inputCount bytes
 * filled by TransformBlock. Subclasses can call ValidateTransformArguments to check buffers first.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
    internal abstract class BlockTransformBase : ICryptoTransform, IDisposable
    {
        protected BlockCipher cipher;
        public BlockTransformBase(BlockCipher blockCipher) => cipher = blockCipher;
        public virtual int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) => 0;
        public virtual byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
            byte[] m = new byte[inputCount];
            // No padding is added; the base TransformBlock returns 0 and writes nothing.
            TransformBlock(inputBuffer, inputOffset, inputCount, m, 0);
            return m;
        }
        protected void ValidateTransformArguments(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
            if (inputBuffer == null) throw new System.ArgumentNullException("inputBuffer");
            if (outputBuffer == null) throw new System.ArgumentNullException("outputBuffer");
            if (inputOffset < 0) throw new System.ArgumentOutOfRangeException("Negative offset is invalid");
            // With a BlockSize of 128, InputBlockSize is 16, so a count of 32 passes and 20
            // throws.
            if (inputCount <= 0 || inputCount % InputBlockSize != 0 || inputCount > inputBuffer.Length) throw new System.ArgumentException("Invalid input arguments");
            // With a buffer length of 32 and a count of 16, an offset of 17 throws.
            if (inputBuffer.Length - inputCount < inputOffset) throw new System.ArgumentException("Input buffer doesn't contain enough data");
        }
        /// <summary>
        /// After this, the block-size properties throw NullReferenceException.
        /// </summary>
        public void Dispose() => cipher = null;
        public bool CanReuseTransform => true;
        public bool CanTransformMultipleBlocks => true;
        public int InputBlockSize => cipher.BlockSize / 8;
        public int OutputBlockSize => cipher.BlockSize / 8;
    }
}
