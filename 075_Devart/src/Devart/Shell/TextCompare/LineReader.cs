/*
 * Splits a string into lines one call at a time, keeping a cursor into the text between calls.
 */
using System;

namespace Devart.Shell.TextCompare
{
    // Reads a string line by line, recognizing "\n", "\r\n" and "\r" as line breaks
    // and returning an empty last line when the text ends with a line break.
    public class LineReader : IDisposable
    {
        private string buffer;
        private int nextChar;
        private int bufferLength;

        public LineReader(string text)
 {
   buffer = text;
   bufferLength = text.Length;
 }

        public string ReadLine()  {
            // The cursor lands exactly on the end only after the last line has been read. If the
            // text is empty or ends with a break, one extra empty line is returned and the cursor
            // moves past the end, so the next call returns null. For example, "a\n" yields "a",
            // then "", then null.
            if (nextChar == bufferLength)
            {
        if (bufferLength == 0 || buffer[bufferLength - 1] == '\n' || buffer[bufferLength - 1] == '\r')
                {
                    nextChar++;
                    return string.Empty;
                }
            }
            if (nextChar >= bufferLength)
                return null;
            int startIndex = nextChar;
            int limit = 0;
            int endIndex = nextChar;
            while (endIndex < bufferLength)
            {
                if (buffer[endIndex] == '\n')
                {
                    limit = 1;
                    break;
                }
                if (buffer[endIndex] == '\r')
                {
                    // A \r is a two-character break only when \n follows it; a \r at the very end
                    // counts as one.
                    if (endIndex < bufferLength - 1)
                    {
                        if (buffer[endIndex + 1] == '\n')
                            limit = 2;
                        else
                            limit = 1;
                    }
                    else
                        limit = 1;
                    break;
                }
                endIndex++;
            }
      string line = buffer.Substring(startIndex, endIndex - startIndex);
            nextChar = endIndex + limit;
            return line;
        }

        public void Dispose()
    {
      buffer = null;
    }
    }
}
