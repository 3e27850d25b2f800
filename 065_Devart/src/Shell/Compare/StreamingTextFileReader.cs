/*
 * Splits a seekable stream into text lines. The encoding is chosen from the first bytes, and the
 * reader falls back to the default encoding if decoding produces replacement characters. Lines are
 * computed on the first ReadLines call and cached; later calls return a new array copy of the same
 * list. Carriage return, line feed, CRLF and the Unicode line and paragraph separators all end a
 * line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using System.Xml.Serialization;

using Devart.Common;

namespace Devart.Shell.Compare
{
  internal class StreamingTextFileReader
  {
    private readonly Stream source;
    private List<string> result;
    /// <summary>
    /// Reused buffer for the line being built; FinishLine empties it after each line.
    /// </summary>
    private readonly StringBuilder line = new StringBuilder();
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public StreamingTextFileReader(Stream source)
    {
      this.source = source;
    }

    /// <summary>
    /// The source must support Length, Read and Position, because the method probes the start and
    /// then rewinds. Examples: "a\r\nb" gives "a","b". "a\n" gives "a","" because end of input
    /// always closes a line. An empty stream gives one empty string.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public string[] ReadLines()
    {
      if (result != null)
        return result.ToArray();
      result = new List<string>();
      var encoding = Encoding.Default;
      if (source.Length >= 2)
      {
        // For a two- or three-byte stream, the unread positions keep their initial values when
        // passed to EncodingHelper.
        var bomHeadChars = new byte[4] { 7, 7, 7, 7 };
        source.Read(bomHeadChars, 0, 4);
        encoding = EncodingHelper.GetEncoding(bomHeadChars);
        // When the helper reports no specific encoding, UTF-8 is tried first; invalid bytes then
        // trigger the fallback below.
        if (encoding == Encoding.Default)
          encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false); 
      }
      TextReader tr = new StreamReader(source, encoding);
      line.Length = 0;
      // Rewinds after the probe and before the reader's first Read, so decoding starts at byte
      // zero. The StreamReader skips any byte order mark it recognizes.
      source.Position = 0;
      char prevChar = '\0';
      while (true)
      {
        int c = tr.Read();
        if (c == -1)
        {
          FinishLine();
          break;
        }
        else
        {
          char ch = (char) c;
          if (ch == '\uFFFD')
          {
            // The fallback happens at most once: parsing restarts from the beginning with the
            // default encoding, and the lines read so far are discarded. Under the default
            // encoding, U+FFFD is kept as ordinary text.
            if (encoding != Encoding.Default)
            {
              encoding = Encoding.Default;
              line.Length = 0;
              tr = new StreamReader(source, encoding);
              source.Position = 0;
              result.Clear();
              prevChar = ch;
              continue;
            }
          }
          switch (ch)
          {
            case '\r':
            case '\u2028':
            case '\u2029':
              FinishLine();
              break;
            case '\n':
              // Ignoring a \n right after \r makes CRLF one line break instead of two.
              if (prevChar != '\r')
                FinishLine();
              break;
            default:
              line.Append(ch);
              break;
          }
        }
        prevChar = (char) c;
      }
      return result.ToArray();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void FinishLine()
    {
      result.Add(line.ToString());
      line.Length = 0;
    }
  }
}
