/*
 * Implements the RC4 stream cipher as an ICryptoTransform with one-byte blocks. The constructor
 * copies the key and calls Reset, which builds the 256-byte permutation; TransformBlock then
 * advances that permutation and XORs each input byte with a keystream byte, so encrypting and
 * decrypting are the same operation. The permutation and both indexes persist between calls, so
 * consecutive TransformBlock calls continue one keystream, while TransformFinalBlock ends it and
 * restarts from the key.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  internal sealed class Rc4Transform : ICryptoTransform
  {
    public Rc4Transform(byte[] key)
    {
      _key = (byte[])key.Clone();
      _keyLength = key.Length;
      _state = new byte[256];
      _disposed = false;
      Reset();
    }

    #region ICryptoTransform Members

    public bool CanReuseTransform
    {
      get { return true; }
    }

    public bool CanTransformMultipleBlocks
    {
      get { return true; }
    }

    public int InputBlockSize
    {
      get { return 1; }
    }

    public int OutputBlockSize
    {
      get { return 1; }
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset,
      int inputCount, byte[] outputBuffer, int outputOffset)
    {
      if (_disposed)
        throw new ObjectDisposedException(GetType().FullName);
      if (inputBuffer == null || outputBuffer == null)
        throw new ArgumentNullException();
      if ((inputOffset < 0) || (outputOffset < 0) ||
        (inputOffset + inputCount > inputBuffer.Length) ||
        (outputOffset + inputCount > outputBuffer.Length))
        throw new ArgumentOutOfRangeException();

      int end = inputOffset + inputCount;
      while (inputOffset < end)
      {
        // Each byte moves _x on by one and _y by the state value at _x, then swaps those two
        // entries; byte arithmetic wraps at 256 anyway.
        _x = (byte)((_x + 1) % 256);
        _y = (byte)((_y + _state[_x]) % 256);

        byte temp = _state[_x];
        _state[_x] = _state[_y];
        _state[_y] = temp;

        byte index = (byte)((_state[_x] + _state[_y]) % 256);
        outputBuffer[outputOffset] = (byte)(inputBuffer[inputOffset] ^ _state[index]);

        inputOffset++;
        outputOffset++;
      }

      return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset,
      int inputCount)
    {
      if (_disposed)
        throw new ObjectDisposedException(GetType().FullName);
      byte[] buffer = new byte[inputCount];
      TransformBlock(inputBuffer, inputOffset, inputCount, buffer, 0);
      // Resetting here makes the next message start again from the key's initial keystream.
      Reset();
      return buffer;
    }

    #endregion
  
    #region Methods

    private void Reset()
    {
      int j;
      for (j = 0; j < 256; j++)
        _state[j] = (byte)j;
      _x = 0;
      _y = 0;
      int t = 0;
      for (j = 0; j < 256; j++)
      {
        // Key bytes repeat cyclically; with key {1,2}, j=0 gives t=1 and swaps entries 0 and 1,
        // then j=1 gives t=1+0+2=3. An empty key makes the modulo throw.
        t = (t + _state[j] + _key[j % _keyLength]) % 256;
        byte temp = _state[j];
        _state[j] = _state[t];
        _state[t] = temp;
      }
    }
    
		public void Dispose()
		{
			// Zeroes the copied key and the permutation; later transforms throw
			// ObjectDisposedException.
			Array.Clear(_key, 0, _key.Length);
			Array.Clear(_state, 0, _state.Length);
			_x = 0;
			_y = 0;
			_disposed = true;
			try
			{
				System.GC.SuppressFinalize(this);
			}
			catch{}
		}
		
		~Rc4Transform()
		{
			Dispose();
		}
		
		#endregion

		#region Fields

		private byte[] _key;
		private int _keyLength;
		private byte[] _state;
		private byte _x, _y;
		private bool _disposed;

		#endregion
	}
}
