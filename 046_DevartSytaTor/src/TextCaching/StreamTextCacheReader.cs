/*
 * Reads cached text entries from a UTF-8 stream, seeking to each entry's byte offset and decoding
 * its length in characters.
 */
namespace TextCaching
{
	using System.IO;
	using System.Text;
	using System.Runtime.CompilerServices;
	using Devart.SytaTor;

	internal class StreamTextCacheReader : ITextCacheReader
	{
		private StreamReader reader;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StreamTextCacheReader(Stream stream)
		{
			reader = new StreamReader(stream, Encoding.UTF8);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Read(ObjectCacheInfo cacheInfo)
		{
			reader.BaseStream.Position = cacheInfo.Offset;
			// Clears characters buffered from the previous position, so that the next read decodes
			// from the new offset rather than returning stale text.
			reader.DiscardBufferedData();
			char[] buffer = new char[cacheInfo.Length];
			reader.Read(buffer, 0, (int)cacheInfo.Length);
			return new string(buffer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Close()
		{
			if (reader != null)
			{
				reader.Close();
			}
		}
	}
}
