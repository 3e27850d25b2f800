/*
 * Adapts a BlockCipher to .NET's ICryptoTransform interface. CipherTransformBase holds the cipher,
 * validates buffers and derives the block sizes from it. Each of the four sealed subclasses
 * overrides TransformBlock: it checks the arguments and hands the whole range to one cipher
 * routine, either SSH1-style or CBC, for encryption or decryption. TransformFinalBlock goes
 * through that same path, so a final block is not padded and must itself be a whole number of
 * blocks.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
    #region CipherTransformBase

    internal abstract class CipherTransformBase : ICryptoTransform
    {
        /// <summary>
        /// Shared by every subclass; all block-size reads and all cipher work go through it, and
        /// Dispose clears it.
        /// </summary>
        protected BlockCipher cipher;

        public CipherTransformBase(BlockCipher cypher)
        {
            this.cipher = cypher;
        }

        /// <summary>
        /// The base version does no work and reports 0 bytes written; only the subclasses produce
        /// output.
        /// </summary>
        public virtual int TransformBlock(
                                  byte[] inputBuffer,
                                  int inputOffset,
                                  int inputCount,
                                  byte[] outputBuffer,
                                  int outputOffset)
        {
            return 0;
        }

        public virtual byte[] TransformFinalBlock(
                                       byte[] inputBuffer,
                                       int inputOffset,
                                       int inputCount)
        {
            // Output is sized to the input because these transforms map each input byte to one
            // output byte; with inputCount 0 a subclass's CheckParams throws instead of returning
            // an empty array.
            byte[] outputBuffer = new byte[inputCount];
            // This is a virtual call, so a subclass's checks and cipher routine run here too; the
            // count it returns is not used.
            TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, 0);
            return outputBuffer;
        }

        /// <summary>
        /// Guards every subclass TransformBlock: both buffers must be non-null, the input offset
        /// non-negative, and the input count positive, a multiple of InputBlockSize and within
        /// inputBuffer from inputOffset.
        /// </summary>
        protected void CheckParams(
                           byte[] inputBuffer,
                           int inputOffset,
                           int inputCount,
                           byte[] outputBuffer,
                           int outputOffset)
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

            // With an 8-byte block, counts of 8 or 16 pass, while 0 or 12 fail.
            if (inputCount <= 0 || inputCount % InputBlockSize != 0 ||
                inputCount > inputBuffer.Length)
            {
                throw new ArgumentException("Invalid input arguments");
            }

            // Equivalent to inputOffset + inputCount > Length, but by subtracting it cannot
            // overflow, since inputCount is already known to be at most Length; for a 20-byte
            // buffer and 16 bytes, offset 4 passes (20 - 16 = 4) and offset 5 fails.
            if (inputBuffer.Length - inputCount < inputOffset)
            {
                throw new ArgumentException("Input buffer doesn't contain enough data");
            }
        }

        public void Dispose()
        {
            // After this, every transform and block-size read goes through a null cipher, so the
            // instance cannot be used again.
            cipher = null;
        }

        /// <summary>
        /// Reported as reusable because the transform classes keep no state of their own beyond the
        /// cipher reference.
        /// </summary>
        public bool CanReuseTransform
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each TransformBlock hands its whole checked range to the cipher in one call, so input of
        /// several blocks is accepted.
        /// </summary>
        public bool CanTransformMultipleBlocks
        {
            get
            {
                return true;
            }
        }

        public int InputBlockSize
        {
            get
            {
                // BlockSize is divided by 8 to get the byte count that CheckParams requires input
                // to be a multiple of; a BlockSize of 64 gives 8.
                return cipher.BlockSize / 8;
            }
        }

        public int OutputBlockSize
        {
            get
            {
                // Same as the input size, matching the one-to-one byte mapping of every transform.
                return cipher.BlockSize / 8;
            }
        }
    }

    #endregion CipherTransformBase

    #region Ssh1EncryptTransform

    internal sealed class Ssh1EncryptTransform : CipherTransformBase
    {
        public Ssh1EncryptTransform(BlockCipher cypher) : base(cypher) { }

        public override int TransformBlock(
                                  byte[] inputBuffer,
                                  int inputOffset,
                                  int inputCount,
                                  byte[] outputBuffer,
                                  int outputOffset)
        {
            // Validation runs before any cipher call, so a rejected call throws without touching
            // outputBuffer.
            CheckParams(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

            cipher.encryptSSH1Style(
                inputBuffer,
                inputOffset,
                inputCount,
                outputBuffer,
                outputOffset);
            // Reports the full input length as written, since the output is the same size as the
            // input.
            return inputCount;
        }
    }

    #endregion Ssh1EncryptTransform

    #region Ssh1DecryptTransform

    internal sealed class Ssh1DecryptTransform : CipherTransformBase
    {
        public Ssh1DecryptTransform(BlockCipher cypher) : base(cypher) { }

        public override int TransformBlock(
                                  byte[] inputBuffer,
                                  int inputOffset,
                                  int inputCount,
                                  byte[] outputBuffer,
                                  int outputOffset)
        {
            // Same checks as the encrypt side, so decryption also takes only whole blocks.
            CheckParams(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

            cipher.decryptSSH1Style(
                inputBuffer,
                inputOffset,
                inputCount,
                outputBuffer,
                outputOffset);
            return inputCount;
        }
    }

    #endregion Ssh1DecryptTransform

    #region CbcEncryptTransform

    internal sealed class CbcEncryptTransform : CipherTransformBase
    {
        public CbcEncryptTransform(BlockCipher cypher) : base(cypher) { }

        public override int TransformBlock(
                                  byte[] inputBuffer,
                                  int inputOffset,
                                  int inputCount,
                                  byte[] outputBuffer,
                                  int outputOffset)
        {
            // CBC input must likewise be a positive whole number of blocks.
            CheckParams(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

            cipher.encryptCBC(
                inputBuffer,
                inputOffset,
                inputCount,
                outputBuffer,
                outputOffset);
            // The whole range is processed in one cipher call, so all of inputCount is reported as
            // written.
            return inputCount;
        }
    }

    #endregion CbcEncryptTransform

    #region CbcDecryptTransform

    internal sealed class CbcDecryptTransform : CipherTransformBase
    {
        public CbcDecryptTransform(BlockCipher cypher) : base(cypher) { }

        public override int TransformBlock(
                                  byte[] inputBuffer,
                                  int inputOffset,
                                  int inputCount,
                                  byte[] outputBuffer,
                                  int outputOffset)
        {
            // Rejects partial blocks before the cipher runs.
            CheckParams(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

            cipher.decryptCBC(
                inputBuffer,
                inputOffset,
                inputCount,
                outputBuffer,
                outputOffset);
            return inputCount;
        }
    }

    #endregion CbcDecryptTransform

}
