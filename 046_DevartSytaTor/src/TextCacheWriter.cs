/*
 * Appends strings to a UTF-8 stream without a byte-order mark and exposes the stream position
 * where the next entry will start.
 */
using Devart.SytaTor;
using System.IO;
using System.Text;

namespace Devart.SytaTor
{
	class TextCacheWriter : ITextCacheWriter
	{
		StreamWriter writer;

		public TextCacheWriter(Stream stream)
		{
			this.writer = new StreamWriter(stream, new UTF8Encoding(false));
			stream.Position = stream.Length;
		}

		public long Position
		{
			get
			{
				return this.writer.BaseStream.Position;
			}
		}

		public void Write(string str)
		{
			writer.Write(str);
			// Flushing after each write keeps Position equal to the bytes written.
			writer.Flush();
		}

		public void Close()
		{
			if (this.writer != null)
			{
				this.writer.Close();
			}
		}
	}
}
