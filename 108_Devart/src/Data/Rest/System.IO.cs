/*
 * Copies one stream into another in 16 KB chunks.
 */
using System.IO;

namespace Devart.Data.Rest
{
	internal static class StreamExtensions
	{
		public static void CopyStreamTo(this Stream input, Stream output)
		{
			byte[] buffer = new byte[16 * 1024];
			int bytesRead;
			// The copy ends when Read returns 0, and writing only bytesRead leaves a short last
			// chunk unpadded.
			while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
				output.Write(buffer, 0, bytesRead);
		}
	}
}
