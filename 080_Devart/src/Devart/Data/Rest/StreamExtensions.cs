/*
 * Copies one stream into another in 16 KB chunks until Read returns zero, and leaves both streams
 * open.
 */
using System.IO;

namespace Devart.Data.Rest
{
  internal static class StreamExtensions
  {
    public static void CopyStreamTo(this Stream source, Stream destination)
    {
      byte[] buffer = new byte[16384];
      int read;
      while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
        destination.Write(buffer, 0, read);
    }
  }
}
