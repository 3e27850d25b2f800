/// <summary>
/// Base of the message digests that work on 32-bit words and 64-byte blocks: it gathers the input
/// into words, and pads the message with its bit length at the end.
/// </summary>
internal abstract class DigestBase
{
	private readonly byte[] wordBuffer = new byte[4];
	private int wordBufferOffset;
	private long byteCount;

	protected DigestBase()
	{
	}

	protected DigestBase(DigestBase other)
	{
		System.Array.Copy(other.wordBuffer, wordBuffer, wordBuffer.Length);
		wordBufferOffset = other.wordBufferOffset;
		byteCount = other.byteCount;
	}

	internal abstract string AlgorithmName();
	internal abstract int GetDigestLength();
	internal abstract void ProcessWord(byte[] input, int offset);
	internal abstract void ProcessLength(long bitLength);
	internal abstract void ProcessBlock();
	internal abstract int DoFinal(byte[] output, int offset);

	internal void Update(byte input)
	{
		wordBuffer[wordBufferOffset++] = input;
		if (wordBufferOffset == wordBuffer.Length)
		{
			ProcessWord(wordBuffer, 0);
			wordBufferOffset = 0;
		}
		byteCount++;
	}

	internal void BlockUpdate(byte[] input, int offset, int length)
	{
		for (int i = 0; i < length; i++)
			Update(input[offset + i]);
	}

	/// <summary>
	/// Pads the message: a 1 bit, zeros up to the length words, then the length in bits.
	/// </summary>
	internal void ojb1H0UE09()
	{
		long bitLength = byteCount << 3;
		Update(128);
		while (wordBufferOffset != 0)
			Update(0);
		ProcessLength(bitLength);
		ProcessBlock();
	}

	internal virtual void Reset()
	{
		byteCount = 0;
		wordBufferOffset = 0;
		System.Array.Clear(wordBuffer, 0, wordBuffer.Length);
	}
}
