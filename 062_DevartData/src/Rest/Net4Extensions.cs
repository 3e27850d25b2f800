/*
 * Copies the remaining bytes of one stream into another through a 16 KB buffer, stopping once Read
 * returns zero.
 */
using System.IO;

namespace Devart.Data.Rest
{
	internal static class Net4Extensions
	{
		public static void CopyTo(this Stream input, Stream output)
		{
			byte[] buffer = new byte[16 * 1024];
			int bytesRead;
			while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, bytesRead);
			}
		}
	}
}
