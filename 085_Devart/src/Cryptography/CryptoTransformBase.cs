/*
 * Adapts a BlockCipher to the ICryptoTransform contract, with input and output block sizes both
 * taken from the held cipher. Derived classes supply the real work by overriding TransformBlock,
 * and can call ValidateTransformArguments first to enforce whole-block input. TransformFinalBlock
 * sends the last chunk through that same TransformBlock. Dispose clears the cipher reference, and
 * the block-size properties need it.
 */
namespace Devart.Cryptography
{
    using System;
    using System.Security.Cryptography;

    internal abstract class CryptoTransformBase : ICryptoTransform, IDisposable
    {
        protected BlockCipher cipher;

        public CryptoTransformBase(BlockCipher cipher)
        {
            this.cipher = cipher;
        }

        protected void ValidateTransformArguments(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            if (inputBuffer == null)
            {
                throw new ArgumentNullException("inputBuffer");
            }
            if (outputBuffer == null)
            {
                throw new ArgumentNullException("outputBuffer");
            }
            if (inputOffset < 0)
            {
                throw new ArgumentOutOfRangeException("Negative offset is invalid");
            }
            // Input must be a positive whole number of blocks; with a 16-byte block, 32 passes
            // while 0 or 20 throw.
            if ((inputCount <= 0) || ((inputCount % this.InputBlockSize) != 0))
            {
                throw new ArgumentException("Inconsistent block length");
            }
            // Checks that inputOffset + inputCount stays within the input buffer, written as a
            // subtraction.
            if ((inputBuffer.Length - inputCount) < inputOffset)
            {
                throw new ArgumentException("Input buffer does not contain enough data");
            }
            // Output needs room for inputCount bytes because one output byte is produced per input
            // byte.
            if ((outputOffset < 0) || ((outputBuffer.Length - outputOffset) < inputCount))
            {
                throw new ArgumentException("Output buffer is too short");
            }
            if (inputCount > inputBuffer.Length)
            {
                throw new ArgumentException("Invalid input arguments");
            }
        }

        /// <summary>
        /// Transforms nothing and reports 0 bytes.
        /// </summary>
        public virtual int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) =>
            0;

        /// <summary>
        /// Adds or strips no padding: the result is exactly inputCount bytes, filled by whichever
        /// TransformBlock override runs.
        /// </summary>
        public virtual byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] outputBuffer = new byte[inputCount];
            this.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, 0);
            return outputBuffer;
        }

        public void Dispose()
        {
            this.cipher = null;
        }

        public bool CanReuseTransform =>
            true;

        public bool CanTransformMultipleBlocks =>
            true;

        /// <summary>
        /// BlockSize is divided by 8, so it is read as bits; 128 gives 16 bytes.
        /// </summary>
        public int InputBlockSize =>
            (this.cipher.BlockSize / 8);

        public int OutputBlockSize =>
            (this.cipher.BlockSize / 8);
    }
}
