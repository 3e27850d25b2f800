/*
 * Base for block-based message digests: bytes are staged in a buffer, and each full buffer is
 * handed to the derived ProcessBlock, while a running byte count feeds the length written during
 * padding. Callers feed data through the Update overloads and then call PadAndFinish, after which
 * the derived class writes the digest; Reset returns the object to its empty state.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  internal abstract class MessageDigestBase
  {
    private const Int32 BlockSize = 64;
    private Byte[] _buffer;
    private Int32 _bufferOffset;
    private Int64 _hashLength;

    #region constructor
    internal MessageDigestBase()
      : base()
    {
      _buffer = new Byte[4];
    }

    /// <summary>
    /// Copies the staged bytes, the offset and the byte count, so the copy can continue or finish
    /// independently of the source.
    /// </summary>
    internal MessageDigestBase(MessageDigestBase hash)
      : base()
    {
      _buffer = new Byte[hash._buffer.Length];
      Array.Copy(hash._buffer, 0, _buffer, 0, hash._buffer.Length);
      _bufferOffset = hash._bufferOffset;
      _hashLength = hash._hashLength;
    }
    #endregion

    #region implementation
    internal void Update(Byte input)
    {
      _buffer[_bufferOffset] = input;
      _bufferOffset++;
      if (_bufferOffset == _buffer.Length)
      {
        ProcessBlock(_buffer, 0);
        _bufferOffset = 0;
      }
      _hashLength++;
    }

    internal void Update(Byte[] input, Int32 index, Int32 length)
    {
      // Drains input into a partly filled buffer first, so the whole-buffer processing below
      // starts on a buffer boundary.
      while (_bufferOffset != 0 && length > 0)
      {
        Update(input[index]);
        index++;
        length--;
      }

      // The strict comparison leaves an exactly buffer-sized tail for the byte loop, which fills
      // the buffer and processes it.
      while (length > _buffer.Length)
      {
        ProcessBlock(input, index);
        index += _buffer.Length;
        length -= _buffer.Length;
        _hashLength += _buffer.Length;
      }

      while (length > 0)
      {
        Update(input[index]);
        index++;
        length--;
      }
    }
    
    internal void PadAndFinish()
    {
      // Taken before padding because the 0x80 and zero bytes also pass through Update and raise
      // the count.
      Int64 bitLength = (_hashLength << 3);
      Update(0x80);

      while (_bufferOffset != 0)
        Update(0);

      WriteLength(bitLength);
      FinalizeBlock();
    }

    internal virtual void Reset()
    {
      _hashLength = 0;
      _bufferOffset = 0;
      Array.Clear(_buffer, 0, _buffer.Length);
    }
    #endregion

    internal Int32 GetBlockSize()
    {
      return BlockSize;
    }

    #region abstract methods
    internal abstract void ProcessBlock(Byte[] input, Int32 index);

    internal abstract void WriteLength(Int64 arg);

    internal abstract void FinalizeBlock();

    internal abstract String AlgorithmName { get; }

    internal abstract Int32 GetDigestSize();

    internal abstract Int32 WriteDigest(Byte[] hash, Int32 index);
    #endregion
  }
}
