/*
 * Reads cached text entries back from a UTF-8 stream by seeking to each entry's offset.
 */
using Devart.SytaTor;
using System.IO;
using System.Text;

namespace Devart.SytaTor
{
	class TextCacheReader : ITextCacheReader
	{
		StreamReader reader;

		public TextCacheReader(Stream stream)
		{
			this.reader = new StreamReader(stream, Encoding.UTF8);
		}

		public string Read(ObjectCacheInfo cacheInfo)
		{
			this.reader.BaseStream.Position = cacheInfo.Offset;
			// Characters buffered from the previous position must be dropped after the seek, or
			// Read would return stale text.
			this.reader.DiscardBufferedData();
			var buffer = new char[cacheInfo.Length];
			this.reader.Read(buffer, 0, (int)cacheInfo.Length);
			return new string(buffer);
		}

		public void Close()
		{
			if (this.reader != null)
			{
				this.reader.Close();
			}
		}
	}
}
